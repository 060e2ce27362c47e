using System;
using Android.App;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyPennyBlack;

namespace SelveTor.Droid.Dialogs
{
    /// <summary>
    /// Tells a guest that the code entered on the tracking screen is a barcoded stamp, which is
    /// scanned on the barcoded stamps screen rather than tracked.
    /// </summary>
    public class TrackBarcodeDialog : TooltipDialog
    {
        public TrackBarcodeDialog(Activity activity, Action onDismiss) : base(activity, StringResource.you_scanned_a_barcoded_stamp, StringResource.are_you_trying_to_watch_or_add_a_video_)
        {
            AddPositiveButton(activity, StringResource.scan_a_barcoded_stamp, () => TransitionHelper.StartActivity<PB0BarcodedStampActivity>(activity, FooterViewType.GuestStamps, TransitionAnimationType.None));
            AddNegativeButton(activity, StringResource.dismiss, onDismiss);
        }
    }
}
