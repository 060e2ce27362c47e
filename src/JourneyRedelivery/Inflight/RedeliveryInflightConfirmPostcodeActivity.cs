/*
 * Asks for the postcode that goes with a parcel reference number, cleans and checks it, then
 * requests redelivery options for that reference and postcode. The activity implements
 * INetworkAndHttpClient for both the options model and the tracking model, and their explicit
 * Success and FailedNetwork methods take the results. A successful options reply is stored in the
 * RedeliveryInflightProgressModel singleton before the choose-option screen opens. Some options
 * error codes start a second, tracking request instead. The errorCode field carries that code from
 * the options failure into the tracking callbacks, which then pick a rerouting dialog or a plain
 * error dialog.
 */
using Android.Views.InputMethods;
using Library.SelveTor.Shared.Tealium;

namespace SelveTor.Droid.JourneyRedelivery.Inflight
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;

    using Android.Content;
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using Google.Android.Material.TextField;

    using Library.SelveTor.Portable.Enums;
    using Library.SelveTor.Portable.Interfaces;
    using Library.SelveTor.Portable.Models;
    using Library.SelveTor.Portable.Models.RedeliveryInflight;
    using Library.SelveTor.Portable.Models.WebService;
    using Library.SelveTor.Portable.SharedResources;
    using Library.SelveTor.Portable.Utils;
    using Library.SelveTor.Shared.Encryption;
    using Library.SelveTor.Shared.Helper;

    using SelveTor.Droid.Base;
    using SelveTor.Droid.CustomWidgets;
    using SelveTor.Droid.Dialogs;
    using SelveTor.Droid.Enums;
    using SelveTor.Droid.General;
    using SelveTor.Droid.General.Validators;
    using SelveTor.Droid.HelperGeneral;
    using SelveTor.Droid.HelperUI;
    using SelveTor.Droid.JourneyTrackAnItem;
    using SelveTor.Droid.JourneyAnonymous;

    using Library.SelveTor.Portable.Tealium;

    /// <summary>
    /// Redelivery inflight confirm postcode activity.
    /// </summary>
    [Android.App.Activity(WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden)]
    public class RedeliveryInflightConfirmPostcodeActivity : RedeliveryInflightBaseActivity
        , INetworkAndHttpClient<RedeliveryInflightOptionsModel>
        , INetworkAndHttpClient<TrackingEventsApiModel>
    {
        #region FIELDS

        /// <summary>
        /// The reference number.
        /// </summary>
        private string ReferenceNumber = string.Empty;

		/// <summary>
		/// The error code.
		/// </summary>
		private string errorCode;

		/// <summary>
		/// The ll root.
		/// </summary>
		private LinearLayout ll_root;

		/// <summary>
		/// The scrollview.
		/// </summary>
        private ScrollviewPrimary scrollview;

        /// <summary>
        /// The button enter.
        /// </summary>
        private ButtonSingleClick button_enter;

        /// <summary>
        /// The post code validator.
        /// </summary>
        private InputValidator PostCodeValidator;

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Android creates activities through this parameterless constructor, so all setup happens
        /// in OnCreate rather than here.
        /// </summary>
        public RedeliveryInflightConfirmPostcodeActivity() { }

        #endregion

        #region PUBLIC PROPERTIES

        /// <summary>
        /// Gets the post code.
        /// </summary>
        /// <value>The post code.</value>
        public MaterialTextInput PostCode { get; private set; }

        /// <summary>
        /// Gets the view to track on render.
        /// </summary>
        /// <value>The view to track on render.</value>
        public override TealiumViewType ViewToTrackOnRender => LoginTokenHelper.IsAnonymousUser ? TealiumViewType.AnonRedeliveryInflight_PostcodeCheck : TealiumViewType.RedeliveryInflight_PostcodeCheck;

        /// <summary>
        /// Returned to the base activity as this page's identifier. It is the book-a-redelivery
        /// value whether or not isFromBookARedelivery is set.
        /// </summary>
        protected override InformationMessagePageIds PageId => InformationMessagePageIds.BookARedelivery;

        #endregion

        #region KEYS

        /// <summary>
        /// Key reference number.
        /// </summary>
        public static string KeyReferenceNumber = "key_reference_number";

        #endregion

        #region OVERRIDE METHODS

		/// <summary>
		/// Gets the content view identifier.
		/// </summary>
        protected override int ContentViewId => Resource.Layout.activity_redelivery_inflight_confirm_postcode;

        /// <summary>
        /// Raises the create event.
        /// </summary>
        /// <param name="savedInstanceState">Saved instance state.</param>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Runs before the FindViewById lookups below, which read views from the layout named
            // by ContentViewId.
            base.OnCreate(savedInstanceState);

            // The reference number is removed from the intent once read, so a later re-creation
            // that reuses this intent takes it from the saved instance state instead.
            if (IntentHelper.ContainsKey(Intent, KeyReferenceNumber))
            {
                ReferenceNumber = Intent.GetStringExtra(KeyReferenceNumber);
                IntentHelper.ClearKey(Intent, KeyReferenceNumber);
            }
            else if (savedInstanceState != null)
            {
                // The null-coalescing keeps ReferenceNumber non-null when the saved bundle lacks
                // the key. If neither the intent nor saved state has it, the initial empty string
                // stays and is later sent as the reference.
                ReferenceNumber = savedInstanceState.GetString(KeyReferenceNumber) ?? string.Empty;
            }

            //// Toolbar
            var toolbarTitle = isFromBookARedelivery ? StringResource.book_a_redelivery : StringResource.change_delivery_option;
            // Built only for its effect on the screen; the instance is not kept.
            new CustomToolbar(this, toolbarTitle, null, null);

			//// ScrollView
            scrollview = FindViewById<ScrollviewPrimary>(Resource.Id.scrollview);
            scrollview.SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);
            // Any touch on the scroll view dismisses the keyboard and clears focus from the input,
            // through ClearFocus.
            scrollview.Touch += LinearRoot_Touch;

			ll_root = FindViewById<LinearLayout>(Resource.Id.ll_root);
            ll_root.SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);

            // The heading text and size depend on the entry path: change-delivery-option uses the
            // not-going-to-be-in text with ExtraHeading1, and book-a-redelivery uses its own title
            // with ExtraHeading1_5.
            if (!isFromBookARedelivery)
            {
                FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.textview_not_going_to_be_in), StringResource.not_going_to_be_in_, FontSizeType.MooliExtraHeading1, FontFaceType.RegularBold, ColorHelper.BlackHex000000);
            }
            else
            {
                FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.textview_not_going_to_be_in), StringResource.book_a_redelivery, FontSizeType.MooliExtraHeading1_5, FontFaceType.RegularBold, ColorHelper.BlackHex000000);
            }
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.textview_subtitle), StringResource.please_enter_your_postcode_to_see_available_, FontSizeType.MooliMedium, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.textview_red_star1), StringResource.asterisks_, FontSizeType.MooliMedium, FontFaceType.Regular, ColorHelper.RedHexD40918);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.textview_required_fields), StringResource.required_fields, FontSizeType.MooliMedium, FontFaceType.Regular, ColorHelper.RMGreyHex404044);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.textview_red_star2), StringResource.asterisks_, FontSizeType.MooliMedium, FontFaceType.Regular, ColorHelper.RedHexD40918);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.textview_postcode), StringResource.postcode, FontSizeType.MooliMedium, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

            // Tapping the tooltip icon first records an analytics event (anonymous and signed-in
            // users get different view types), then shows the postcode help dialog.
            ImageviewHelper.SetImageResource(FindViewById<ImageView>(Resource.Id.iv_tooltip), Resource.Drawable.svg_navigation_alert_pattern, ColorHelper.DarkGreyHex6C6C6C, () =>
            {
                
                if (LoginTokenHelper.IsAnonymousUser)
                {
                    TealiumHelper.TrackEvent(Application, TealiumViewType.AnonRedeliveryInflight_PostcodeCheck.PostcodeTooltipEvent);
                }
                else
                {
                    TealiumHelper.TrackEvent(Application, TealiumViewType.RedeliveryInflight_PostcodeCheck.PostcodeTooltipEvent);
                }

                TooltipDialog.Show(this, null, StringResource.please_enter_your_postcode_if_you_);
            });

            PostCode = new MaterialTextInput(FindViewById<TextInputLayout>(Resource.Id.edittext_container_postcode), FindViewById<TextInputEditText>(Resource.Id.edittext_postcode));
            PostCodeValidator = new InputValidator();
            // Two rules: the value must not be empty, and it must be at most 128 characters.
            // ButtonEnterClick runs these only after the postcode-format check has failed.
            PostCodeValidator.AddInput(PostCode, new List<Validator<string>> { new StringNotEmptyValidator(StringResource.please_enter_the_required_information), new StringMaxLenghtValidator(128, "Name on card is too long (max 128 characters)"), });

            PostCode.Input.Hint = StringResource.eg_eh1_1aa;
            PostCode.Input.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationEmailAddress;
            PostCode.Input.ImeOptions = ImeAction.Go;

            // Applies the helper's capital-letter setting to the postcode input.
            FontHelper.SetEditTextCapitalLetter(PostCode.Input);
            PostCode.Input.EditorAction += EditorAction;
            // Re-styles the field as valid or in error whenever one of its properties changes; see
            // EditFieldPropertyChanged.
            PostCode.PropertyChanged += EditFieldPropertyChanged;
            PostCode.Input.FocusChange += FocusChange;

            PostCode.Input.RequestFocus();
            // Focus is requested at once, but the soft keyboard is asked for 500 ms later. The
            // null-conditional access means nothing happens if the input service or the field is
            // missing by then.
            DelayHelper.Delay(500, () =>
            {
                var imm = Application.Context?.GetSystemService(Context.InputMethodService) as InputMethodManager;
                imm?.ShowSoftInput(PostCode?.Input, 0);
            });

			button_enter = FindViewById<ButtonSingleClick>(Resource.Id.button_continue);
            button_enter.Text = StringResource.continue_;
            // The Go action on the keyboard reaches the same handler through EditorAction.
            button_enter.Click += ButtonEnterClick;
        }

        /// <summary>
        /// Records the postcode-search event each time the field gains focus, not when it loses it.
        /// If focus is cleared and the field is tapped again, the event fires again.
        /// </summary>
        private void FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (e.HasFocus)
            {
                if (LoginTokenHelper.IsAnonymousUser)
                {
                    TealiumHelper.TrackEvent(Application, TealiumViewType.AnonRedeliveryInflight_PostcodeCheck.PostcodeSearchEvent);
                }
                else
                {
                    TealiumHelper.TrackEvent(Application, TealiumViewType.RedeliveryInflight_PostcodeCheck.PostcodeSearchEvent);
                }
            }
        }

        /// <summary>
        /// Keeps the reference number for a re-creation of this activity.
        /// </summary>
        /// <param name="outState">Out state.</param>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Pairs with the saved-state branch in OnCreate, so the reference survives even though
            // it was removed from the intent.
            outState.PutString(KeyReferenceNumber, ReferenceNumber);
        }

        /// <summary>
        /// Starts the redelivery options get.
        /// </summary>
        /// <returns>The redelivery options get.</returns>
        private Task StartRedeliveryOptionsGet()
        {
            // Sends the current field value, which ButtonEnterClick has already normalised. The
            // reply arrives through the RedeliveryInflightOptionsModel callbacks.
            return ConnectionManager.StartOptionsGetRequestAsync(ReferenceNumber, PostCode.Value);
        }

        /// <summary>
        /// Starts the tracking events.
        /// </summary>
        /// <returns>The tracking events.</returns>
        private Task StartTrackingEvents()
        {
            // Needs only the reference number. It is started from the options failure callback,
            // and its reply arrives through the TrackingEventsApiModel callbacks.
            return ConnectionManager.StartTrackingRequestAsync(ReferenceNumber);
        }

        /// <summary>
		/// Sets the footer.
		/// </summary>
        protected override void SetGuestFooter()
        {
            // The guest footer type follows the same entry-path split as the heading.
            if (!isFromBookARedelivery)
                guestFooter = new GuestFooter(this, FooterViewType.GuestRedeliveryInflight_PostcodeCheck);
            else
                guestFooter = new GuestFooter(this, FooterViewType.Redelivery_GuestPostcodeCheck);
        }

		#pragma warning disable CS1591

		/// <summary>
		/// Edits the field property changed.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
        private void EditFieldPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Acts only when the sender is an OutlineEditField; other senders are ignored. It
            // switches between error and default styling on IsValid.
            if (sender is OutlineEditField field)
            {
                if (!field.IsValid)
                    field.Input.SetErrorMode();
                else
                    field.Input.SetDefaultMode();
            }
        }

        /// <summary>
        /// Raises the linear root touch event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void LinearRoot_Touch(object sender, View.TouchEventArgs e)
        {
            // Any touch on the scroll view, including the start of a scroll, dismisses the
            // keyboard.
            ClearFocus();
        }

        /// <summary>
        /// Clears the focus.
        /// </summary>
        private void ClearFocus()
        {
            KeyboardHelper.DismissKeyboard(this);
            // Clearing focus from the root layout takes it away from the postcode input.
            ll_root.ClearFocus();
        }

        /// <summary>
        /// Raises the editor action event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // Any editor action from a TextInputEditText, not only Go, submits the form. Null
            // sender and args are passed, and ButtonEnterClick does not read them.
            if (sender is TextInputEditText)
            {
                ButtonEnterClick(null, null);
                // ButtonEnterClick is async void, so this runs as soon as that method reaches its
                // first unfinished await or returns. It does not wait for the network request to
                // finish.
                ClearFocus();
            }
        }

        /// <summary>
        /// Raises the button enter click event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private async void ButtonEnterClick(object sender, EventArgs e)
        {
            if (LoginTokenHelper.IsAnonymousUser)
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.AnonRedeliveryInflight_PostcodeCheck.ContinueEvent);
            }
            else
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.RedeliveryInflight_PostcodeCheck.ContinueEvent);
            }

            // The keyboard is dismissed before validation so that the scroll-to-field below is not
            // hidden behind it.
            KeyboardHelper.DismissKeyboard(this);

            // The cleaned value is written back to the field, so the text on screen, the text that
            // is checked and the text that is sent are the same.
            PostCode.Value = Utilities.FormatAndRemoveInvalidCharactersFromPostCode(PostCode.Value);

            // Three outcomes. A valid postcode starts the options request. An empty field fails
            // the not-empty rule, which shows its own message. A non-empty value of up to 128
            // characters passes both rules, so the postcode-specific error is set explicitly in
            // the else branch.
            if (Utilities.IsValidPostcode(PostCode.Value))
            {
                await StartRedeliveryOptionsGet();
            }
            else
            {
                PostCodeValidator.Validate();

                if (!PostCodeValidator.IsValid)
                {
                    ViewHelper.ScrollToView(scrollview, PostCode.Input);
                }
                else
                {
                    PostCode.SetInvalid(StringResource.please_provide_a_valid_postcode_);
                    ViewHelper.ScrollToView(scrollview, PostCode.Input);
                }
            }
        }

        void INetworkAndHttpClient<RedeliveryInflightOptionsModel>.Success(RedeliveryInflightOptionsModel model)
        {
            // Options and postcode are stored in the shared progress model before navigation, so
            // the next activity can read them from there. The entry-path flag is passed on as an
            // intent extra.
            RedeliveryInflightProgressModel.Instance.SetOptionsModel(model);
            RedeliveryInflightProgressModel.Instance.SetPostCode(PostCode.Value);

            var intent = new Intent(this, typeof(RedeliveryInflightChooseOptionActivity));
            intent.PutExtra(RedeliveryInflightBaseActivity.KeyFromBookARedelivery, isFromBookARedelivery);
            TransitionHelper.StartActivity(this, intent, thisViewType, TransitionAnimationType.None);
        }

        void INetworkAndHttpClient<TrackingEventsApiModel>.Success(TrackingEventsApiModel model)
        {
            // Clears any code left over from the options failure that started this tracking
            // request.
            errorCode = null;
            var dialog = new TooltipDialog(this, null, StringResource.you_are_being_rerouted_as_);
            dialog.AddPositiveButton(this, StringResource.ok, () =>
            {
                var intent = new Intent(this, typeof(TrackAnItemResultActivity));
                // The mail pieces travel as a JSON string, and the tracking result screen opens
                // with the clear-single-top transition.
                intent.PutExtra(TrackAnItemResultActivity.KeyMailPieces, JsonHelper.Serialize(model.MailPieces));
                TransitionHelper.StartActivityClearSingleTop(this, intent, FooterViewType.None);
            });
            dialog.Show();
        }

        void INetworkAndHttpClient<RedeliveryInflightOptionsModel>.FailedNetwork(NetworkError model)
        {
            TealiumHelper.TrackError(Application, model);

            // The error code sorts the failure into one of three branches. Redirect codes keep the
            // code in errorCode and start a tracking request without awaiting it. Tracking-page
            // codes offer a track-another-item button that opens the anonymous or signed-in
            // tracking screen. Any other code shows the server's title and message with an OK
            // button that does nothing.
            if (RedeliveryHelper.GetErrorsThatRedirectToTrackingResultPage().Any(x => x == model.ErrorCode))
            {
                errorCode = model.ErrorCode;
                StartTrackingEvents();
            }
            else if (RedeliveryHelper.GetErrorsThatRedirectToTrackingPageGetRequest().Any(x => x == model.ErrorCode))
            {
                var dialog = new TooltipDialog(this, model.Title, model.Message);
                dialog.AddPositiveButton(this, StringResource.track_another_item, () =>
                {
                    if (LoginTokenHelper.IsAnonymousUser)
                    {
                        TransitionHelper.StartActivity<AnonTrackAnItemActivity>(this, thisViewType, TransitionAnimationType.None);
                    }
                    else
                    {
                        TransitionHelper.StartActivity<TrackAnItemActivity>(this, thisViewType, TransitionAnimationType.None);
                    }
                });
                dialog.Show();
            }
            else
            {
                var dialog = new TooltipDialog(this, model.Title, model.Message);
                dialog.AddPositiveButton(this, StringResource.ok, () => { /*no-op*/ });
                dialog.Show();
            }
        }

        void INetworkAndHttpClient<TrackingEventsApiModel>.FailedNetwork(NetworkError model)
        {
            TealiumHelper.TrackError(Application, model);

            // This checks the stored errorCode, not the tracking error's own code. So if the
            // options failure chose a redirect, a failed tracking request still reroutes the user
            // to the track-an-item screen, with the reference number in the tracking_number extra.
            if (RedeliveryHelper.GetErrorsThatRedirectToTrackingResultPage().Any(x => x == errorCode))
            {
                errorCode = null;
                var dialog = new TooltipDialog(this, null, StringResource.you_are_being_rerouted_as_);
                dialog.AddPositiveButton(this, StringResource.ok, () =>
                {
                    Intent intent;
                    if (LoginTokenHelper.IsAnonymousUser)
                    {
                        intent = new Intent(this, typeof(AnonTrackAnItemActivity));
                    }
                    else
                    {
                        intent = new Intent(this, typeof(TrackAnItemActivity));
                    }
                    intent.PutExtra("tracking_number", ReferenceNumber);
                    TransitionHelper.StartActivity(this, intent, FooterViewType.None);
                });
                dialog.Show();
                // The return stops the generic error dialog below from also appearing.
                return;
            }

            // Reached when no redirect code is stored, so the tracking error is shown as returned,
            // with an OK button that does nothing.
            var dialog2 = new TooltipDialog(this, model.Title, model.Message);
            dialog2.AddPositiveButton(this, StringResource.ok, () => { /*no-op*/ });
            dialog2.Show();
        }

        #pragma warning restore CS1591

        #endregion
    }
}
