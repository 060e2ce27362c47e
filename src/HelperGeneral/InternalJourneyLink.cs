/*
 * Turns a journey type into a deferred action that opens the matching screen, so a caller can
 * attach it to a tap and run it later. CreateInternalJourneyAction only builds a closure; no
 * navigation or tracking happens until the caller invokes it. Most closures start an activity
 * through TransitionHelper and then, if a non-blank description was given, send a Tealium event
 * through TealiumCall. Several branches read LoginTokenHelper.IsAnonymousUser when the action
 * runs, not when it is built, and send anonymous users through AnonTnCService before the screen
 * opens. A null or unlisted journey type yields null, so callers must check the result before
 * invoking it.
 */
using Android.App;
using Android.Content;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.WebService.AppConfig;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Activities;
using SelveTor.Droid.Base;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyMessageCenter;
using SelveTor.Droid.JourneyMyAccount;
using SelveTor.Droid.JourneyMyHistory;
using SelveTor.Droid.JourneyRedelivery;
using SelveTor.Droid.JourneyRedelivery.Inflight;
using SelveTor.Droid.JourneySendAnItem;
using SelveTor.Droid.JourneyServicesNearYou;
using SelveTor.Droid.JourneyTrackAnItem;
using Android.Widget;
using AndroidX.Core.Content;
using Library.SelveTor.Portable.SharedResources;
using Java.IO;
using Java.Lang;
using Android.OS;
using Android.Graphics.Pdf;
using Android.Net;
using Android.Graphics;
using Android.Views;
using Library.SelveTor.Portable.Utils;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs.DeliveryFeedback;
using Library.SelveTor.Shared.AppUpdate;
using Library.SelveTor.Shared.Helper;

