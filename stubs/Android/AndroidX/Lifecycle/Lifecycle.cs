// Stand-in for AndroidX Lifecycle: Lifecycle with its states and events, owners, and ProcessLifecycleOwner (the app
// is started while any activity is started). Observers' methods marked [Lifecycle.Event.OnStart]/[OnStop] are called.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Runtime;

namespace AndroidX.Lifecycle
{
    public interface ILifecycleObserver : IJavaObject
    {
    }

    public interface ILifecycleOwner : IJavaObject
    {
        Lifecycle Lifecycle { get; }
    }

    public abstract class Lifecycle : Java.Lang.Object
    {
        public abstract State CurrentState { get; }

        public abstract void AddObserver(ILifecycleObserver observer);

        public sealed class State : Java.Lang.Object
        {
            public static readonly State Destroyed = new(0, "DESTROYED");
            public static readonly State Initialized = new(1, "INITIALIZED");
            public static readonly State Created = new(2, "CREATED");
            public static readonly State Started = new(3, "STARTED");
            public static readonly State Resumed = new(4, "RESUMED");

            private readonly string name;

            private State(int ordinal, string name)
            {
                Ordinal = ordinal;
                this.name = name;
            }

            internal int Ordinal { get; }

            public bool IsAtLeast(State state) => Ordinal >= state.Ordinal;

            public override string ToString() => name;
        }

        public static class Event
        {
            [AttributeUsage(AttributeTargets.Method)]
            public sealed class OnStartAttribute : Attribute { }

            [AttributeUsage(AttributeTargets.Method)]
            public sealed class OnStopAttribute : Attribute { }
        }
    }

    /// <summary>The Lifecycle of an activity, a fragment (or its view) or the process, moved by its owner.</summary>
    internal sealed class LifecycleRegistry : Lifecycle
    {
        private readonly List<ILifecycleObserver> observers = new();
        private State state = State.Initialized;

        /// <summary>Raised after each change of state (LiveData follows its owners through it).</summary>
        internal event Action<State> Changed;

        public override State CurrentState => state;

        public override void AddObserver(ILifecycleObserver observer)
        {
            observers.Add(observer);
            // Only OnStart methods are replayed here, while AndroidX brings a new observer up to
            // the current state, dispatching each event in order.
            if (state.IsAtLeast(State.Started))
            {
                Call(observer, typeof(Event.OnStartAttribute));
            }
        }

        internal void MoveTo(State next)
        {
            if (next == state)
            {
                return;
            }
            var previous = state;
            state = next;
            if (!previous.IsAtLeast(State.Started) && next.IsAtLeast(State.Started))
            {
                CallAll(typeof(Event.OnStartAttribute));
            }
            else if (previous.IsAtLeast(State.Started) && !next.IsAtLeast(State.Started))
            {
                CallAll(typeof(Event.OnStopAttribute));
            }
            Changed?.Invoke(next);
        }

        private void CallAll(Type attribute)
        {
            foreach (var observer in observers.ToArray())
            {
                Call(observer, attribute);
            }
        }

        private static void Call(ILifecycleObserver observer, Type attribute)
        {
            foreach (var method in observer.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                if (method.IsDefined(attribute, true) && method.GetParameters().Length == 0)
                {
                    method.Invoke(observer, null);
                }
            }
        }
    }

    public sealed class ProcessLifecycleOwner : Java.Lang.Object, ILifecycleOwner
    {
        private static readonly ProcessLifecycleOwner Instance = new();
        private readonly LifecycleRegistry registry = new();

        private ProcessLifecycleOwner()
        {
            registry.MoveTo(Lifecycle.State.Created);
            // The state moves at once here, while AndroidX delays the pause and stop events by a
            // short timeout, so a configuration change does not count as leaving the app.
            StandIn.Activities.ProcessVisible += visible => registry.MoveTo(visible ? Lifecycle.State.Resumed : Lifecycle.State.Created);
        }

        public static ILifecycleOwner Get() => Instance;

        public Lifecycle Lifecycle => registry;
    }
}
