/*
 * Lets the user pick a date and then a delivery location option for an in-flight redelivery, then
 * opens the screen that collects details for that option. OnCreate reads the shared
 * RedeliveryInflightProgressModel singleton, builds a date-keyed dictionary of options, fills the
 * date dropdown with its first key pre-selected, and fills the location dropdown from that date's
 * options. Choosing a date rebuilds locationDeliveryOptions through GetLocationOptions and resets
 * the location index; choosing a location only records its index. Continue reads both indices
 * back, writes the option type and date into the singleton, and starts the activity matching the
 * option type's suffix. When the model already holds an earlier request, a summary card replaces
 * the title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidX.CardView.Widget;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Google.Android.Material.TextField;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.RedeliveryInflight;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.Base;


namespace SelveTor.Droid.JourneyRedelivery.Inflight
{
    /// <summary>
    /// AdjustPan pans the window instead of resizing it when the soft keyboard opens.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan)]
    public class RedeliveryInflightChooseOptionActivity : RedeliveryInflightBaseActivity
    {
        /// <summary>
        /// Maps each date label to that day's options and is filled once in OnCreate. The date
        /// adapter is built from Keys, and Continue maps dateSelectedPostion back to a key through
        /// Keys.ToList(), so both rely on the same key order.
        /// </summary>
        private Dictionary<string, InflightDatewiseOptions> dates;
        /// <summary>
        /// Options for the currently chosen date as returned by RefreshOptionList.
        /// locationSelectedPostion indexes this list, so it stays in step with the dropdown entries
        /// as long as each option maps to a non-empty name in GetLocationOptionName.
        /// </summary>
        private List<InflightOption> locationDeliveryOptions;
        private MaterialAutoCompleteTextView dateDropdown;
        private MaterialAutoCompleteTextView locationsDropdown;
        /// <summary>
        /// Holds the location controls; it is hidden and tv_error shown when the chosen date yields
        /// no options.
        /// </summary>
        private LinearLayout locationOptionsWrappper;
        private TextviewPrimary title;
        private TextviewPrimary tv_error;

        /// <summary>
        /// Index into dates.Keys of the chosen date; its default of 0 matches the first key
        /// pre-selected in OnCreate.
        /// </summary>
        private int dateSelectedPostion;
        /// <summary>
        /// Index into locationDeliveryOptions. It is reset to 0 on every date change and set from a
        /// location click, or from a kept selection in UpdateLocationsDropDown.
        /// </summary>
        private int locationSelectedPostion;

        /// <summary>
        /// No view type is given here; CheckAlreadySubmitted chooses and tracks the view itself,
        /// depending on whether an earlier request exists.
        /// </summary>
        public override TealiumViewType ViewToTrackOnRender => null;

        protected override int ContentViewId => Resource.Layout.activity_redelivery_inflight_choose_option;

        // Input field error
        private TextView _text_input_layout_option_error;
        /// <summary>
        /// Wraps the location dropdown; its inner error label is looked up so
        /// SetVisibilityOfOptionTypeError can shrink it to hide the error line.
        /// </summary>
        private TextInputLayout _text_input_layout_option;

        /// <summary>
        /// Builds the whole screen from the singleton model in a fixed order: static texts, the
        /// date list, the error wrapper, the location list, and finally the already-submitted card,
        /// which needs title to be found first.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The toolbar and title text depend on isFromBookARedelivery: one string when booking
            // a redelivery, another when changing an existing option.
            CustomToolbar customToolbar = new CustomToolbar(this, isFromBookARedelivery ? StringResource.book_a_redelivery : StringResource.change_delivery_option);
            FindViewById<LinearLayout>(Resource.Id.linearlayout_wrapper).SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);
            title = FindViewById<TextviewPrimary>(Resource.Id.tv_title);
            if (!isFromBookARedelivery)
            {
                FontHelper.SetStyle(this, title, StringResource.not_going_to_be_in_, FontSizeType.Title, FontFaceType.Bold, ColorHelper.BlackHex000000);
            }
            else
            {
                FontHelper.SetStyle(this, title, StringResource.book_a_redelivery, FontSizeType.Title, FontFaceType.Bold, ColorHelper.BlackHex000000);
            }

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_asterisks_1), StringResource.asterisks_, FontSizeType.minMinus2, color: ColorHelper.RedHexD40918);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_asterisks_2), StringResource.asterisks_, FontSizeType.minMinus2, color: ColorHelper.RedHexD40918);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_required), StringResource.required_fields, FontSizeType.minMinus2, color: ColorHelper.RMGreyHex404044);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_available_option), StringResource.choose_an_available_date_and_location, FontSizeType.minMinus2, color: ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_available_date_label), StringResource.available_date, FontSizeType.minMinus2, color: ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_location_label), StringResource.location, FontSizeType.minMinus2, color: ColorHelper.BlackHex2A2A2D);

            ButtonPrimary buttonPrimary = FindViewById<ButtonPrimary>(Resource.Id.btn_continue);
            buttonPrimary.Text = StringResource.continue_;
            buttonPrimary.Click += Continue;

            tv_error = FindViewById<TextviewPrimary>(Resource.Id.tv_error);
            FontHelper.SetStyle(this, tv_error, string.Empty, FontSizeType.minMinus2, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);

            locationOptionsWrappper = FindViewById<LinearLayout>(Resource.Id.choose_option_option_wrapper);
            // This chain only reports the first missing level of the model to Sentry; execution
            // continues either way, and the null-conditional call below then passes null to the
            // helper.
            if (RedeliveryInflightProgressModel.Instance.OptionsModel == null)
            {
                SentryAnalyticsHelper.TrackEvent(GetType(), "RedeliveryInflightChooseOption", null, true, true, null, "OptionsModel is null");
            }
            else if (RedeliveryInflightProgressModel.Instance.OptionsModel.MailPieces == null)
            {
                SentryAnalyticsHelper.TrackEvent(GetType(), "RedeliveryInflightChooseOption", null, true, true, null, "MailPieces is null");
            }
            else if (RedeliveryInflightProgressModel.Instance.OptionsModel.MailPieces.DatewiseOptions == null)
            {
                SentryAnalyticsHelper.TrackEvent(GetType(), "RedeliveryInflightChooseOption", null, true, true, null, "DatewiseOptions is null");
            }
            else if (RedeliveryInflightProgressModel.Instance.OptionsModel.MailPieces.DatewiseOptions.Count == 0)
            {
                SentryAnalyticsHelper.TrackEvent(GetType(), "RedeliveryInflightChooseOption", null, true, true, null, "DatewiseOptions is empty");
            }

            // Dates and Keys are checked separately so the report shows whether the helper
            // returned nothing or an empty dictionary.
            dates = RedeliveryHelper.GetInflightOptionsDateDictionary(RedeliveryInflightProgressModel.Instance.OptionsModel?.MailPieces?.DatewiseOptions);
            if (dates == null)
            {
                SentryAnalyticsHelper.TrackEvent(GetType(), "RedeliveryInflightChooseOption", null, true, true, null, "Dates is null");
            }
            else if (dates.Keys.Count == 0)
            {
                SentryAnalyticsHelper.TrackEvent(GetType(), "RedeliveryInflightChooseOption", null, true, true, null, "Dates keys is empty");
            }

            dateDropdown = FindViewById<MaterialAutoCompleteTextView>(Resource.Id.redelivery_inflight_dates_dropdown);
            // A null input type plus no key listener makes the field pick-only: it opens its list
            // but accepts no typing.
            dateDropdown.InputType = InputTypes.Null;
            dateDropdown.KeyListener = null;
            dateDropdown.Adapter = new DropDownListAdapter(this, Resource.Layout.dropdown_list_option, dates?.Keys?.ToList()?.ToArray());

            // The first key becomes the default date. Passing false to SetText skips filtering, so
            // the dropdown list is not narrowed down to entries matching this text.
            string text = dates?.Keys?.ToList()?.FirstOrDefault();
            if (!string.IsNullOrWhiteSpace(text))
            {
                dateDropdown.SetText(text, false);
            }
            else
            {
                SentryAnalyticsHelper.TrackEvent(GetType(), "RedeliveryInflightChooseOption", null, true, true, null, "FirstAvailableDate is null");
            }

            var dropdownListener1 = new DropDownClickListener();
            dropdownListener1.OnItemSelected += OnDatesDropDownClick;
            dateDropdown.OnItemClickListener = dropdownListener1;

            // Warning icon
            _text_input_layout_option = FindViewById<TextInputLayout>(Resource.Id.locationOnputWrapperError);

            // ErrorEnabled is switched on up front so the inner error TextView exists to be found.
            // After that, the error is shown or hidden by changing its text and size, not by
            // toggling ErrorEnabled.
            if (_text_input_layout_option != null)
            {
                _text_input_layout_option.ErrorEnabled = true;
                _text_input_layout_option_error = _text_input_layout_option.FindViewById<TextView>(Resource.Id.textinput_error);
            }
            // The error starts hidden until Continue finds no location chosen.
            SetVisibilityOfOptionTypeError(false);

            locationsDropdown = FindViewById<MaterialAutoCompleteTextView>(Resource.Id.locations_dropdown);
            locationsDropdown.Hint = StringResource.please_select;
            locationsDropdown.InputType = InputTypes.Null;
            locationsDropdown.KeyListener = null;
            // Sets locationDeliveryOptions for the default date as a side effect. With no default
            // date it returns an empty list and leaves locationDeliveryOptions null, which
            // Continue treats as nothing chosen.
            List<string> options = GetLocationOptions(text);

            var dropdownListener2 = new DropDownClickListener();
            dropdownListener2.OnItemSelected += OnLocationsDropDownClick;
            locationsDropdown.OnItemClickListener = dropdownListener2;
            // The listener is attached before the adapter is filled, so the first list shown
            // already responds to clicks.
            UpdateLocationsDropDown(options);

            // Runs last because it hides or shows title, which was found earlier in this method.
            CheckAlreadySubmitted();
        }

        /// <summary>
        /// Shows or hides the required-field error on the location input. Showing sets the message
        /// at the Normal font size; hiding clears the message and sets the label size to 0 px, so
        /// it takes no visible space. Does nothing if either view was not found in OnCreate.
        /// </summary>
        private void SetVisibilityOfOptionTypeError(bool setVisible)
        {
            if (_text_input_layout_option != null && _text_input_layout_option_error != null)
            {
                if (setVisible)
                {
                    _text_input_layout_option.Error = StringResource.please_select_the_required_information;
                    _text_input_layout_option_error.SetTextSize(Android.Util.ComplexUnitType.Px, FontHelper.GetFontSize(this, FontSizeType.Normal));
                }
                else
                {
                    _text_input_layout_option.Error = null;
                    _text_input_layout_option_error.SetTextSize(Android.Util.ComplexUnitType.Px, 0);
                }
            }
        }

        /// <summary>
        /// The booking flow gets the footer variant that also offers updating delivery options;
        /// every other path gets the plain not-you footer.
        /// </summary>
        protected override void SetGuestFooter()
        {
            if (isFromBookARedelivery)
            {
                guestFooter = new GuestFooter(this, FooterViewType.footerViewTypeGuestNotYouUpdateDeliveryOptions);
                return;
            }

            guestFooter = new GuestFooter(this, FooterViewType.footerViewTypeGuestNotYou);
        }

        /// <summary>
        /// Decides between the already-submitted summary card and the normal title, and tracks the
        /// matching analytics view. A non-null LastOptionRequest on the model selects the card.
        /// </summary>
        private void CheckAlreadySubmitted()
        {
            CardView card = FindViewById<CardView>(Resource.Id.card_already_submitted);
            InflightLastOptionRequest lastOption = RedeliveryInflightProgressModel.Instance.OptionsModel?.MailPieces?.LastOptionRequest;
            // If last option is not null, show the feedback view
            if (lastOption != null)
            {
                // Stores the earlier request's details in the singleton so that later screens can
                // read them.
                RedeliveryInflightProgressModel.Instance.SetLastOption(lastOption?.OptionDetails);
                if (Application != null)
                {
                    // Signed-in users get the already-submitted view type; any other value of
                    // IsAnonymousUser gets the anonymous one.
                    TealiumHelper.TrackView(Application, LoginTokenHelper.IsAnonymousUser == false ? TealiumViewType.RedeliveryInflight_DisplayOptions_AlreadySubmitted : TealiumViewType.AnonRedeliveryInflight_DisplayOptions_AlreadySubmitted);
                }
                else
                {
                    SentryAnalyticsHelper.TrackEvent(GetType(), "RedeliveryInflightChooseOption", null, true, true, null, "Application is null");
                }

                title.Visibility = ViewStates.Gone;
                card.Visibility = ViewStates.Visible;

                FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_already_submitted_message_1),
                    StringResource.we_ve_already_got_a_request_, FontSizeType.minMinus2, FontFaceType.Bold, ColorHelper.WhiteHexFFFFFF);
                FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_already_submitted_message_2),
                    StringResource.requested_day, FontSizeType.minMinus2, FontFaceType.Bold, ColorHelper.WhiteHexFFFFFF);

                // GetValueOrDefault gives DateTime's default when the earlier request has no date,
                // so the helper always receives a value.
                string requestedDate = RedeliveryHelper.GetDayOfTheWeekDateInflightRedelivery((lastOption?.OptionDetails?.RequestedActionDateTime).GetValueOrDefault());
                FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_already_submitted_message_2_date),
                    requestedDate, FontSizeType.minMinus2, color: ColorHelper.WhiteHexFFFFFF);

                FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_already_submitted_message_3),
                    StringResource.requested_option, FontSizeType.minMinus2, FontFaceType.Bold, ColorHelper.WhiteHexFFFFFF);

                // The option name plus a second line with its safe-place text or address, built by
                // GetLastRequestedOptionValue.
                string lastRequestedOption = GetLastRequestedOptionValue(lastOption, RedeliveryInflightProgressModel.Instance.OptionsModel?.MailPieces?.OptionTypes);
                FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_already_submitted_message_3_value),
                    lastRequestedOption, FontSizeType.minMinus2, color: ColorHelper.WhiteHexFFFFFF);

                FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_already_submitted_message_4),
                    StringResource.to_change_it_choose_another_, FontSizeType.minMinus2, FontFaceType.Bold, ColorHelper.WhiteHexFFFFFF);
                // Returning here skips the normal-title branch and its view tracking below.
                return;
            }

            // No earlier request: show the plain title, hide the card, and track the normal
            // display-options view.
            title.Visibility = ViewStates.Visible;
            card.Visibility = ViewStates.Gone;
            if (Application != null)
            {
                TealiumHelper.TrackView(Application, LoginTokenHelper.IsAnonymousUser == false ? TealiumViewType.RedeliveryInflight_AnotherAddressDetails : TealiumViewType.AnonRedeliveryInflight_DisplayOptions);
            }
            else
            {
                SentryAnalyticsHelper.TrackEvent(GetType(), "RedeliveryInflightChooseOption", null, true, true, null, "Application is null");
            }
        }

        /// <summary>
        /// Adjusts a date's option list for display. For the doorstep group, duplicate
        /// collect-your-parcel entries are removed through RedeliveryHelper; for any other group, a
        /// delivery office entry is appended. It works on the CloneList result rather than on
        /// oldList itself.
        /// </summary>
        private List<InflightOption> RefreshOptionList(List<InflightOption> oldList)
        {
            List<InflightOption> options = oldList.CloneList();
            if (RedeliveryHelper.GetInflightOptionType(oldList) == RedeliveryOptionGroupType.doorstep)
            {
                options = RedeliveryHelper.RemoveDuplicateCollectYourParcelOption(options);
            }
            else
            {
                // This entry carries only an OptionType. If OptionTypes has no matching entry,
                // GetInflightOptionTypeName falls back to the delivery office string for it.
                options.Add(new InflightOption
                {
                    OptionType = RedeliveryOptionSuffixType.deliveryOfficeInflight.ToString()
                }
                );
            }

            return options;
        }

        /// <summary>
        /// Validates the selection, stores it in the singleton and navigates according to the
        /// option type suffix. The suffix checks run in order and the first match wins. If no
        /// branch matches, the method returns without navigating.
        /// </summary>
        private void Continue(object sender, EventArgs e)
        {
            if (LoginTokenHelper.IsAnonymousUser == true)
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.AnonRedeliveryInflight_DisplayOptions.ContinueEvent);
            }
            else
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.RedeliveryInflight_AnotherAddressDetails.ContinueEvent);
            }

            // This stays null when no default date existed, so nothing can be indexed; the
            // required-field error is shown instead.
            if (locationDeliveryOptions == null)
            {
                SetVisibilityOfOptionTypeError(true);
                return;
            }

            // Both indices come from the dropdown click handlers or from UpdateLocationsDropDown,
            // which keeps them in step with the lists they index.
            InflightOption selectedOption = locationDeliveryOptions[locationSelectedPostion];
            string optionType = locationDeliveryOptions[locationSelectedPostion].OptionType;
            // The date key is recovered by position. For example, a dateSelectedPostion of 1 picks
            // the second key, and its OptDt becomes the delivery date.
            string selectedDate = dates.Keys.ToList()[dateSelectedPostion];
            DateTime deliveryDate = dates[selectedDate].OptDt;

            if (string.IsNullOrEmpty(optionType))
            {
                SentryAnalyticsHelper.TrackEvent(GetType(), "RedeliveryInflightChooseOption", null, true, true, null, "OptionType is null");
            }

            // The option type and date are written before the empty-text check below, so the
            // singleton holds them even when the method returns with the error shown.
            RedeliveryInflightProgressModel.Instance.SetOptionType(optionType);
            RedeliveryInflightProgressModel.Instance.SetDeliveryDate(deliveryDate);

            // Empty text means no location is selected: UpdateLocationsDropDown clears the text
            // whenever the earlier pick is missing from the new list.
            if (string.IsNullOrWhiteSpace(locationsDropdown?.Text))
            {
                SetVisibilityOfOptionTypeError(true);
                return;
            }

            // Matching is by case-insensitive suffix. For example, a type ending in
            // neighbourInflight opens the neighbour screen. Each branch passes on the booking flag
            // so the next screen keeps the same titles and footer.
            if (optionType.EndsWith(RedeliveryOptionSuffixType.neighbourInflight.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                var intent = new Intent(this, typeof(RedeliveryInflightNeighbourActivity));
                intent.PutExtra(KeyFromBookARedelivery, isFromBookARedelivery);
                TransitionHelper.StartActivity(this, intent, thisViewType, TransitionAnimationType.None);
                return;
            }
            else if (optionType.EndsWith(RedeliveryOptionSuffixType.safePlaceInflight.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                var intent = new Intent(this, typeof(RedeliveryInflightSafePlaceActivity));
                intent.PutExtra(KeyFromBookARedelivery, isFromBookARedelivery);
                TransitionHelper.StartActivity(this, intent, thisViewType, TransitionAnimationType.None);
                return;
            }
            else if (optionType.EndsWith(RedeliveryOptionSuffixType.deliveryToMyAddressInflight.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                var intent = new Intent(this, typeof(RedeliveryInflightDeliverToMyAddressActivity));
                intent.PutExtra(KeyFromBookARedelivery, isFromBookARedelivery);
                TransitionHelper.StartActivity(this, intent, thisViewType, TransitionAnimationType.None);
                return;
            }
            else if (optionType.EndsWith(RedeliveryOptionSuffixType.renotifyInflight.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                // The renotify option opens the same deliver-to-my-address screen as the branch
                // above.
                var intent = new Intent(this, typeof(RedeliveryInflightDeliverToMyAddressActivity));
                intent.PutExtra(KeyFromBookARedelivery, isFromBookARedelivery);
                TransitionHelper.StartActivity(this, intent, thisViewType, TransitionAnimationType.None);
                return;
            }
            else if (optionType.EndsWith(RedeliveryOptionSuffixType.anotherAddressInflight.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                var intent = new Intent(this, typeof(RedeliveryInflightAnotherAddressActivity));
                intent.PutExtra(KeyFromBookARedelivery, isFromBookARedelivery);
                TransitionHelper.StartActivity(this, intent, thisViewType, TransitionAnimationType.None);
                return;
            }
            else if (RedeliveryHelper.GetInflightOptionType(selectedOption) != RedeliveryOptionGroupType.doorstep)
            {
                if (optionType.EndsWith(RedeliveryOptionSuffixType.deliveryOfficeInflight.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    var intent = new Intent(this, typeof(RedeliveryInflightDeliveryOfficeActivity));
                    intent.PutExtra(KeyFromBookARedelivery, isFromBookARedelivery);
                    TransitionHelper.StartActivity(this, intent, thisViewType, TransitionAnimationType.None);
                    return;
                }
            }

            // The combined office screen needs two flags saying which office kinds to offer; both
            // are stored in the singleton before it starts.
            if (optionType.EndsWith(RedeliveryOptionSuffixType.deliveryOfficeInflight.ToString(), StringComparison.OrdinalIgnoreCase)
                || optionType.EndsWith(RedeliveryOptionSuffixType.postOfficeInflight.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                bool hasPostOffice;
                bool hasDeliveryOffice;
                if (RedeliveryHelper.GetInflightOptionType(selectedOption) == RedeliveryOptionGroupType.doorstep)
                {
                    // Doorstep group: the flags come from scanning all of that day's options,
                    // looked up by the dropdown's text, which was set from the same keys as dates.
                    List<InflightOption> availableOptions = dates[dateDropdown.Text].Option;
                    hasDeliveryOffice = RedeliveryHelper.HasOfficeGroupForChosenDate(true, availableOptions);
                    hasPostOffice = RedeliveryHelper.HasOfficeGroupForChosenDate(false, availableOptions);
                }
                else
                {
                    // Otherwise each flag comes from the chosen type's own suffix, using an
                    // ordinal, case-sensitive comparison here.
                    hasDeliveryOffice = optionType.EndsWith(RedeliveryOptionSuffixType.deliveryOfficeInflight.ToString(), StringComparison.Ordinal);
                    hasPostOffice = optionType.EndsWith(RedeliveryOptionSuffixType.postOfficeInflight.ToString(), StringComparison.Ordinal);
                }
                RedeliveryInflightProgressModel.Instance.SetHasDeliveryOffice(hasDeliveryOffice);
                RedeliveryInflightProgressModel.Instance.SetHasPostOffice(hasPostOffice);
                var intent = new Intent(this, typeof(RedeliveryInflightOfficeActivity));
                intent.PutExtra(KeyFromBookARedelivery, isFromBookARedelivery);
                TransitionHelper.StartActivity(this, intent, thisViewType, TransitionAnimationType.None);
                return;
            }
        }

        /// <summary>
        /// Tracks the event, records the new date, rebuilds locationDeliveryOptions for it, and
        /// either shows the location list or replaces it with the no-options message.
        /// </summary>
        private void OnDatesDropDownClick(object sender, int position)
        {
            if (LoginTokenHelper.IsAnonymousUser == true)
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.AnonRedeliveryInflight_DisplayOptions.AvailableDateEvent);
            }
            else
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.RedeliveryInflight_AnotherAddressDetails.AvailableDateEvent);
            }

            dateSelectedPostion = position;
            // A new date means a new option list, so the old location index no longer applies.
            locationSelectedPostion = 0;

            List<string> options = null;
            // Guards against a position beyond the keys; in that case options stays null and the
            // no-options message is shown.
            if (dates?.Keys != null && position < dates.Keys.Count)
            {
                options = GetLocationOptions(dates.Keys.ToList()[position]);
            }

            // Null and empty lists both take this branch, hiding the location controls entirely.
            if (options?.Any() != true)
            {
                tv_error.Text = StringResource.no_options_are_currently_available_for_;
                locationOptionsWrappper.Visibility = ViewStates.Gone;
                tv_error.Visibility = ViewStates.Visible;
                return;
            }

            tv_error.Visibility = ViewStates.Gone;
            locationOptionsWrappper.Visibility = ViewStates.Visible;
            UpdateLocationsDropDown(options);
        }

        /// <summary>
        /// Only records which entry was picked and clears any error. Continue resolves the index
        /// against locationDeliveryOptions.
        /// </summary>
        private void OnLocationsDropDownClick(object sender, int position)
        {
            if (LoginTokenHelper.IsAnonymousUser == true)
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.AnonRedeliveryInflight_DisplayOptions.LocationEvent);
            }
            else
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.RedeliveryInflight_AnotherAddressDetails.LocationEvent);
            }

            SetVisibilityOfOptionTypeError(false);
            locationSelectedPostion = position;
        }

        /// <summary>
        /// Returns display names for a date's options and, as a side effect, refreshes
        /// locationDeliveryOptions. A blank date returns an empty list without touching the field;
        /// a key missing from dates leaves the field as it was and returns names for its previous
        /// contents.
        /// </summary>
        private List<String> GetLocationOptions(string selectedDate)
        {
            if (string.IsNullOrWhiteSpace(selectedDate))
            {
                return new List<string>();
            }

            if (dates.ContainsKey(selectedDate))
            {
                locationDeliveryOptions = RefreshOptionList(dates[selectedDate].Option);
            }

            return GetLocationOptionName(locationDeliveryOptions);
        }

        /// <summary>
        /// Replaces the location adapter and keeps the user's current pick if it still exists in
        /// the new list. A null list leaves the dropdown unchanged. Any failure is reported to
        /// Sentry rather than thrown.
        /// </summary>
        private void UpdateLocationsDropDown(List<string> options)
        {
            if (options != null)
            {
                var selectedText = locationsDropdown.Text;
                try
                {
                    // Drops any entry equal to the placeholder text, so the hint is never offered
                    // as a choice.
                    options = options?.Where(x => !string.Equals(x, StringResource.please_select, StringComparison.OrdinalIgnoreCase))?.ToList();
                    if (options == null)
                    {
                        SentryAnalyticsHelper.TrackEvent(GetType(), "Options is null", null, true, false, null, null, nameof(UpdateLocationsDropDown));
                    }
                    else
                    {
                        locationsDropdown.Adapter = new DropDownListAdapter(this, Resource.Layout.dropdown_list_option, options?.ToArray());
                        // The comparison ignores case. If the earlier pick is still present, its
                        // new index is kept; for example, a pick that moves from position 2 to
                        // position 1 sets locationSelectedPostion to 1. Otherwise the text is
                        // cleared so that Continue reports it as missing.
                        if (!options.Contains(selectedText, StringComparer.OrdinalIgnoreCase))
                        {
                            locationsDropdown.Text = string.Empty;
                        }
                        else
                        {
                            locationSelectedPostion = options.FindIndex(x => string.Equals(x, selectedText, StringComparison.OrdinalIgnoreCase));
                        }
                    }

                }
                catch (Exception ex)
                {
                    SentryAnalyticsHelper.TrackException(GetType(), ex, nameof(UpdateLocationsDropDown));
                }
            }
        }

        /// <summary>
        /// Maps each option to its display name and skips options with no name, so the result can
        /// be shorter than the input.
        /// </summary>
        private List<string> GetLocationOptionName(List<InflightOption> options)
        {
            var names = new List<string>();
            if (options != null)
            {
                foreach (InflightOption option in options)
                {
                    string optionName = GetInflightOptionTypeName(option.OptionType, RedeliveryInflightProgressModel.Instance.OptionsModel?.MailPieces?.OptionTypes);
                    if (!string.IsNullOrEmpty(optionName))
                    {
                        names.Add(optionName);
                    }
                }
            }

            return names;
        }

        /// <summary>
        /// Finds the display name for an option type in the model's OptionTypes list. It returns an
        /// empty string for a blank type or a null list. Two server names are replaced by local
        /// strings. When no entry matches, only the delivery office type gets a fallback name.
        /// </summary>
        private string GetInflightOptionTypeName(string optionType, List<InflightTypes> types)
        {
            string option = string.Empty;
            if (string.IsNullOrWhiteSpace(optionType) || types == null)
            {
                return option;
            }

            // Equals here is an exact, case-sensitive match, unlike the suffix checks in Continue.
            InflightTypes type = types.Where(x => x.OptionType.Equals(optionType)).FirstOrDefault();
            if (type != null)
            {
                option = type.OptionName;
                if (type.OptionName.Equals("Confirm change", StringComparison.OrdinalIgnoreCase))
                {
                    option = StringResource.deliver_to_my_address;
                }

                if (type.OptionName.Equals("Collect from Post Office", StringComparison.OrdinalIgnoreCase))
                {
                    option = StringResource.collect_from_post_office_r;
                }

                return option;
            }

           // Reached only when OptionTypes has no entry for this type, as for the entry appended
           // by RefreshOptionList.
           if (optionType == RedeliveryOptionSuffixType.deliveryOfficeInflight.ToString())
            {
                option = StringResource.collect_from_delivery_office;
            }

           return option;
        }

        /// <summary>
        /// Builds the summary text for the earlier request: the option name, then a second line
        /// after a newline carrying the safe-place text for safe place, or the formatted address
        /// for neighbour and office options. Other types, or a missing detail, yield the name
        /// alone.
        /// </summary>
        public string GetLastRequestedOptionValue(InflightLastOptionRequest lastOption, List<InflightTypes> types)
        {
            string optionType = lastOption?.OptionDetails?.OptionType;
            // With no option type, the name lookup returns an empty string, and the early return
            // below passes that on.
            string result = GetInflightOptionTypeName(optionType, types) ?? string.Empty;
            if (optionType == null)
            {
                return result;
            }

            if (optionType.EndsWith(RedeliveryOptionSuffixType.safePlaceInflight.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                string value = lastOption?.SafePlaceDetails?.LocationText;
                if (!string.IsNullOrEmpty(value))
                {
                    result += "\n" + value;
                }
            }
            else if (optionType.EndsWith(RedeliveryOptionSuffixType.neighbourInflight.ToString(), StringComparison.OrdinalIgnoreCase) ||
                optionType.EndsWith(RedeliveryOptionSuffixType.deliveryOfficeInflight.ToString(), StringComparison.OrdinalIgnoreCase) ||
                optionType.EndsWith(RedeliveryOptionSuffixType.postOfficeInflight.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                string value = lastOption?.Address?.GetAddressFormatted();
                if (!string.IsNullOrEmpty(value))
                {
                    result += "\n" + value;
                }
            }

            return result;
        }
    }
}
