/*
 * Checkbox at normal scale with its box tinted from the CheckboxTintList color resource. Like
 * CheckboxPrimary, it has only constructors that take attributes.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using SelveTor.Droid.HelperGeneral;

namespace SelveTor.Droid.CustomWidgets;

public class CheckboxPrimaryBlack : CheckBox
{
    public CheckboxPrimaryBlack(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        Initialize(context);
    }

    public CheckboxPrimaryBlack(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
    {
        Initialize(context);
    }

    private void Initialize(Context context)
    {
        // Scale 1 is the unscaled size, unlike CheckboxPrimary's 1.5.
        this.ScaleX = 1f;
        this.ScaleY = 1f;
        ButtonTintList = ResourcesHelper.GetColorStateList(context, Resource.Color.CheckboxTintList);
    }
}