namespace SelveTor.Droid.HelperGeneral
{
	class InternalJourneyLink
    {
        /// <summary>
        /// The returned closures capture context, viewType and tealiumDesc. Most screens receive
        /// viewType as their footer, but some branches pass a fixed FooterViewType and ignore it.
        /// The empty default for tealiumDesc means no Tealium event is sent, because every tracking
        /// branch first checks for a non-blank description.
        /// </summary>
        public static System.Action CreateInternalJourneyAction(Activity context, FooterViewType viewType, JourneyType? journeyType, string tealiumDesc = "")
        {
            // A null journey type skips the switch and reaches the final return null.
            if (journeyType != null)
            {
                switch (journeyType)
                {
                    // This branch always passes the ServicesNearYou footer, whatever viewType the
                    // caller gave.
                    case JourneyType.ServicesNearYou:
                        return () =>
                        {
                            TransitionHelper.StartActivity<ServicesNearYouActivity>(context, FooterViewType.ServicesNearYou, TransitionAnimationType.None);
                            if (!string.IsNullOrWhiteSpace(tealiumDesc))
                            {
                                TealiumCall(context, tealiumDesc, TealiumViewType.ServicesNearYou);
                            }
                        };

                    case JourneyType.SendAnItem:
                        return () =>
                        {
                            TransitionHelper.StartActivity<SendAnItemActivity>(context, viewType, TransitionAnimationType.None);
                            if (!string.IsNullOrWhiteSpace(tealiumDesc))
                            {
                                TealiumCall(context, tealiumDesc, TealiumViewType.SendAnItem);
                            }
                        };

                    case JourneyType.TrackAnItem:
                        return () =>
                        {
                            // The login state is read each time the action runs, so an action
                            // built before sign-in follows the signed-in path once the user has
                            // logged in.
                            if (LoginTokenHelper.IsAnonymousUser)
                            {
                                // AnonTnCService needs a BaseActivity. For any other Activity the
                                // anonymous path opens nothing, but the Tealium event below is
                                // still sent.
                                var baseActivity = context as BaseActivity;
                                if (baseActivity != null)
                                {
                                    // The screen is started only from the callback handed to
                                    // AnonTnCService, so whether it opens depends on what
                                    // CheckAgreedTnC does with that callback.
                                    new AnonTnCService(baseActivity, () =>
                                    {
                                        // Anonymous users get the separate anonymous tracking
                                        // screen with the Track footer, not viewType.
                                        TransitionHelper.StartActivity<AnonTrackAnItemActivity>(baseActivity, FooterViewType.Track, TransitionAnimationType.None);
                                    }).CheckAgreedTnC();
                                }
                            }
                            else
                            {
                                TransitionHelper.StartActivity<TrackAnItemActivity>(context, viewType, TransitionAnimationType.None);
                            }

                            // Tracking runs straight after the navigation call or the T&C check
                            // starts. It does not wait for the deferred callback, so the event is
                            // sent even if that callback never fires.
                            if (!string.IsNullOrWhiteSpace(tealiumDesc))
                            {
                                TealiumCall(context, tealiumDesc, TealiumViewType.TrackAnItem);
                            }
                        };

                    case JourneyType.Redelivery:
                        return () =>
                        {
                            if (LoginTokenHelper.IsAnonymousUser)
                            {
                                var baseActivity = context as BaseActivity;
                                if (baseActivity != null)
                                {
                                    new AnonTnCService(baseActivity, () =>
                                    {
                                        // The first callback is empty. The question screen opens
                                        // only from the second callback, after the login/register
                                        // check.
                                        baseActivity.CheckIfShouldShowLoginRegisterDialog(() => { }, () =>
                                        {
                                            TransitionHelper.StartActivity<RedeliveryQuestion1Activity>(baseActivity, FooterViewType.Track, TransitionAnimationType.None);
                                        }, false);
                                    }).CheckAgreedTnC();
                                }
                            }
                            else
                            {
                                TransitionHelper.StartActivity<RedeliveryActivity>(context, viewType, TransitionAnimationType.None);
                            }
                            if (!string.IsNullOrWhiteSpace(tealiumDesc))
                            {
                                TealiumCall(context, tealiumDesc, TealiumViewType.Redelivery);
                            }
                        };

                    case JourneyType.ProofOfPostage:
                        return () =>
                        {
                            TransitionHelper.StartActivity<ProofOfPostageLandingPageActivity>(context, viewType, TransitionAnimationType.None);
                            if (!string.IsNullOrWhiteSpace(tealiumDesc))
                            {
                                // Null is passed as the destination view, so the event records
                                // only the Home origin and the click text.
                                TealiumCall(context, tealiumDesc, null);
                            }
                        };

                    case JourneyType.DeliveryFeedback:
                        return () =>
                        {
                            TransitionHelper.StartActivity<DeliveryFeedbackActivity>(context, viewType, TransitionAnimationType.None);
                            if (!string.IsNullOrWhiteSpace(tealiumDesc))
                            {
                                TealiumCall(context, tealiumDesc, TealiumViewType.DeliveryFeedback);
                            }
                        };

                    case JourneyType.TrackingSurvey:
                        return () =>
                        {
                            TransitionHelper.StartActivity<TrackingSurveyActivity>(context, viewType, TransitionAnimationType.None);
                            if (!string.IsNullOrWhiteSpace(tealiumDesc))
                            {
                                TealiumCall(context, tealiumDesc, TealiumViewType.TrackingSurvey);
                            }
                        };

                    case JourneyType.Survey:
                        return () =>
                        {
                            TransitionHelper.StartActivity<SurveyActivity>(context,
                                viewType, TransitionAnimationType.None);

                            if (!string.IsNullOrWhiteSpace(tealiumDesc))
                            {
                                // The generic survey is logged under the leave-feedback view type,
                                // not a survey-specific one.
                                TealiumCall(context, tealiumDesc, TealiumViewType.More_LeaveFeedback);
                            }
                        };

                    case JourneyType.EasyReturns_CostCalculator:
                        return () =>
                        {
                            // Hybrid screens are opened with an explicit Intent. The title and
                            // basket-icon flag travel as the "tv_title" and "set_basket_icon"
                            // extras, the footer is fixed to Track, and viewType is not used.
                            Intent intent = new Intent(context, typeof(SendItemHybridActivity));
                            intent.PutExtra("tv_title", StringResource.send_an_item);
                            intent.PutExtra("set_basket_icon", true);
                            TransitionHelper.StartActivity(context, intent, FooterViewType.Track);

                            if (!string.IsNullOrWhiteSpace(tealiumDesc))
                            {
                                // The cost calculator is tracked as SendAnItem, the same view type
                                // as the plain send journey.
                                TealiumCall(context, tealiumDesc, TealiumViewType.SendAnItem);
                            }

                        };

                    case JourneyType.ConsumerCollections:
                        return () =>
                        {
                            Intent intent = new Intent(context, typeof(ConsumerCollectionsHybridActivity));
                            intent.PutExtra("tv_title", StringResource.book_a_collection);
                            intent.PutExtra("set_basket_icon", true); 
                            TransitionHelper.StartActivity(context, intent, FooterViewType.Track);

                            if (!string.IsNullOrWhiteSpace(tealiumDesc))
                            {
                                TealiumCall(context, tealiumDesc,
                                    TealiumViewType.ConsumerCollectionsLandingPage);
                            }

                        };

                    case JourneyType.More:
                        return () =>
                        {
                            TransitionHelper.StartActivity<AccountActivity>(context, viewType, TransitionAnimationType.None);
                            if (!string.IsNullOrWhiteSpace(tealiumDesc))
                            {
                                TealiumCall(context, tealiumDesc,
                                    TealiumViewType.More);
                            }
                        };
                    case JourneyType.MessageCentre:
                        return () =>
                        {
                            TransitionHelper.StartActivity<MessageCentreActivity>(context,
                                viewType, TransitionAnimationType.None);
                            if (!string.IsNullOrWhiteSpace(tealiumDesc))
                            {
                                TealiumCall(context, tealiumDesc, TealiumViewType.MessageCentre);
                            }
                        };
                    case JourneyType.ManageAccount:
                        return () =>
                        {
                            TransitionHelper.StartActivity<ManageAccountActivity>(context,
                                viewType, TransitionAnimationType.None);
                            if (!string.IsNullOrWhiteSpace(tealiumDesc))
                            {
                                TealiumCall(context, tealiumDesc, TealiumViewType.ManageAccount);
                            }
                        };
                    // This branch and the branches below it send no Tealium event, even when a
                    // description is given.
                    case JourneyType.MyAccAddress:
                        return () =>
                        {
                            TransitionHelper.StartActivity<MyAccountAddressActivity>(context, viewType,
                                TransitionAnimationType.None);
                        };
                    case JourneyType.Competition:
                        return () =>
                        {
                            // The null-conditional means a missing config instance counts the same
                            // as a blank URL, so the error dialog is shown instead of the
                            // competition screen.
                            if (string.IsNullOrWhiteSpace(RmHostedAppConfigManager.Instance?.CompetitionUrl))
                            {
                                // no URL provided, so show an error dialog
                                var dialog = new TooltipDialog(context, StringResource.oops,
                                    StringResource.something_went_wrong_please_);
                                // The OK button is given an empty action.
                                dialog.AddPositiveButton(context, StringResource.ok, () => { });
                                dialog.Show();
                            }
                            else
                            {
                                TransitionHelper.StartActivity<CompetitionActivity>(context, viewType, TransitionAnimationType.None);
                            }
                        };
                    case JourneyType.Stamps:
                        return () =>
                        {
                            // Only anonymous users are handled here. For a signed-in user, or for
                            // an anonymous user whose context is not a BaseActivity, this action
                            // does nothing.
                            if (LoginTokenHelper.IsAnonymousUser)
                            {
                                var baseActivity = context as BaseActivity;
                                if (baseActivity != null)
                                {
                                    new AnonTnCService(baseActivity, () =>
                                    {
                                        TransitionHelper.StartActivity<StampsPageActivity>(context, viewType, TransitionAnimationType.None);
                                    }).CheckAgreedTnC();
                                }
                            }
                        };

                    case JourneyType.RedirectYourMail:
                        return () =>
                        {
                            Intent intent = new Intent(context, typeof(MailRedirectionHybridActivity));
                            intent.PutExtra("tv_title", StringResource.redirect_your_mail);
                            TransitionHelper.StartActivity(context, intent, FooterViewType.Track);
                        };
                    case JourneyType.PayAFee:
                        return () =>
                        {
                            Intent intent = new Intent(context, typeof(PayAFeeHybridActivity));
                            intent.PutExtra("tv_title", StringResource.pay_a_fee);
                            TransitionHelper.StartActivity(context, intent, FooterViewType.Track);
                        };
                    case JourneyType.OtherServices:
                        return () =>
                        {
                            // Only signed-in users are handled here. The extra marks the screen as
                            // reached from the message screen, and the footer is MoreActions.
                            if (!LoginTokenHelper.IsAnonymousUser)
                            {
                                Intent intent = new Intent(context, typeof(OtherServicesActivity));
                                intent.PutExtra("cameHereFromMessageScreen", true);
                                TransitionHelper.StartActivity(context, intent, FooterViewType.MoreActions);
                            }
                        };
                    case JourneyType.CounterfeitStampScanner:
                        return () =>
                        {
                            // The footer is chosen when the action runs: anonymous users get
                            // SendAnItem and signed-in users get Track.
                            TransitionHelper.StartActivity<CounterfeitStampScannerActivity>(context,
                                LoginTokenHelper.IsAnonymousUser ? FooterViewType.SendAnItem : FooterViewType.Track,
                                TransitionAnimationType.None);
                        };
                    case JourneyType.AppReview:
                        return () =>
                        {
                            // The rating dialog is shown only to signed-in users.
                            if (!LoginTokenHelper.IsAnonymousUser)
                            {
                                var dialog = new EnjoyingOurAppDialog(context);

                                dialog.Show();

                            }
                        };

                    // Journey types without a case produce no action, the same as a null type.
                    default:
                        return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Logs a Tealium internal-journey event from Home to viewto. In the click text each
        /// carriage return becomes a space and each line feed is dropped, so "Track\r\nan item"
        /// becomes "Track an item".
        /// </summary>
        private static void TealiumCall(Activity context, string click, TealiumViewType viewto)
        {
            TealiumHelper.TrackEvent(context.Application, (TealiumEventType.BuildInternalJourneyLinkEvent(TealiumViewType.Home, viewto, click.Replace("\r", " ").Replace("\n", string.Empty))));
        }

    }
}
