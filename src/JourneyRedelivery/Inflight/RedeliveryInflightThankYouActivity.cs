/*
 * Shows the confirmation screen that closes the in-flight redelivery journey, in one of two modes
 * chosen by the isFromBookARedelivery flag: booking a redelivery, or changing a delivery. OnCreate
 * first fills its fields from two intent extras and the shared RedeliveryInflightProgressModel, or
 * from the saved bundle when the screen is recreated. It then styles the header and buttons by
 * option type and calls SetFragments. SetFragments tracks an analytics view, adds at most one
 * general, office or safeplace fragment under a fixed tag, and may rewire the buttons. In the
 * booking mode the shared models are reset last, so OnSaveInstanceState is what keeps the screen's
 * data.
 */
using System;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using SelveTor.Droid.Activities;
using SelveTor.Droid.AppReview;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyAnonymous;
using SelveTor.Droid.JourneyRedelivery.Inflight;
using SelveTor.Droid.JourneyTrackAnItem;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.RedeliveryInflight;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.SqlLite;
using Library.SelveTor.Shared.Tealium;
using AndroidX.Fragment.App;

namespace SelveTor.Droid.JourneyRedelivery.Inflight
{
    /// <summary>
    /// The soft keyboard starts hidden, and the window is not resized or panned when it opens.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustNothing)]
    public class RedeliveryInflightThankYouActivity : RedeliveryInflightBaseActivity
    {
        /// <summary>
        /// Both start as empty strings. The location arrives only as an intent extra and the
        /// instructions from the shared model's safeplace details; saved state can overwrite either
        /// one.
        /// </summary>
        string safePlaceLocation = string.Empty, safePlaceInstructions = string.Empty;

        /// <summary>
        /// ShowFragment uses these tags to find a fragment the fragment manager has restored. Each
        /// fragment type has its own tag, so the three types cannot mistake one another.
        /// </summary>
        private readonly string fragmentGeneralTag = "fragment_general_tag";
        private readonly string fragmentOfficeTag = "fragment_office_tag";
        private readonly string fragmentSafePlaceTag = "fragment_safeplace_tag";

        /// <summary>
        /// These names serve as intent extra keys read in OnCreate and are reused as keys in the
        /// saved-state bundle.
        /// </summary>
        public static string KeySafeplaceLocation = "key_safeplace_location";
        public static string KeyRemainingUsages = "key_remaining_usages";

        private string optionType;
        private string email;
        private string referenceNumber;
        private string address;
        private DateTime chosenDate;

        private TextviewPrimary tv_final_message;
        private TextviewPrimary tv_countdown;
        private ImageView iv_information;
        private TextviewPrimary tv_id_message;
        private ButtonSecondary button_directions;
        private ButtonPrimary button_track;
        /// <summary>
        /// When this is null, SetFragments cannot reach its office branch and ends with the
        /// analytics event instead.
        /// </summary>
        private OfficeLocation office;
        private ImageView image_view_proof_link;
        private LinearLayout ll_proof_link;
        /// <summary>
        /// Stays 0 when neither the extra nor the saved state supplies it. For an anonymous user, 0
        /// means no bookings are left and hides the main button.
        /// </summary>
        private int remainingUsages;
        private TextviewPrimary tv_dog_awareness;

        /// <summary>
        /// Appended to the dog awareness text and also passed to SetTextLink as tagForImage with
        /// the new-window icon, so the two uses must stay equal.
        /// </summary>
        private const string imageTag = "iTag";

        /// <summary>
        /// No view type is given here. The views this screen tracks are chosen per option in
        /// SetFragments through Application.TrackView.
        /// </summary>
        public override TealiumViewType ViewToTrackOnRender => null;

        protected override int ContentViewId => Resource.Layout.activity_redelivery_inflight_thankyou;

        /// <summary>
        /// The order matters. Fields are read, then restored from saved state, then used to style
        /// views and to call SetFragments, and only after that are the shared models reset.
        /// Resetting earlier would leave the fields empty on the first creation.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // ClearKey runs only when the key is present. GetStringExtra may still return null if
            // the extra was put as null.
            if (IntentHelper.ContainsKey(Intent, KeySafeplaceLocation))
            {
                safePlaceLocation = Intent.GetStringExtra(KeySafeplaceLocation);
                IntentHelper.ClearKey(Intent, KeySafeplaceLocation);
            }

