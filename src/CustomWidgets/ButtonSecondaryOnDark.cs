/*
 * Sets up a single-click button for dark backgrounds. Each public constructor stores the context
 * and calls InitConfig. InitConfig chooses flat or raised elevation from the inherited isFlat
 * field, then applies the font, per-state text colors and a dark background drawable. The
 * JNI-handle constructor skips all of this setup.
 */
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using AndroidX.Core.Content;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.CustomWidgets;

public class ButtonSecondaryOnDark : ButtonSingleClick
{
    private readonly Context context;

    protected ButtonSecondaryOnDark(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {}

    public ButtonSecondaryOnDark(Context context) : base(context)
    {
        this.context = context;
        InitConfig();
    }

    public ButtonSecondaryOnDark(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        this.context = context;
        InitConfig();
    }

    public ButtonSecondaryOnDark(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
        this.context = context;
        InitConfig();
    }

    public ButtonSecondaryOnDark(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
    {
        this.context = context;
        InitConfig();
    }

    private void InitConfig()
    {
        this.SetAllCaps(false);
        // isFlat is read only here, during construction, and the base constructors shown leave it
        // at its initial true. Setting it later does not run this branch again.
        if (isFlat)
        {//Hide Raised Shadow
            this.StateListAnimator = null;
        }
        else
        {//Enable Raised Shadow
            // On the raised path the elevation comes from the ButtonHighElevation dimension, and
            // the StateListAnimator is kept, unlike the flat path.
            this.Elevation = ResourcesHelper.GetDimension(context, Resource.Dimension.ButtonHighElevation);            
        }
        FontHelper.SetStyle(context, this, string.Empty, FontSizeType.Small, FontFaceType.Bold,
            ColorHelper.WhiteHexFFFFFF);
        // This is set after FontHelper.SetStyle, so this ColorStateList decides the text color
        // once setup is done.
        this.SetTextColor(ResourcesHelper.GetColorStateList(context, Resource.Color.ButtonSecondaryOnDarkTextColor));
        this.SetBackgroundResource(Resource.Drawable.button_secondary_dark);
    }
}
