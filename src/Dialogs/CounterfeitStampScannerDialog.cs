using System;
using Android.App;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;

namespace SelveTor.Droid.Dialogs
{
    /// <summary>
    /// Explains the stamp checker: first as the introduction, which stays until it is confirmed
    /// and is then not shown again, or from the help button. Either way the scanner goes on with
    /// onDismiss.
    /// </summary>
    public class CounterfeitStampScannerDialog : TooltipDialog
    {
        public CounterfeitStampScannerDialog(Activity activity, Action onDismiss, bool isHelp)
            : base(activity, StringResource.check_a_stamp_is_genuine, StringResource.scan_a_stamps_barcode_to_check_it_is_genuine_, isNotDismissedWhenClickedOutside: !isHelp, descriptionHasImage: true)
        {
            SetCancelable(isHelp);
            AddPositiveButton(activity, isHelp ? StringResource.ok : StringResource.continue_, () =>
            {
                if (!isHelp)
                {
                    PreferencesHelper.SetHasUserSeenCounterfeitStampsDialog(activity, true);
                }
                onDismiss?.Invoke();
            });
        }
    }
}