            if (IntentHelper.ContainsKey(Intent, KeyRemainingUsages))
            {
                // default(int) is 0, the same value that later means "no bookings left" for an
                // anonymous user.
                remainingUsages = Intent.GetIntExtra(KeyRemainingUsages, default(int));
                IntentHelper.ClearKey(Intent, KeyRemainingUsages);
            }

            // The toolbar object is not stored; only its constructor's work on this activity is
            // used. Its title follows the journey mode.
            new CustomToolbar(this, isFromBookARedelivery ? StringResource.book_a_redelivery : StringResource.change_confirmed);

            // AddressLabel wins when set. Otherwise the mail piece's original address is
            // formatted, and if any link in the null-conditional chain is missing, address stays
            // null. A null address later stops the deliver-to-my-address fragment from being
            // shown.
            address = RedeliveryInflightProgressModel.Instance.AddressLabel ?? RedeliveryInflightProgressModel.Instance.OptionsModel?.MailPieces?.Details?.OriginalAddress?.GetAddressFormatted();
            email = RedeliveryInflightProgressModel.Instance.Email;
            optionType = RedeliveryInflightProgressModel.Instance.OptionType;
            // The mail piece ID is shown as the tracking code. It is null when OptionsModel,
            // MailPieces or its details are missing.
            referenceNumber = RedeliveryInflightProgressModel.Instance.OptionsModel?.MailPieces?.MailPieceId;
            chosenDate = RedeliveryInflightProgressModel.Instance.DeliveryDate;
            office = RedeliveryInflightProgressModel.Instance.OfficeLocation;
            safePlaceInstructions = RedeliveryInflightProgressModel.Instance.SafePlace?.AdditionalDetails;

            // The shared model and the extras are cleared on the first creation, so a recreated
            // screen takes them from its saved state.
            if (savedInstanceState is not null)
            {
                safePlaceLocation = savedInstanceState.GetString(KeySafeplaceLocation);
                remainingUsages = savedInstanceState.GetInt(KeyRemainingUsages);
                address = savedInstanceState.GetString(nameof(address));
                email = savedInstanceState.GetString(nameof(email));
                optionType = savedInstanceState.GetString(nameof(optionType));
                referenceNumber = savedInstanceState.GetString(nameof(referenceNumber));
                // ToBinary in OnSaveInstanceState packs the ticks and the Kind into one long, so
                // FromBinary gives back the same date with the same Kind. If the key were absent,
                // GetLong returns 0, which becomes DateTime.MinValue.
                chosenDate = DateTime.FromBinary(savedInstanceState.GetLong(nameof(chosenDate)));
                // The office is kept as a JSON string, the same form ShowOfficeFragment passes to
                // its fragment.
                office = JsonHelper.Deserialize<OfficeLocation>(savedInstanceState.GetString(nameof(office)));
                safePlaceInstructions = savedInstanceState.GetString(nameof(safePlaceInstructions));
            }

            // A missing type is only reported; the screen still renders. The header falls back to
            // the expected date, and SetFragments falls through to its office branch.
            if (string.IsNullOrWhiteSpace(optionType))
            {
                SentryAnalyticsHelper.TrackEvent(typeof(RedeliveryInflightThankYouActivity), "optionType IsNullOrWhiteSpace");
            }

            var imageview = FindViewById<ImageView>(Resource.Id.imageview);
            imageview.SetImageResource(Resource.Drawable.delivered);
            // The success image is made important for accessibility and given a description, so
            // screen readers announce that the booking succeeded.
            imageview.ImportantForAccessibility = ImportantForAccessibility.Yes;
            imageview.ContentDescription = AccessibilityResource.redelivery_booking_successful;

            tv_final_message = FindViewById<TextviewPrimary>(Resource.Id.tv_final_message);
            // The disclaimer's visibility is decided afterwards by option type, both below and in
            // SetFragments.
            FontHelper.SetStyle(this, tv_final_message, StringResource.this_is_an_aim_not_a_guarantee, FontSizeType.Medium, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);

