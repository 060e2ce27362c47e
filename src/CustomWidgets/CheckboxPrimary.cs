/*
 * Checkbox drawn at 1.5 times normal size, with its box tinted from the CheckboxLightTintList
 * color resource. It has only constructors that take attributes, so it is built with an
 * IAttributeSet, as in layout inflation.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.CustomWidgets;

public class CheckboxPrimary : CheckBox
{
    public CheckboxPrimary(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        Initialize(context);
    }

    public CheckboxPrimary(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
    {
        Initialize(context);
    }

    private void Initialize(Context context)
    {
        // Scale changes only the drawing, around the pivot, not the measured layout size, so the
        // larger box can overlap its neighbors.
        ScaleX = 1.5f;
        ScaleY = 1.5f;
        ButtonTintList = ResourcesHelper.GetColorStateList(context, Resource.Color.CheckboxLightTintList);
    }
}
