/*
 * Gives a single-click button a fixed secondary look and can put an icon at its left. Each public
 * constructor stores the context and then runs InitConfig, which sets the font, text colors and
 * background from resources. The JNI-handle constructor does neither, so on that path context
 * stays null. SetIcon reads the stored context.
 */
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.CustomWidgets;

public class ButtonSecondary : ButtonSingleClick
{
    private readonly Context context;

    protected ButtonSecondary(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {}

    public ButtonSecondary(Context context) : base(context)
    {
        this.context = context;
        InitConfig();
    }

    public ButtonSecondary(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        this.context = context;
        InitConfig();
    }

    public ButtonSecondary(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
        this.context = context;
        InitConfig();
    }

    public ButtonSecondary(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
    {
        this.context = context;
        InitConfig();
    }

    private void InitConfig()
    {
        this.SetAllCaps(false);
        // Clearing StateListAnimator removes the press elevation animation, so the button stays
        // flat when tapped.
        this.StateListAnimator = null;
        FontHelper.SetStyle(context, this, string.Empty, FontSizeType.Small, FontFaceType.Bold,
            ColorHelper.BlackHex2A2A2D);
        // This runs after FontHelper.SetStyle, so this ColorStateList sets the text color per
        // state once setup ends.
        this.SetTextColor(ResourcesHelper.GetColorStateList(context, Resource.Color.ButtonSecondaryTextColor));
        this.SetBackgroundResource(Resource.Drawable.button_secondary);
    }

    public void SetIcon(int resourceId)
    {
        // The icon is inset 50 pixels from its left edge. With intrinsic bounds it takes its own
        // width plus 50 in the left compound slot, so a 24-pixel icon fills 74.
        var drawable = new InsetDrawable(ResourcesHelper.GetDrawable(context, resourceId), 50, 0, 0, 0);
        this.SetCompoundDrawablesWithIntrinsicBounds(drawable, null, null, null);
    }
}