            tv_id_message = FindViewById<TextviewPrimary>(Resource.Id.tv_id_text);
            // The ID message is a link that runs BringRightIdClick. The new-window icon below
            // attaches the same handler.
            tv_id_message.SetTextLink(StringResource.make_sure_you_bring_, ColorHelper.RedHexD40918, ColorHelper.WarmRedHexB70D12, BringRightIdClick);

            image_view_proof_link = FindViewById<ImageView>(Resource.Id.imageview_dl_open_image);
            image_view_proof_link.SetImageResource(Resource.Drawable.open_in_a_new_window, ColorHelper.RedHexD40918);
            image_view_proof_link.Click += (c, e) => { BringRightIdClick(); };

            ll_proof_link = FindViewById<LinearLayout>(Resource.Id.ll_link_image_dl);
            // The link row, countdown, information icon and dog awareness text all start hidden.
            // SetFragments and the anonymous-user block reveal them case by case.
            ll_proof_link.Visibility = ViewStates.Gone;

            tv_countdown = FindViewById<TextviewPrimary>(Resource.Id.tv_countdown);
            tv_countdown.Visibility = ViewStates.Gone;
            iv_information = FindViewById<ImageView>(Resource.Id.iv_information);
            iv_information.Visibility = ViewStates.Gone;

            FindViewById<ScrollviewPrimary>(Resource.Id.scvw).SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);

            tv_dog_awareness = FindViewById<TextviewPrimary>(Resource.Id.tv_dog_awareness_message);
            tv_dog_awareness.Visibility = ViewStates.Gone;

