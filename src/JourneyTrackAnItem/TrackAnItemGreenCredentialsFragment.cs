/*
 * Bottom sheet with a fixed title about the lowest reported carbon footprint, a message from
 * GreenCredentialsHelper.GetMessage and a close button that dismisses it. It reads nothing from
 * its host or from arguments.
 */
using Android.OS;
using Android.Views;
using Google.Android.Material.BottomSheet;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.GreenCredentials;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.JourneyTrackAnItem
{
    /// <summary>
    /// Sheet opened from the sustainability banner of the tracking screens.
    /// </summary>
    public class TrackAnItemGreenCredentialsFragment : BottomSheetDialogFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_track_an_item_green_credentials, container, false);
            FontHelper.SetStyle(view.Context, view.FindViewById<TextviewPrimary>(Resource.Id.tv_title), StringResource.lowest_reported_carbon_footprint, FontSizeType.Large_Twenty_Four, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            // The message is fetched each time the view is created, so it shows whatever
            // GetMessage returns at that moment. Only the text size and weight differ from the
            // title; the colour is the same.
            FontHelper.SetStyle(view.Context, view.FindViewById<TextviewPrimary>(Resource.Id.tv_message), GreenCredentialsHelper.GetMessage(), FontSizeType.Regular_Sixteen, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            var close = view.FindViewById<ButtonNoBackground>(Resource.Id.btn_close);
            close.Text = StringResource.close;
            close.Click += (sender, e) => Dismiss();
            return view;
        }
    }
}
