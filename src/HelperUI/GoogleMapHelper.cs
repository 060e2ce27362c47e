using Android.App;
using Android.Views;
using Android.Widget;

namespace SelveTor.Droid.HelperUI
{
    /// <summary>
    /// Places the map's own controls.
    /// </summary>
    public static class GoogleMapHelper
    {
        /// <summary>
        /// The my-location button is the view with id 2 beside the map's view with id 1; it moves
        /// from the top right to the bottom right, 16 dp from the edges. A map without it is left as
        /// it is. raised: the map's bottom is under a card, so the button sits 96 dp up.
        /// </summary>
        public static void MoveGoogleMaButtonToBottomRight(Activity activity, View mapView, bool raised = false)
        {
            var locationButton = (mapView?.FindViewById<View>(1)?.Parent as View)?.FindViewById<View>(2);
            if (locationButton?.LayoutParameters is RelativeLayout.LayoutParams layoutParams)
            {
                layoutParams.AddRule(LayoutRules.AlignParentTop, 0);
                layoutParams.AddRule(LayoutRules.AlignParentBottom);
                layoutParams.AddRule(LayoutRules.AlignParentEnd);
                int margin = ConvertionHelper.DensityToPixels(activity, 16);
                layoutParams.SetMargins(0, 0, margin, raised ? ConvertionHelper.DensityToPixels(activity, 96) : margin);
                locationButton.LayoutParameters = layoutParams;
            }
        }
    }
}
