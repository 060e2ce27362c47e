/*
 * Shows a radio button with a message and an optional title inside this row. Its own Click is
 * raised at most once per _timer window. Taps on the row and taps on the radio both reach
 * PerformClick and then SingleClick. InflateRadioButton must run before SetSelected, since it
 * assigns the child views that SetSelected uses. A click never changes the selection here; only
 * SetSelected does.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.CustomWidgets;

public class LinearLayoutRadioButton : LinearLayout, View.IOnClickListener
{
    private bool _clicked;
    /// <summary>
    /// Hides the inherited Click event. Subscribers attach here and get only debounced clicks,
    /// while base.Click feeds SingleClick.
    /// </summary>
    public EventHandler Click;
    private RadioButton radio_button;
    private TextviewPrimary tv_rdo_title;
    private TextviewPrimary tv_rdo_message;
    private LinearLayout ll_radio_button;
    /// <summary>
    /// The debounce window passed to Task.Delay, in milliseconds.
    /// </summary>
    public int _timer = 1000;

    protected LinearLayoutRadioButton(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }
    
    public LinearLayoutRadioButton(Context context) : base(context)
    {
        base.Click += SingleClick;
    }
    
    public LinearLayoutRadioButton(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        base.Click += SingleClick;
    }
    
    public LinearLayoutRadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
        base.Click += SingleClick;
    }

    public LinearLayoutRadioButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
    {
        base.Click += SingleClick;
    }

    public void InflateRadioButton(string message, string title = null)
    {
        View inflate = ((LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService))
            .Inflate(Resource.Layout.LinearLayoutRadioButton, null);
        
        // Inflating with a null root gives the view no layout params, so they are set here to fill
        // this row.
        inflate.LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
        radio_button = inflate.FindViewById<RadioButton>(Resource.Id.rdo_rmc);
        // Sends taps on the radio to OnClick, so they go through the same debounce as taps on the
        // row.
        radio_button.SetOnClickListener(this);
        ll_radio_button = inflate.FindViewById<LinearLayout>(Resource.Id.ll_radio_button);
        tv_rdo_title = inflate.FindViewById<TextviewPrimary>(Resource.Id.tv_rdo_title);
        tv_rdo_message = inflate.FindViewById<TextviewPrimary>(Resource.Id.tv_rdo_message);
        
        FontHelper.SetStyle(inflate.Context, tv_rdo_message, message, FontSizeType.Medium, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
        
        if (title != null)
            FontHelper.SetStyle(inflate.Context, tv_rdo_title, title, FontSizeType.Medium, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
        else
        {
            tv_rdo_title.Visibility = ViewStates.Gone;
            inflate.Invalidate();
        }

        SetSelected(false);
        // Each call appends another inflated row and points the fields at the newest one.
        AddView(inflate);
    }

    public void SetSelected(bool isSelected)
    {
        if (isSelected)
        {
            radio_button.Checked = true;
            radio_button.ButtonTintList = ColorStateList.ValueOf(ColorHelper.RedHexD40918);
            ll_radio_button.SetBackgroundResource(Resource.Drawable.bottomsheet_selector_border_red_cc1);
        }
        else
        {
            radio_button.Checked = false;
            radio_button.ButtonTintList = ColorStateList.ValueOf(ColorHelper.RMGreyHex404044);
            ll_radio_button.SetBackgroundResource(Resource.Drawable.bottomsheet_selector_border_grey_667);
        }
    }

    private void SingleClick(object sender, EventArgs e)
    {
        // The first click raises Click and starts a background wait of _timer, and clicks before
        // the wait ends are dropped. With the default 1000, a second tap 300 later is ignored and
        // one 1200 later goes through.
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

    public void OnClick(View v)
    {
        PerformClick();
    }
}
