/*
 * Receives messages posted from web page JavaScript through the exported postMessage method and
 * acts on the host activity. Each message is split on underscores: the first part picks the action
 * and the second part, if present, is its argument. Depending on the action, it finishes the
 * activity and may return to the home menu, toggles back navigation and the footer, or opens the
 * tracking or services-near-you screen with the argument. It can also parse a barcode into the
 * shared PBBaseActivity.barcodeParser and open the stamp upgrade or add-video screen.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.Interop;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Portable.Utils.PennyBlack;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.Activities;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyPennyBlack;
using SelveTor.Droid.JourneyServicesNearYou;
using SelveTor.Droid.JourneyTrackAnItem;
using static Android.Provider.CallLog;

namespace SelveTor.Droid.Base
{
    public class SelveTorEventHandler : Java.Lang.Object
    {
        /// <summary>
        /// The host activity that every action finishes, starts screens from, or changes.
        /// </summary>
        private Activity activity;
        public SelveTorEventHandler(Activity activity)
        {
            this.activity = activity;
        }

        /// <summary>
        /// JavascriptInterface together with Export("postMessage") exposes this method to page
        /// scripts under that name. WebView calls it on a background thread, which is why footer
        /// changes are posted to the UI thread.
        /// </summary>
        [Android.Webkit.JavascriptInterface]
        [Export("postMessage")]
        public void DidReceiveScriptMessage(String message)
        {
            // add "_" if adding any param for that function in any webview html page
            var messageParam = message.ToString().Split("_", System.StringSplitOptions.None);
            // For example, "TrackAnItem_AB123" gives action "TrackAnItem" and argument "AB123".
            // For "TrackAnItem_A_B", the argument is only "A", and later parts are dropped.
            var messageWithoutParam = messageParam[0];
            var messageParamValue = messageParam.Length > 1 ? messageParam[1] : null;

            // Unknown actions match no case and do nothing.
            switch (messageWithoutParam)
            {
                case "CloseJourneyCompleteHome":
                    {
                        // The current activity is finished before the home menu is started, so it
                        // is not left on the back stack.
                        activity.Finish();
                        TransitionHelper.StartActivity<HomeMainMenuActivity>(activity, FooterViewType.Home);
                    }
                    break;

                case "CloseJourneyIncompleteHome":
                    {
                        activity.Finish();
                        TransitionHelper.StartActivity<HomeMainMenuActivity>(activity, FooterViewType.Home);
                    }
                    break;

                case "CloseJourneyCompleteStart":
                    {
                        activity.Finish();
                    }
                    break;

                case "SessionExpired":
                    {
                        activity.Finish();
                    }
                    break;

                case "SessionUnauthorised":
                    {
                        activity.Finish();
                    }
                    break;

                // Disabling navigation hides the footer. Back navigation is disabled only when the
                // activity implements IJavascriptBackNavEventHandler.
                case "DisableNavigation":
                    {
                        (activity as IJavascriptBackNavEventHandler)?.DisableBackNavigation();
                        ToggleFooterVisibility(true);
                    }
                    break;

                case "EnableNavigation":
                    {
                        (activity as IJavascriptBackNavEventHandler)?.EnableBackNavigation();
                        ToggleFooterVisibility(false);
                    }
                    break;

                case "TrackAnItem":
                    {
                        // A missing or blank argument ignores the message.
                        if (string.IsNullOrWhiteSpace(messageParamValue)) break;

                        var trackingNumber = messageParamValue;
                        var intent = new Intent(activity, typeof(TrackAnItemActivity));
                        intent.PutExtra("tracking_number", trackingNumber);

                        TransitionHelper.StartActivity(activity, intent, FooterViewType.Home);
                    }
                    break;

                case "ServicesNearYou":
                    {
                        if (string.IsNullOrWhiteSpace(messageParamValue)) break;

                        var filterPostcode = messageParamValue;

                        var filterModel = new FilterModel
                        {
                            PostCode = filterPostcode,
                            filter = new Library.SelveTor.Portable.Models.ServicesNearYou.ServicesNearYouFilterModel
                            {
                                locationType = (activity is PB5WebviewActivity ? ServicesNearYouLocationType.StampSpecificPostOffice : ServicesNearYouLocationType.OnlyPostOffices),
                            }
                        };

                        var intent = new Intent(activity, typeof(ServicesNearYouActivity));
                        // The filter travels as JSON under the FilterModel extra key.
                        intent.PutExtra(ServicesNearYouActivity.FilterModel, JsonHelper.Serialize(filterModel));

                        TransitionHelper.StartActivity(activity, intent, FooterViewType.Home);
                    }
                    break;

                case "AddEDM":
                    {
                        if (!string.IsNullOrWhiteSpace(messageParamValue))
                        {
                            var barCode = messageParamValue;
                            // The shared parser is overwritten even when the barcode turns out not
                            // to be a Penny Black stamp. In that case no screen opens.
                            PBBaseActivity.barcodeParser = PBBarcodeHelper.GetDataFromBarcode(barCode);

                            if (PBBarcodeHelper.IsPennyBlackStamp(PBBaseActivity.barcodeParser))
                            {
                                // The comparison with true treats a null manager or a null option
                                // as inactive, which leads to the add-video screen.
                                if (PennyBlackManager.Instance?.UpgradeToSundayDeliveryOption?.IsActive == true)
                                {
                                    TransitionHelper.StartActivity<BarcodedStampUpgradeActivity>(activity, FooterViewType.Home);
                                }
                                else
                                {
                                    TransitionHelper.StartActivity<PB2AddVideoActivity>(activity, FooterViewType.Home);
                                }
                            }
                        }
                    }
                    break;
            }
        }

        void ToggleFooterVisibility(Boolean hide)
        {
            // Only signed-in users have their footer toggled; guests' footers are left unchanged.
            if (!LoginTokenHelper.IsAnonymousUser)
            {
                activity.RunOnUiThread(() =>
                {
                    LinearLayout footer = activity?.FindViewById<LinearLayout>(Resource.Id.footer);
                    if (footer != null)
                    {
                        footer.Visibility = hide ? ViewStates.Gone : ViewStates.Visible;
                    }
                });
            }
        }
    }
}
