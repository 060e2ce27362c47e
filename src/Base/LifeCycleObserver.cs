/*
 * Lazily creates a single observer that registers itself with the process-wide lifecycle on the
 * first read of Instance, and turns the process's stop and start callbacks into the
 * OnAppEntersBackground and OnAppEntersForeground events.
 */
using System;
using AndroidX.Lifecycle;

namespace SelveTor.Droid.Base;

public class LifeCycleObserver : Java.Lang.Object, ILifecycleObserver
{
    private static LifeCycleObserver instance;

    public static LifeCycleObserver Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LifeCycleObserver();
                // Registration happens only here, so neither event fires until Instance has been
                // read once.
                ProcessLifecycleOwner.Get().Lifecycle.AddObserver(instance);
            }

            return instance;
        }
    }

    public event EventHandler OnAppEntersBackground;

    public event EventHandler OnAppEntersForeground;

    [Lifecycle.Event.OnStop]
    [Java.Interop.Export]
    public void OnEnterBackground()
    {
        OnAppEntersBackground?.Invoke(this, new EventArgs());
    }

    [Lifecycle.Event.OnStart]
    [Java.Interop.Export]
    public void OnEnterForeground()
    {
        OnAppEntersForeground?.Invoke(this, new EventArgs());
    }
}
