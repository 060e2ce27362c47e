/*
 * Gives a single-click button a transparent, bordered look for use over color, and can place an
 * icon at its left. Each public constructor stores the context and runs InitConfig, which sets the
 * font, per-state text colors and the bordered background. The JNI-handle constructor skips this
 * setup and leaves context null, and SetIcon depends on that context.
 */
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using AndroidX.Core.Content;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.CustomWidgets;

public class ButtonTransparentWithBorder : ButtonSingleClick
{
    private readonly Context context;

    protected ButtonTransparentWithBorder(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {}

    public ButtonTransparentWithBorder(Context context) : base(context)
    {
        this.context = context;
        InitConfig();
    }

    public ButtonTransparentWithBorder(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        this.context = context;
        InitConfig();
    }

    public ButtonTransparentWithBorder(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
        this.context = context;
        InitConfig();
    }

    public ButtonTransparentWithBorder(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
    {
        this.context = context;
        InitConfig();
    }

    private void InitConfig()
    {
        this.SetAllCaps(false);
        // Clearing StateListAnimator removes the press elevation animation, so the bordered button
        // does not lift when tapped.
        this.StateListAnimator = null;
        FontHelper.SetStyle(context, this, string.Empty, FontSizeType.Small, FontFaceType.Bold,
            ColorHelper.WhiteHexFFFFFF);
        // This is set after FontHelper.SetStyle, so this ColorStateList decides the text color in
        // each state.
        this.SetTextColor(ResourcesHelper.GetColorStateList(context,
            Resource.Color.ButtonTransparentWithBorderTextColor));
        this.SetBackgroundResource(Resource.Drawable.button_transparent_with_border);
    }

    public void SetIcon(int resourceId)
    {
        // The icon is inset 50 pixels on its left. With intrinsic bounds the compound slot is icon
        // width plus 50, so a 24-pixel icon takes 74 pixels before the text.
        var drawable = new InsetDrawable(ResourcesHelper.GetDrawable(context, resourceId), 50, 0, 0, 0);
        this.SetCompoundDrawablesWithIntrinsicBounds(drawable, null, null, null);
    }
}
