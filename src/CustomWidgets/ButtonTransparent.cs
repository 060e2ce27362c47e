/*
 * Sets up a single-click button with a transparent look. Each public constructor stores the
 * context and runs InitConfig, which turns off forced capitals, applies FontHelper's default style
 * and sets a background drawable. The JNI-handle constructor skips this setup.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Library.SelveTor.Portable.Enums;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.CustomWidgets;

public class ButtonTransparent : ButtonSingleClick
{
    private readonly Context context;

    protected ButtonTransparent(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {}

    public ButtonTransparent(Context context) : base(context)
    {
        this.context = context;
        InitConfig();
    }

    public ButtonTransparent(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        this.context = context;
        InitConfig();
    }

    public ButtonTransparent(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
        this.context = context;
        InitConfig();
    }

    public ButtonTransparent(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
    {
        this.context = context;
        InitConfig();
    }

    private void InitConfig()
    {
        this.SetAllCaps(false);
        // Argb(26, 220, 220, 220) is light grey at 26 of 255 alpha, about 10% opacity. The
        // SetBackgroundResource call two lines down replaces this background.
        this.SetBackgroundColor(Android.Graphics.Color.Argb(26, 220, 220, 220));
        // Only the context, view and an empty string are passed, so size, face and color are left
        // to FontHelper.
        FontHelper.SetStyle(context, this, string.Empty);
        this.SetBackgroundResource(Resource.Drawable.button_transparent);
    }
}
