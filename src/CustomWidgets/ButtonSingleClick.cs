/*
 * Base button that filters taps. It hooks the platform Click event to SingleClick and passes taps
 * on through its own public Click field, which hides the inherited event. In single-click mode, an
 * accepted tap sets a flag that blocks more taps until a delayed callback clears it.
 * SetSingleClick turns this off, and FreeMemoryLeeks detaches both sides.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using AndroidX.Core.Content;
using Library.SelveTor.Shared.Helper;
using System;

namespace SelveTor.Droid.CustomWidgets;

public class ButtonSingleClick : Button
{
    private readonly int delayTime = 1000;
    private bool clicked;
    private bool singleCLick = true;
    public bool isFlat = true;
    /// <summary>
    /// Handlers go here. A reference typed as Button reaches the inherited event and skips the
    /// filter.
    /// </summary>
    public EventHandler Click;

    /// <summary>
    /// SingleClick is not subscribed here, so taps on an instance built this way never reach the
    /// Click field.
    /// </summary>
    protected ButtonSingleClick(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {}

    public ButtonSingleClick(Context context) : base(context)
    {
        base.Click += SingleClick;
    }

    public ButtonSingleClick(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        base.Click += SingleClick;
    }

    public ButtonSingleClick(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
        base.Click += SingleClick;
    }

    public ButtonSingleClick(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
    {
        base.Click += SingleClick;
    }

    private void SingleClick(object sender, EventArgs e)
    {
        if (singleCLick)
        {
            // Two quick taps: the first sets clicked and raises Click, and the second returns here
            // until the delayed reset runs.
            if (clicked) return;
            clicked = true;
            Click?.Invoke(this, e);
            // Only this callback clears the flag, so taps stay blocked until it runs, even if the
            // handler has already finished.
            DelayHelper.Delay(delayTime, () => { clicked = false; });
        }
        else
        {
            Click?.Invoke(this, e);
        }
    }

    public void SetSingleClick(bool enable)
    {
        singleCLick = enable;
    }

    public void FreeMemoryLeeks()
    {
        // After this, taps no longer reach SingleClick and all handlers on Click are dropped.
        base.Click -= SingleClick;
        Click = null;
    }
}