            var message = FindViewById<TextviewPrimary>(Resource.Id.message);
            // The large "redelivery booked" heading appears only in the booking mode; otherwise
            // the view is removed from the layout.
            if (!isFromBookARedelivery)
            {
                message.Visibility = ViewStates.Gone;
            }
            else
            {
                FontHelper.SetStyle(this, message, StringResource.redelivery_booked, FontSizeType.xLargeTitle, FontFaceType.Bold, ColorHelper.BlackHex000000);
                message.Visibility = ViewStates.Visible;
            }

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.emailmessage), StringResource.a_confirmation_email_has_been_sent_to, FontSizeType.Large, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            // The email from the model or the saved state goes straight to FontHelper, even when
            // it is null.
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.email), email, FontSizeType.Large, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tracking_title), StringResource.tracking_code, FontSizeType.Medium, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tracking_number), referenceNumber, FontSizeType.Huge, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);

            var header_description = FindViewById<TextviewPrimary>(Resource.Id.header_description);
            if (!string.IsNullOrWhiteSpace(optionType))
            {
                // Collections from a Post Office or a delivery office show "available from" and hide
                // the aim disclaimer. Neighbour, other-address and safeplace options show "chosen
                // delivery date". Everything else, including a missing type, shows the expected
                // date plus the disclaimer.
                if (optionType.EndsWith(RedeliveryOptionSuffixType.postOfficeInflight.ToString(), StringComparison.Ordinal) ||
                    optionType.EndsWith(RedeliveryOptionSuffixType.deliveryOfficeInflight.ToString(), StringComparison.Ordinal))
                {
                    // Office collections hide the disclaimer. The office branch of SetFragments
                    // never touches tv_final_message, so it stays hidden for them.
                    FontHelper.SetStyle(this, header_description, StringResource.available_from, FontSizeType.Medium, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);
                    tv_final_message.Visibility = ViewStates.Gone;
                }
                else if (optionType.EndsWith(RedeliveryOptionSuffixType.neighbourInflight.ToString(), StringComparison.Ordinal) ||
                         optionType.EndsWith(RedeliveryOptionSuffixType.anotherAddressInflight.ToString(), StringComparison.Ordinal) ||
                         optionType.EndsWith(RedeliveryOptionSuffixType.safePlaceInflight.ToString(), StringComparison.Ordinal))
                {
                    // Here the disclaimer keeps the layout's visibility. For a safeplace,
                    // SetFragments turns it on explicitly.
                    FontHelper.SetStyle(this, header_description, StringResource.chosen_delivery_date, FontSizeType.Medium, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);
                }
                else
                {
                    // For example, a deliver-to-my-address or renotify type ends up here. If an
                    // address exists for deliver-to-my-address, SetFragments later sets the same
                    // disclaimer text again.
                    FontHelper.SetStyle(this, header_description, StringResource.expected_delivery_date, FontSizeType.Medium, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);
                    tv_final_message.Visibility = ViewStates.Visible;
                    tv_final_message.Text = StringResource.this_is_an_aim_not_a_guarantee;
                }
            }
            else
            {
                FontHelper.SetStyle(this, header_description, StringResource.expected_delivery_date, FontSizeType.Medium, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);
                tv_final_message.Visibility = ViewStates.Visible;
                tv_final_message.Text = StringResource.this_is_an_aim_not_a_guarantee;
            }

            // RedeliveryHelper formats chosenDate with its day of the week, in the largest title
            // size, under the header description chosen above.
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.details), RedeliveryHelper.GetDayOfTheWeekDateInflightRedelivery(chosenDate), FontSizeType.xxLargeTitle, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);

            button_track = FindViewById<ButtonPrimary>(Resource.Id.button_confirm);
            button_directions = FindViewById<ButtonSecondary>(Resource.Id.btn_back);

            // Non-booking mode gets one "track another item" button with the second button hidden.
            // Booking mode gets "book another redelivery" plus "redelivery history". SetFragments
            // may relabel and rewire both for office collections, so it has to run after these
            // handlers are attached.
            if (!isFromBookARedelivery)
            {
                button_track.Text = StringResource.track_another_item;
                button_track.Click += ButtonTrackClick;

                // The label is set even though the button is hidden. The office branch of
                // SetFragments makes the button visible with this same label.
                button_directions.Text = StringResource.track_another_item;
                button_directions.Visibility = ViewStates.Gone;
            }
            else
            {
                button_track.Text = StringResource.book_another_redelivery;
                button_track.Click += ButtonBookARedeliveryClick;

                button_directions.Text = StringResource.redelivery_history;
                button_directions.Click += ButtonRedeliveryHistoryClick;
            }

            // Runs before the anonymous block, so hiding button_directions for anonymous users
            // overrides the office branch making it visible.
            SetFragments();

            if (LoginTokenHelper.IsAnonymousUser)
            {
                button_directions.Visibility = ViewStates.Gone;

                if (!isFromBookARedelivery)
                {
                    tv_countdown.Visibility = ViewStates.Gone;
                    iv_information.Visibility = ViewStates.Gone;
                }
                else
                {
                    // The remaining-bookings countdown and its information icon are shown only to
                    // anonymous users in the booking mode.
                    tv_countdown.Visibility = ViewStates.Visible;
                    iv_information.Visibility = ViewStates.Visible;
                }

                // With no bookings left, the main button is hidden, whatever SetFragments made it:
                // "book another redelivery", "track another item" or "get directions".
                if (remainingUsages == 0)
                {
                    button_track.Visibility = ViewStates.Gone;
                }

                string message2, link = StringResource.log_in_or_register;
                // Example: remainingUsages 2 formats the remaining-today text with 2 and the
                // suffix "s", and 1 passes an empty suffix. 0 uses the used-all text, with
                // SqlAnonRedeliveryCounter.TotalUsagesPerToken as the total.
                if (remainingUsages == 0)
                {
                    message2 = string.Format(StringResource.you_have_used_all_n_of_your_redelivery_bookings_today_, SqlAnonRedeliveryCounter.TotalUsagesPerToken);
                }
                else
                {
                    message2 = string.Format(StringResource.n_redelivery_bookings_remaining_today_, remainingUsages, remainingUsages > 1 ? "s" : string.Empty);
                }

                // The login-or-register phrase in the message becomes a link. It opens the
                // login/register dialog with an empty second text and an action that does nothing.
                var hyperlink = HyperlinkHelper.Create(message2, link, () =>
                {
                    // Login or Register.
                    ShowLoginRegisterDialog(link, string.Empty, () => { }, true);
                });

                // The countdown text itself is grey, and only the link part is red.
                tv_countdown.SetTextLink(message2, ColorHelper.RMGreyHex4B4D50, ColorHelper.RedHexD40918, hyperlink, FontSizeType.Medium);
            }
            else if (AppReviewManager.Instance.ShouldDialogBeShown())
            {
                new Dialogs.EnjoyingOurAppDialog(this, true).Show();
            }

            // The "ClearPageData" is set here because he's the last page in the activity flow, if this gets changed - we need to re-visit this.
            if (isFromBookARedelivery)
            {
                RedeliveryQuestion1Activity.ClearPageData = true;

                // Only the booking mode clears the models here. In the change mode the shared
                // progress model keeps its data after this screen.
                RedeliveryModel.ClearInstance();
                RedeliveryInflightProgressModel.Instance.Reset();
            }
        }

        /// <summary>
        /// Set the type of fragment that should be shown.
        /// </summary>
        private void SetFragments()
        {
            // A collection from an office, or a missing option type, skips the option fragments and
            // falls through to the office branch. If there is no office either, only an analytics
            // event is sent and no fragment is shown.
            if (!string.IsNullOrWhiteSpace(optionType) && !optionType.EndsWith(RedeliveryOptionSuffixType.postOfficeInflight.ToString(), StringComparison.OrdinalIgnoreCase)
                && !optionType.EndsWith(RedeliveryOptionSuffixType.deliveryOfficeInflight.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                if (optionType.EndsWith(RedeliveryOptionSuffixType.neighbourInflight.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    // Each option tracks either the signed-in or the anonymous variant of the same
                    // view, chosen by LoginTokenHelper.IsAnonymousUser.
                    Application.TrackView(LoginTokenHelper.IsAnonymousUser == false ? TealiumViewType.RedeliveryInflight_TryMyNeighbour_ThankYou :
                                                                                                TealiumViewType.AnonRedeliveryInflight_TryMyNeighbour_ThankYou);
                    ShowGeneralFragment();
                }
                else if (optionType.EndsWith(RedeliveryOptionSuffixType.safePlaceInflight.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    Application.TrackView(LoginTokenHelper.IsAnonymousUser == false ? TealiumViewType.RedeliveryInflight_ChooseASafeplace_ThankYou :
                                                                                                TealiumViewType.AnonRedeliveryInflight_ChooseASafeplace_ThankYou);
                    ShowSafePlaceFragment();
                    // Unlike neighbour and another address, a safeplace turns the disclaimer on
                    // here, because OnCreate's chosen-date branch leaves it alone.
                    tv_final_message.Visibility = ViewStates.Visible;
                    tv_final_message.Text = StringResource.this_is_an_aim_not_a_guarantee; // Display the "aim" text.

                    ShowDogAwarenessText();
                }
                else if (optionType.EndsWith(RedeliveryOptionSuffixType.anotherAddressInflight.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    // Another address uses the general fragment, like neighbour, and only the
                    // title from RedeliveryHelper differs.
                    Application.TrackView(LoginTokenHelper.IsAnonymousUser == false ? TealiumViewType.RedeliveryInflight_DeliverToAnotherAddress_ThankYou :
                                                                                                TealiumViewType.AnonRedeliveryInflight_DeliverToAnotherAddress_ThankYou);
                    ShowGeneralFragment();
                }
                else if (optionType.EndsWith(RedeliveryOptionSuffixType.deliveryToMyAddressInflight.ToString(), StringComparison.OrdinalIgnoreCase) ||
                         optionType.EndsWith(RedeliveryOptionSuffixType.renotifyInflight.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    // This branch only tracks a view for the two groups checked. The general
                    // fragment is added only for delivery to my address with a non-empty address,
                    // so a change of delivery date and the address-less case get no fragment.
                    if (RedeliveryInflightProgressModel.Instance.IsRedeliveryOrAdvancedDeliveryGroup)
                    {
                        // The group flags come from the shared model, which the booking mode
                        // resets only after this method returns.
                        Application.TrackView(LoginTokenHelper.IsAnonymousUser == false ? TealiumViewType.RedeliveryInflight_BookARedelivery_ThankYou :
                                                                                                    TealiumViewType.AnonRedeliveryInflight_BookARedelivery_ThankYou);
                    }
                    else if (RedeliveryInflightProgressModel.Instance.IsInflightGroup)
                    {
                        Application.TrackView(LoginTokenHelper.IsAnonymousUser == false ? TealiumViewType.RedeliveryInflight_DeliverToMyAddress_ThankYou :
                                                                                                    TealiumViewType.AnonRedeliveryInflight_DeliverToMyAddress_ThankYou);
                    }

                    if (optionType.EndsWith(RedeliveryOptionSuffixType.deliveryToMyAddressInflight.ToString(), StringComparison.Ordinal) && !string.IsNullOrEmpty(address))
                    {
                        // Special case - Redelivery or Advanced Delivery Group - Deliver to my address + Address. Shows additional message.
                        ShowGeneralFragment();
                        tv_final_message.Visibility = ViewStates.Visible;
                        tv_final_message.Text = StringResource.this_is_an_aim_not_a_guarantee; // Display the "aim" text.

                        ShowDogAwarenessText();
                    }
                }
            }
            else if (office != null)
            {
                // Set the office type.
                if (office.Type.Equals(RedeliveryInflightOfficeActivity.PostOfficeType, StringComparison.OrdinalIgnoreCase))
                {
                    Application.TrackView(LoginTokenHelper.IsAnonymousUser == false ? TealiumViewType.RedeliveryInflight_CollectFromPostOffice_ThankYou :
                                                                                                TealiumViewType.AnonRedeliveryInflight_CollectFromPostOffice_ThankYou);
                    // Only a Post Office collection reveals the proof-of-identity link row. Both
                    // office types share the fragment and button handling below.
                    ll_proof_link.Visibility = ViewStates.Visible;
                }
                else if (office.Type.Equals(RedeliveryInflightOfficeActivity.DeliveryOfficeType, StringComparison.OrdinalIgnoreCase))
                {
                    Application.TrackView(LoginTokenHelper.IsAnonymousUser == false ? TealiumViewType.RedeliveryInflight_CollectYourParcel_ThankYou :
                                                                                                TealiumViewType.AnonRedeliveryInflight_CollectYourParcel_ThankYou);
                }

                // In the change mode, the ButtonTrackClick handler from OnCreate is removed first,
                // so the main button only opens map directions. Missing coordinates fall back to
                // 0, 0.
                if (!isFromBookARedelivery)
                {
                    button_track.Text = StringResource.get_directions;
                    button_track.Click -= ButtonTrackClick;
                    button_track.Click += (c, e) =>
                    {
                        // Open Google Maps.
                        MapDirectionsHelper.OpenMapDirections(this,
                                                              office?.LocationDetails?.Latitude ?? 0,
                                                              office?.LocationDetails?.Longitude ?? 0);
                    };

                    // The second button becomes visible and takes over "track another item" with
                    // the handler the main button just gave up.
                    button_directions.Visibility = ViewStates.Visible;
                    button_directions.Text = StringResource.track_another_item;
                    button_directions.Click += ButtonTrackClick;
                }
                else
                {
                    // The handlers attached in OnCreate are removed before being added again here,
                    // so in the booking journey each button carries a single handler.
                    button_track.Text = StringResource.book_another_redelivery;
                    button_track.Click -= ButtonBookARedeliveryClick;
                    button_track.Click += ButtonBookARedeliveryClick;

                    button_directions.Text = StringResource.redelivery_history;
                    button_directions.Click -= ButtonRedeliveryHistoryClick;
                    button_directions.Click += ButtonRedeliveryHistoryClick;
                }

                // Display the office view.
                ShowOfficeFragment();
            }
            else
            {
                // This is reached when the option type is empty or an office collection and no
                // office was set. Only the emptiness of the option type is reported, not which of
                // the two cases it was.
                SentryAnalyticsHelper.TrackEvent(GetType(),
                                                 "Else part: " + (string.IsNullOrEmpty(optionType) ? "OptionType IsNullOrWhiteSpace" : "OptionType NOT IsNullOrWhiteSpace, ") +
                                                 (office == null ? " Office IsNullOrWhiteSpace" : "Office NOT IsNullOrWhiteSpace"));
            }
        }

        /// <summary>
        /// Saves the same nine values OnCreate restores, under the same keys. The two lists must
        /// stay in step, or a recreated screen shows empty values.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString(KeySafeplaceLocation, safePlaceLocation);
            outState.PutInt(KeyRemainingUsages, remainingUsages);
            outState.PutString(nameof(address), address);
            outState.PutString(nameof(email), email);
            outState.PutString(nameof(optionType), optionType);
            outState.PutString(nameof(referenceNumber), referenceNumber);
            outState.PutLong(nameof(chosenDate), chosenDate.ToBinary());
            // The office is serialised to JSON to match the JsonHelper.Deserialize call in
            // OnCreate.
            outState.PutString(nameof(office), JsonHelper.Serialize(office));
            outState.PutString(nameof(safePlaceInstructions), safePlaceInstructions);
        }

        private void ShowDogAwarenessText()
        {
            // Fires both from the safeplace branch and from the deliver-to-my-address branch.
            // The null check covers a layout that lacks the view.
            if (tv_dog_awareness != null)
            {
                tv_dog_awareness.Visibility = ViewStates.Visible;

                // The hyperlink is built from the text without the marker, while the displayed
                // html has imageTag at its end for the icon.
                string message = StringResource.if_you_have_a_dog_, link = StringResource.dog_awareness;
                var html = StringResource.if_you_have_a_dog_ + imageTag;
                var hyperlink = HyperlinkHelper.Create(message, link, () =>
                {
                    // Open external link.
                    LinkHelper.OpenUrl(this, UrlStringResource.find_out_more_about_dog_awareness);
                });
                // Both the link text and the icon open the same dog awareness URL.
                tv_dog_awareness.SetTextLink(html,
                                             ColorHelper.BlackHex2A2A2D,
                                             ColorHelper.RedHexD40918,
                                             linkArray: new HyperlinkHelper[]{ hyperlink},
                                             fontSize : FontSizeType.Medium,
                                             tagForImage : imageTag,
                                             imageId : Resource.Drawable.open_in_a_new_window,
                                             imageAction: () =>
                {
                    // Open external link.
                    LinkHelper.OpenUrl(this, UrlStringResource.find_out_more_about_dog_awareness);
                });
            }
        }

        private void ShowGeneralFragment()
        {
            var bundle = new Bundle();
            // The title comes from RedeliveryHelper by option type. The address is passed even
            // when it is null, as it can be for neighbour or another address.
            bundle.PutString(RedeliveryInflightThankYouGeneralFragment.KeyTitle, RedeliveryHelper.GetThankYouAddressTitle(optionType));
            bundle.PutString(RedeliveryInflightThankYouGeneralFragment.KeyAddress, address);

            ShowFragment<RedeliveryInflightThankYouGeneralFragment>(fragmentGeneralTag, bundle);
        }

        private void ShowOfficeFragment()
        {
            var bundle = new Bundle();
            // The fragment gets the office as the same JSON string used in saved state.
            bundle.PutString(RedeliveryInflightThankYouOfficeFragment.KeyTitle, RedeliveryHelper.GetThankYouAddressTitle(optionType));
            bundle.PutString(RedeliveryInflightThankYouOfficeFragment.KeyOffice, JsonHelper.Serialize(office));

            ShowFragment<RedeliveryInflightThankYouOfficeFragment>(fragmentOfficeTag, bundle);
        }

        private void ShowSafePlaceFragment()
        {
            var bundle = new Bundle();
            // Titles are fixed resource strings, while the location, instructions and address may
            // be empty or null.
            bundle.PutString(RedeliveryInflightThankYouSafePlaceFragment.KeyTitle, StringResource.safeplace_location);
            bundle.PutString(RedeliveryInflightThankYouSafePlaceFragment.KeyLocation, safePlaceLocation);
            bundle.PutString(RedeliveryInflightThankYouSafePlaceFragment.KeyInstructionsTitle, StringResource.instructions);
            bundle.PutString(RedeliveryInflightThankYouSafePlaceFragment.KeyInstructionsMessage, safePlaceInstructions);
            bundle.PutString(RedeliveryInflightThankYouSafePlaceFragment.KeyAddress, address);

            ShowFragment<RedeliveryInflightThankYouSafePlaceFragment>(fragmentSafePlaceTag, bundle);
        }

        /// <summary>
        /// The new() constraint lets this one helper build any of the three fragment types.
        /// Arguments are set before the transaction so the fragment has them when it is created.
        /// </summary>
        private void ShowFragment<T>(string fragmentTag, Bundle arguments) where T : AndroidX.Fragment.App.Fragment, new()
        {
            // The container is made visible before the early return, so a fragment that was
            // restored is shown as well.
            FindViewById<FrameLayout>(Resource.Id.frame_layout_container).Visibility = ViewStates.Visible;

            // Each tag is unique per fragment type. On recreation after a configuration change,
            // a fragment the fragment manager has restored is kept and no new one is added.
            if (SupportFragmentManager.FindFragmentByTag(fragmentTag) != null)
            {
                return;
            }

            var fragment = new T();
            fragment.Arguments = arguments;
            // Commit schedules the add rather than running it at once. That is enough here,
            // because each creation calls ShowFragment at most once.
            SupportFragmentManager.BeginTransaction()
                                  .Add(Resource.Id.frame_layout_container, fragment, fragmentTag)
                                  .Commit();
        }

        void BringRightIdClick()
        {
            // This is the shared target of the ID text link and the new-window icon.
            LinkHelper.OpenUrl(this, UrlStringResource.bring_right_id);
        }

        /// <summary>
        /// Back does not return to the previous step. The change mode goes to the tracking screen
        /// for the user type, and the booking mode goes to the matching main menu. Both clear the
        /// activities above the target.
        /// </summary>
        public override void OnBackClicked()
        {
            base.OnBackClicked();
            if (!isFromBookARedelivery)
            {
                if (LoginTokenHelper.IsAnonymousUser)
                {
                    TransitionHelper.StartActivityClearSingleTop<AnonTrackAnItemActivity>(this, thisViewType, TransitionAnimationType.None);
                }
                else
                {
                    TransitionHelper.StartActivityClearSingleTop<TrackAnItemActivity>(this, thisViewType, TransitionAnimationType.None);
                }
            }
            else
            {
                Intent intent = LoginTokenHelper.IsAnonymousUser == false ? new Intent(this, typeof(HomeMainMenuActivity)) : new Intent(this, typeof(GuestMainMenuActivity));
                intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                StartActivity(intent);
            }
        }

        protected override void SetGuestFooter()
        {
            // The footer type follows the journey: Track for a change, Redelivery for a booking.
            if (!isFromBookARedelivery)
            {
                guestFooter = new GuestFooter(this, FooterViewType.Track);
            }
            else
            {
                guestFooter = new GuestFooter(this, FooterViewType.Redelivery);
            }
        }

        void ButtonTrackClick(object sender, EventArgs e)
        {
            if (LoginTokenHelper.IsAnonymousUser)
            {
                // Both user types clear back to their own tracking screen with a Home footer.
                TransitionHelper.StartActivityClearSingleTop<AnonTrackAnItemActivity>(this, FooterViewType.Home, TransitionAnimationType.None);
            }
            else
            {
                TransitionHelper.StartActivityClearSingleTop<TrackAnItemActivity>(this, FooterViewType.Home, TransitionAnimationType.None);
            }
        }

        void ButtonRedeliveryHistoryClick(object sender, EventArgs e)
        {
            // Unlike the other handlers, this one starts the history screen without clearing the
            // stack.
            TransitionHelper.StartActivity<RedeliveryHistoryActivity>(this, FooterViewType.Home, TransitionAnimationType.None);
        }

        /// <summary>
        /// An anonymous user's request goes through CheckIfShouldShowLoginRegisterDialog with two
        /// actions. One opens the guest main menu, and the other starts the booking again at
        /// RedeliveryQuestion1Activity, whose page data OnCreate flagged to clear.
        /// </summary>
        void ButtonBookARedeliveryClick(object sender, EventArgs e)
        {
            if (LoginTokenHelper.IsAnonymousUser)
            {
                CheckIfShouldShowLoginRegisterDialog(() =>
                {
                    // Redirect to preLogin.
                    TransitionHelper.StartActivityClearSingleTop<GuestMainMenuActivity>(this, FooterViewType.Home, TransitionAnimationType.None);
                }, () =>
                {
                    TransitionHelper.StartActivityClearSingleTop<RedeliveryQuestion1Activity>(this, FooterViewType.Home, TransitionAnimationType.None);
                }, false);
            }
            else
            {
                // Just a simple redirect.
                TransitionHelper.StartActivityClearSingleTop<RedeliveryQuestion1Activity>(this, FooterViewType.Home, TransitionAnimationType.None);
            }
        }
    }
}
