/*
 * Gives app dialogs a transparent window background and a width equal to the screen width minus
 * the standard container padding on both sides, with the height wrapping the content. A subclass
 * that overrides OnCreate must call it to get this sizing.
 */
using Android.App;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;

using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using Library.SelveTor.Shared.Helper;

namespace SelveTor.Droid.Base
{
    public class BaseDialog : Dialog
    {
        public Activity activity;

        public BaseDialog(Activity activity) : base(activity)
        {
            this.activity = activity;
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Window?.SetBackgroundDrawable(new ColorDrawable(ColorHelper.ClearHex00FFFFFF));
            AdjustWindowWidth();
        }

        protected void AdjustWindowWidth()
        {
            // The padding is doubled to cover the left and right edges, so a 16 px dimension
            // removes 32 px from the screen width.
            int screenMargins = ((int)ResourcesHelper.GetDimension(activity, Resource.Dimension.general_screen_container_padding)) * 2;
            Window?.SetLayout(DeviceHelper.GetWidth(activity) - screenMargins, ViewGroup.LayoutParams.WrapContent);
        }
    }
}
