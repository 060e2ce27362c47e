/*
 * A LinearLayout whose own Click field gets the view's clicks at most once per _timer
 * milliseconds. It uses the same flag and background delay as LinearLayoutRadioButton.
 * FreeMemoryLeaks detaches the debounce handler and drops all subscribers.
 */
using System;
using System.Threading.Tasks;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang.Reflect;
using Library.SelveTor.Shared.Helper;
using Google.Android.Material.Button;
using SelveTor.Droid.HelperUI;
using AActivity = Android.App.Activity;

namespace SelveTor.Droid.CustomWidgets;

public class LinearLayoutSingleClick : LinearLayout
{
    private bool _clicked;
    public EventHandler Click;

    public int _timer = 1000;

    protected LinearLayoutSingleClick(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    public LinearLayoutSingleClick(Context context) : base(context)
    {
        base.Click += SingleClick;
    }
    
    public LinearLayoutSingleClick(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        base.Click += SingleClick;
    }
    
    public LinearLayoutSingleClick(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
        base.Click += SingleClick;
    }

    public LinearLayoutSingleClick(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
    {
        base.Click += SingleClick;
    }

    private void SingleClick(object sender, EventArgs e)
    {
        // Clicks that arrive while the flag is set are dropped until the delayed task clears it.
        if (!_clicked)
        {
            _clicked = true;
            Click?.Invoke(this, e);
            Task.Run(async () =>
            {
                await Task.Delay(_timer);
                _clicked = false;
            });
        }
    }
        
    /// <summary>
    /// After this call clicks raise nothing. Only the constructors attach the handler, so it does
    /// not come back.
    /// </summary>
    public void FreeMemoryLeaks()
    {
        base.Click -= SingleClick;
        Click = null;
    }
}
