/*
 * Runs the first step of booking a redelivery: a yes/no question about having more than one item,
 * then a yes/no question about having a tracking number, and each answer reveals a different panel
 * in the same layout. The card panel collects the name and date on the card, stores them with the
 * reference number in the shared RedeliveryModel singleton, and moves on to the address step. The
 * tracking panel validates a tracking number and asks the ConnectionManager for options
 * availability. Success and FailedNetwork then either open postcode confirmation or fall back to
 * the card panel. The showPreviousQuestions flag records that fallback so a back press restores
 * the questions, and the static ClearPageData flag lets OnResume wipe the page.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using Google.Android.Material.TextField;
using Library.SelveTor.Portable;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.RedeliveryInflight;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Portable.Utils.Barcode;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.General.Validators;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyAnonymous;
using SelveTor.Droid.JourneyRedelivery.Redelivery;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelveTor.Droid.JourneyRedelivery.Inflight
{

    /// <summary>
    /// Portrait only; AdjustPan with StateHidden keeps the keyboard closed on entry and pans the
    /// layout rather than resizing it when the keyboard opens. The activity implements
    /// INetworkAndHttpClient for the options availability model, and its Success and FailedNetwork
    /// members below react to the availability result.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden)]
    public class RedeliveryQuestion1Activity : RedeliveryInflightBaseActivity, INetworkAndHttpClient<RedeliveryInflightOptionsAvailabilityModel>
    {
        /// <summary>
        /// Intent extra key. If present, its value is read once in OnCreate and later saved as the
        /// item number when the card panel is submitted.
        /// </summary>
        public static string KeyReferenceNumber = "key_reference_number";

        /// <summary>
        /// Stays empty unless the starting intent carried KeyReferenceNumber; the first Continue
        /// button copies it into RedeliveryModel.Instance.ItemNumber.
        /// </summary>
        private string _referenceNumber = string.Empty;
        /// <summary>
        /// Entries shown in the date-on-card dropdown; OnDatesDropDownClick indexes into this array
        /// by the clicked position.
        /// </summary>
        private string[] dates;
        private Android.Widget.LinearLayout LinearLayoutManyItemsSelcted;
        private Android.Widget.LinearLayout LinearLayoutTrackingNumberSelcted;
        private Android.Widget.LinearLayout LinearLayoutTrackingNumberYesSelcted;
        private Android.Widget.LinearLayout ll_redelivery_age_verification;
        private LinearLayoutRadioButton ll_rdo_btn_yes;
        private LinearLayoutRadioButton ll_rdo_btn_no;
        private LinearLayoutRadioButton ll_rdo_btn_tracking_no;
        private LinearLayoutRadioButton ll_rdo_btn_tracking_yes;
        private Android.Widget.LinearLayout ll_question_items;
        /// <summary>
        /// Answer to the more-than-one-item question; UpdateMoreItemsQuestion reads it to choose
        /// which panels to show.
        /// </summary>
        private bool isManyItemsYesSelected;
        /// <summary>
        /// Answer to the tracking-number question; UpdateTrackingNumberQuestion reads it.
        /// </summary>
        private bool isTrackingNumberYesSelected;
        private ImageviewPrimary image_redelivery_where_can_i_find_this;
        private TextviewPrimary text_redelivery_where_can_i_find_this;
        private TextviewPrimary text_redelivery_where_can_i_find_this_2;
        private ImageviewPrimary image_redelivery_age_verification;

        private ButtonPrimary button_continue;
        private ButtonPrimary button_continue_2;
        private MaterialAutoCompleteTextView RedeliveryDateOnCard;
        private TextView _text_input_layout_date_error;
        private TextInputLayout _text_input_layout_date;

        private InputValidator NameValidator;
        private InputValidator ReferenceIdValidator;

        public MaterialTextInput Name { get; private set; }
        public MaterialTextInput ReferenceId { get; private set; }
        /// <summary>
        /// Public and static, so it outlives this instance. When true, the next OnResume resets the
        /// questions and inputs and then sets it back to false.
        /// </summary>
        public static bool ClearPageData = false;
        private TextviewPrimary tv_title;

        /// <summary>
        /// Set to true whenever the tracking-number route falls back to the card panel. While it is
        /// true, OnBackClicked restores the questions through ShowPreviousQuestions instead of
        /// leaving the page.
        /// </summary>
        private bool showPreviousQuestions { get; set; } = false;

        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.Redelivery_MultiItemOption;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The toolbar's back action calls OnBackClicked, so it follows the branching described
            // there.
            var headerBar = new CustomToolbar(this, StringResource.book_a_redelivery, null, null, false, OnBackClicked);

            // The reference number is taken from the intent once, and the key is then cleared from
            // it.
            if (IntentHelper.ContainsKey(Intent, KeyReferenceNumber))
            {
                _referenceNumber = Intent.GetStringExtra(KeyReferenceNumber);
                IntentHelper.ClearKey(Intent, KeyReferenceNumber);
            }

            FindViewById<LinearLayout>(Resource.Id.nested_scroll_view).SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);
            ll_redelivery_age_verification = FindViewById<LinearLayout>(Resource.Id.ll_redelivery_age_verification);
            // The age-verification notice starts hidden. Only a Yes to the item question or a No
            // to the tracking question shows it.
            ll_redelivery_age_verification.Visibility = ViewStates.Gone;

            tv_title = FindViewById<TextviewPrimary>(Resource.Id.tv_title);
            FontHelper.SetStyle(this, tv_title, StringResource.do_you_have_more_than_, FontSizeType.Size6, FontFaceType.Regular, ColorHelper.DarkGreyHex6C6C6C);

            ll_question_items = FindViewById<LinearLayout>(Resource.Id.ll_question_items);
            ll_rdo_btn_yes = FindViewById<LinearLayoutRadioButton>(Resource.Id.ll_rdo_btn_yes);
            ll_rdo_btn_yes.InflateRadioButton(StringResource.yes);
            // Yes to more than one item goes straight to the card panel with the age notice, and
            // offers to resume an earlier booking if one is saved.
            ll_rdo_btn_yes.Click += (c, e) =>
            {
                isManyItemsYesSelected = true;
                ll_redelivery_age_verification.Visibility = ViewStates.Visible;
                this.UpdateMoreItemsQuestion();
                ShowContinuePreviousRedeliveryDialog();
            };

            ll_rdo_btn_no = FindViewById<LinearLayoutRadioButton>(Resource.Id.ll_rdo_btn_no);
            ll_rdo_btn_no.InflateRadioButton(StringResource.no);
            // No hides the card panel and asks the tracking-number question instead, with no
            // resume offer.
            ll_rdo_btn_no.Click += (c, e) =>
            {
                isManyItemsYesSelected = false;
                ll_redelivery_age_verification.Visibility = ViewStates.Gone;
                this.UpdateMoreItemsQuestion();
            };

            LinearLayoutTrackingNumberSelcted = FindViewById<LinearLayout>(Resource.Id.LinearLayoutTrackingNumberSelcted);
            LinearLayoutTrackingNumberSelcted.Visibility = ViewStates.Gone;

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.text_tracking_number_question), StringResource.do_you_have_a_tracking_number, FontSizeType.Size6, FontFaceType.Regular, ColorHelper.DarkGreyHex6C6C6C);
            ll_rdo_btn_tracking_yes = FindViewById<LinearLayoutRadioButton>(Resource.Id.ll_rdo_btn_tracking_yes);
            ll_rdo_btn_tracking_yes.InflateRadioButton(StringResource.yes);
            // Having a tracking number hides the age notice and shows the tracking input panel.
            ll_rdo_btn_tracking_yes.Click += (c, e) =>
            {
                isTrackingNumberYesSelected = true;
                ll_redelivery_age_verification.Visibility = ViewStates.Gone;
                this.UpdateTrackingNumberQuestion();
            };

            ll_rdo_btn_tracking_no = FindViewById<LinearLayoutRadioButton>(Resource.Id.ll_rdo_btn_tracking_no);
            ll_rdo_btn_tracking_no.InflateRadioButton(StringResource.no);
            // No tracking number leads to the same card panel and resume offer as a Yes to the
            // item question.
            ll_rdo_btn_tracking_no.Click += (c, e) =>
            {
                isTrackingNumberYesSelected = false;
                ll_redelivery_age_verification.Visibility = ViewStates.Visible;
                this.UpdateTrackingNumberQuestion();
                ShowContinuePreviousRedeliveryDialog();
            };

            LinearLayoutManyItemsSelcted = FindViewById<LinearLayout>(Resource.Id.LinearLayoutManyItemsSelcted);
            LinearLayoutManyItemsSelcted.Visibility = ViewStates.Gone;

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.text_redelivery_package_on_card), StringResource.enter_the_details_on_the_card, FontSizeType.Size6, FontFaceType.Medium, ColorHelper.RMGreyHex404044);

            image_redelivery_where_can_i_find_this = FindViewById<ImageviewPrimary>(Resource.Id.image_redelivery_where_can_i_find_this);
            ImageviewHelper.SetImageResource(image_redelivery_where_can_i_find_this, Resource.Drawable.Images_Icons_Cards_icon2x, null, null);

            text_redelivery_where_can_i_find_this = FindViewById<TextviewPrimary>(Resource.Id.text_redelivery_where_can_i_find_this);
            // Null-conditional call: if the link view is missing from the layout, no link is set
            // up.
            text_redelivery_where_can_i_find_this?.SetTextLink(StringResource.where_can_i_find_this, ColorHelper.RedHexD40918, ColorHelper.WarmRedHexB70D12, WhereCanIFindThisCard1, FontSizeType.Size6, true, true);

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.fields_redelivery_package_on_card), StringResource.if_your_parcel_requires_age_verification_, FontSizeType.Size5, FontFaceType.Regular, ColorHelper.BlackHex000000);

            image_redelivery_age_verification = FindViewById<ImageviewPrimary>(Resource.Id.image_redelivery_age_verification);
            ImageviewHelper.SetImageResource(image_redelivery_age_verification, Resource.Drawable.Images_Icons_Attention_22dp, ColorHelper.RedHexD40918, null);

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.redelivery_age_verification_explanation_mark), StringResource.asterisks_, FontSizeType.Size5, FontFaceType.Regular, ColorHelper.RedHexD40918);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.redelivery_age_verification_explanation_mark1), StringResource.asterisks_, FontSizeType.Size5, FontFaceType.Regular, ColorHelper.RedHexD40918);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.redelivery_age_verification_explanation_mark2), StringResource.asterisks_, FontSizeType.Size5, FontFaceType.Regular, ColorHelper.RedHexD40918);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.redelivery_required_fields), StringResource.required_fields, FontSizeType.Size6, FontFaceType.Regular, ColorHelper.RMGreyHex404044);

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.redelivery_name_on_card), StringResource.name_on_card, FontSizeType.Size6, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            Name = new MaterialTextInput(FindViewById<TextInputLayout>(Resource.Id.til_name), FindViewById<TextInputEditText>(Resource.Id.tie_name));
            // The field accepts up to 254 characters, but the validator below rejects anything
            // over 128 characters or empty when Continue is pressed.
            Name.SetMaxLength(254);
            Name.SetKeyboardFirstCap();

            NameValidator = new InputValidator();
            NameValidator.AddInput(Name, new List<Validator<string>>()
                        {
                            new StringNotEmptyValidator(StringResource.please_enter_the_required_information),
                            new StringMaxLenghtValidator(128, "Name on card is too long (max 128 characters)")
                        });

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.safeplace_location_label), StringResource.date_on_card, FontSizeType.Size6, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            // The dropdown list comes from RedeliveryHelper with 17 as the day count.
            // UpdateSelectedDate refuses any entry whose text contains "earlier".
            dates = RedeliveryHelper.GetDateListFromTodayPriorToASpecifiedDays(17);
            _text_input_layout_date = FindViewById<TextInputLayout>(Resource.Id.text_input_layout_date);
            // Date errors need both the layout and its inner error TextView. If either is missing,
            // SetVisibilityOfSafeplaceTypeError does nothing.
            if (_text_input_layout_date != null)
            {
                _text_input_layout_date.ErrorEnabled = true;
                _text_input_layout_date_error = _text_input_layout_date.FindViewById<TextView>(Resource.Id.text_input_error_id);
            }
            RedeliveryDateOnCard = FindViewById<MaterialAutoCompleteTextView>(Resource.Id.ac_spr_date_on_card);
            RedeliveryDateOnCard.Hint = StringResource.please_select;
            // With no input type and no key listener the field is read-only, so its text comes
            // only from dropdown picks or from code.
            RedeliveryDateOnCard.InputType = Android.Text.InputTypes.Null;
            RedeliveryDateOnCard.KeyListener = null;
            RedeliveryDateOnCard.Adapter = new DropDownListAdapter(this, Resource.Layout.spinner_item_date, dates);

            var dropDownClickListener = new DropDownClickListener();
            dropDownClickListener.OnItemSelected += OnDatesDropDownClick;
            // Selections arrive through the custom listener's OnItemSelected event as a position
            // into dates.
            RedeliveryDateOnCard.OnItemClickListener = dropDownClickListener;

            SetVisibilityOfSafeplaceTypeError(setVisible: false);

            button_continue = FindViewById<ButtonPrimary>(Resource.Id.button_continue);
            button_continue.Text = StringResource.continue_;
            // Both the name and the date are checked before anything else happens, so both errors
            // can appear from a single press. Only when both pass are the values written to the
            // shared RedeliveryModel and the address step opened.
            button_continue.Click += (c, e) =>
            {
                NameValidator.Validate();
                // The date counts as missing when its text is empty or whitespace, for example
                // after UpdateSelectedDate cleared an "earlier" pick.
                var safePlaceTypeRequired = string.IsNullOrWhiteSpace(RedeliveryDateOnCard.Text);
                if (safePlaceTypeRequired)
                {
                    SetVisibilityOfSafeplaceTypeError(setVisible: true);
                }

                if (NameValidator.IsValid && !safePlaceTypeRequired)
                {
                    RedeliveryModel.Instance.Name = Name.Value;
                    // The date is stored as its displayed text;
                    // ShowContinuePreviousRedeliveryDialog later writes this text back into the
                    // field.
                    RedeliveryModel.Instance.DateOnCardKeyValue = RedeliveryDateOnCard.Text;
                    RedeliveryModel.Instance.ItemNumber = _referenceNumber;
                    PreferencesHelper.SetIsNearByAddress(this, false);
                    TransitionHelper.StartActivity<Redelivery3AddressActivity>(this, this.thisViewType, TransitionAnimationType.None);
                }
            };

            LinearLayoutTrackingNumberYesSelcted = FindViewById<LinearLayout>(Resource.Id.LinearLayoutTrackingNumberYesSelcted);
            LinearLayoutTrackingNumberYesSelcted.Visibility = ViewStates.Gone;

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.order_number_label), StringResource.enter_your_tracking_number_optional, FontSizeType.Size6, FontFaceType.Regular, ColorHelper.RMGreyHex404044);

            // The field is reassigned here, so after OnCreate it refers to the second card icon
            // rather than the first.
            image_redelivery_where_can_i_find_this = FindViewById<ImageviewPrimary>(Resource.Id.image_redelivery_where_can_i_find_this2);
            ImageviewHelper.SetImageResource(image_redelivery_where_can_i_find_this, Resource.Drawable.Images_Icons_Cards_icon2x, null, null);

            text_redelivery_where_can_i_find_this_2 = FindViewById<TextviewPrimary>(Resource.Id.text_redelivery_where_can_i_find_this2);

            text_redelivery_where_can_i_find_this_2?.SetTextLink(StringResource.where_can_i_find_this, ColorHelper.RedHexD40918, ColorHelper.WarmRedHexB70D12, WhereCanIFindThisCard2, FontSizeType.Size6, true, true);


            ReferenceId = new MaterialTextInput(FindViewById<TextInputLayout>(Resource.Id.redelivery_order_number_textinput), FindViewById<TextInputEditText>(Resource.Id.redelivery_order_number_edittext));
            ReferenceId.Input.Hint = StringResource.eg_xh545554533GB;
            ReferenceId.SetInputAllCaps();


            ReferenceIdValidator = new InputValidator();
            // The pattern needs two letters, nine digits and two letters, and it is anchored only
            // at the end. "XH545554533GB" passes, and so does any text that ends in such a
            // 13-character run. ButtonContinue also requires BarcodeHelper.IsValid1DBarcode to
            // pass.
            ReferenceIdValidator.AddInput(ReferenceId, new List<Validator<string>>()
        {
            new RegexMatchValidator("([a-zA-Z]{2})(\\d{9})([a-zA-Z]{2})$",StringResource.please_enter_a_valid_tracking_number),
        });

            button_continue_2 = FindViewById<ButtonPrimary>(Resource.Id.button_continue2);
            button_continue_2.Text = StringResource.continue_;
            // The tracking panel's Continue goes through ButtonContinueClick, which starts the
            // async lookup.
            button_continue_2.Click += this.ButtonContinueClick;
        }

        protected override void SetFooter()
        {
            footer = new Footer(this, thisViewType);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Runs on every resume, but ResetPageData acts only when the static ClearPageData flag
            // is set.
            ResetPageData();
        }

        protected override int ContentViewId => Resource.Layout.redelivery_question_1;

        /// <summary>
        /// Opens the card help screen with the KeyCard1 flag; the link in the card panel calls it.
        /// </summary>
        private void WhereCanIFindThisCard1()
        {
            Intent intent = new Intent(this, typeof(RedeliveryCardActivity));
            intent.PutExtra(RedeliveryCardActivity.KeyCard1, true);
            TransitionHelper.StartActivity(this, intent, thisViewType, TransitionAnimationType.None);
        }

        /// <summary>
        /// Same as WhereCanIFindThisCard1 but with KeyCard2; the link in the tracking-number panel
        /// calls it.
        /// </summary>
        private void WhereCanIFindThisCard2()
        {
            Intent intent = new Intent(this, typeof(RedeliveryCardActivity));
            intent.PutExtra(RedeliveryCardActivity.KeyCard2, true);
            TransitionHelper.StartActivity(this, intent, thisViewType, TransitionAnimationType.None);
        }

        /// <summary>
        /// Offers to resume only when the shared RedeliveryModel already holds a name from an
        /// earlier pass. Continue refills the name and, if one was saved, the date. New booking
        /// discards the model, resets the inflight progress model and leaves the fields empty.
        /// </summary>
        private void ShowContinuePreviousRedeliveryDialog()
        {
            if (!string.IsNullOrEmpty(RedeliveryModel.Instance.Name))
            {
                TooltipDialog tooltipDialog = new TooltipDialog(this, StringResource.continue_, StringResource.do_you_want_to_continue_with_your_redelivery_);

                tooltipDialog.AddPositiveButton(this, StringResource.continue_, () =>
                {
                    Name.Input.Text = RedeliveryModel.Instance.Name;
                    if (!string.IsNullOrEmpty(RedeliveryModel.Instance.DateOnCardKeyValue))
                        RedeliveryDateOnCard.Text = RedeliveryModel.Instance.DateOnCardKeyValue;
                });

                tooltipDialog.AddNegativeButton(this, StringResource.new_booking, () =>
                {
                    RedeliveryModel.ClearInstance();
                    RedeliveryInflightProgressModel.Instance.Reset();
                });

                tooltipDialog.Show();
            }
        }

        /// <summary>
        /// Shows the error of the date dropdown if the parameter setVisible is true, or hides it otherwise.
        /// </summary> 
        /// <param name="setVisible">A boolean flag indicating whether the error is shown</param>
     private void SetVisibilityOfSafeplaceTypeError(bool setVisible)
        {
            // Hiding sets the error to null and shrinks the error text to 0 px. Showing sets the
            // message and restores the Size5 font size.
            if (_text_input_layout_date != null && _text_input_layout_date_error != null)
            {
                if (setVisible)
                {
                    _text_input_layout_date.Error = StringResource.please_select_the_required_information;
                    _text_input_layout_date_error.SetTextSize(ComplexUnitType.Px, FontHelper.GetFontSize(this, FontSizeType.Size5));
                }
                else
                {
                    _text_input_layout_date.Error = null;
                    _text_input_layout_date_error.SetTextSize(ComplexUnitType.Px, 0);
                }
            }
        }

        /// <summary>
        /// Fallback layout after the tracking route. It shows only the card panel, hides the title
        /// and both questions, and clears the name, the date and their errors. Callers set
        /// showPreviousQuestions first so that a back press can undo this.
        /// </summary>
        private void NavigateToBookARedelivery()
        {
            LinearLayoutManyItemsSelcted.Visibility = ViewStates.Visible;
            LinearLayoutTrackingNumberSelcted.Visibility = ViewStates.Gone;
            LinearLayoutTrackingNumberYesSelcted.Visibility = ViewStates.Gone;
            tv_title.Visibility = ViewStates.Gone;
            ll_question_items.Visibility = ViewStates.Gone;
            Name.Input.Text = string.Empty;
            RedeliveryDateOnCard.Text = string.Empty;
            this.NameValidator.ResetValidation();
            this.SetVisibilityOfSafeplaceTypeError(setVisible: false);
        }

        /// <summary>
        /// Reverses NavigateToBookARedelivery: the title, the item question, the tracking question
        /// and the tracking input panel show again, and the card fields and errors are cleared. The
        /// flag is dropped, so the next back press leaves normally.
        /// </summary>
        private void ShowPreviousQuestions()
        {
            LinearLayoutManyItemsSelcted.Visibility = ViewStates.Gone;
            LinearLayoutTrackingNumberSelcted.Visibility = ViewStates.Visible;
            LinearLayoutTrackingNumberYesSelcted.Visibility = ViewStates.Visible;
            tv_title.Visibility = ViewStates.Visible;
            ll_question_items.Visibility = ViewStates.Visible;
            Name.Input.Text = string.Empty;
            RedeliveryDateOnCard.Text = string.Empty;
            this.NameValidator.ResetValidation();
            this.SetVisibilityOfSafeplaceTypeError(setVisible: false);

            showPreviousQuestions = false;
        }

        #region Component Events

        /// <summary>
        /// Event-handler wrapper. The returned Task is not awaited here, so the click handler
        /// returns while the lookup runs.
        /// </summary>
        private void ButtonContinueClick(object sender, EventArgs e)
        {
            ButtonContinue();
        }

        /// <summary>
        /// Offline, it shows a retry dialog whose Try again reruns this method and reads the field
        /// text again. Online, an empty field falls back to the card panel, and a valid number
        /// starts the availability request. Any other input is only tracked as an invalid tracking
        /// number error.
        /// </summary>
        private async Task ButtonContinue()
        {
            if (NetworkHelper.IsOnline(this))
            {
                KeyboardHelper.DismissKeyboard(this);

                ReferenceIdValidator.Validate();
                var reference = ReferenceId.Input.Text;
                if (string.IsNullOrWhiteSpace(reference))
                {
                    showPreviousQuestions = true;
                    NavigateToBookARedelivery();
                }
                else if (ReferenceIdValidator.IsValid && BarcodeHelper.IsValid1DBarcode(reference))
                {
                    await StartDeliveryOptionsRequest(reference);
                }
                else
                {
                    TealiumHelper.TrackError(this.Application, TealiumViewType.Redelivery_TrackingReferenceError.InvalidTrackingNumber);
                }
            }
            else
            {
                TooltipDialog tooltipDialog = new TooltipDialog(this, StringResource.oops, StringResource.something_went_wrong_please_check_);
                tooltipDialog.AddPositiveButton(this, StringResource.try_again, () =>
                {
                    return ButtonContinue();
                });
                tooltipDialog.AddNegativeButton(this, StringResource.cancel, null);
                tooltipDialog.Show();
            }
        }

        /// <summary>
        /// No result is returned here. The activity's Success or FailedNetwork member, from
        /// INetworkAndHttpClient, handles the outcome.
        /// </summary>
        private Task StartDeliveryOptionsRequest(string referenceNumber)
        {
            return ConnectionManager.StartOptionsAvailabilityRequestAsync(referenceNumber);
        }

        /// <summary>
        /// Out-of-range positions are ignored. The date error is hidden after any click, even when
        /// UpdateSelectedDate then empties the field; in that case the next Continue press shows
        /// the error again.
        /// </summary>
        private void OnDatesDropDownClick(object sender, int position)
        {
            if (position < dates.Length)
            {
                var valueSelected = dates[position];
                UpdateSelectedDate(valueSelected);
            }
            SetVisibilityOfSafeplaceTypeError(setVisible: false);
        }
        #endregion

        /// <summary>
        /// Yes shows the card panel and hides both tracking panels; No hides the card panel and
        /// shows the tracking question. In both cases the tracking radios are cleared, so that
        /// answer must be given again.
        /// </summary>
        private void UpdateMoreItemsQuestion()
        {
            if (isManyItemsYesSelected)
            {
                LinearLayoutManyItemsSelcted.Visibility = ViewStates.Visible;
                LinearLayoutTrackingNumberSelcted.Visibility = ViewStates.Gone;
                LinearLayoutTrackingNumberYesSelcted.Visibility = ViewStates.Gone;
                ll_rdo_btn_yes.SetSelected(true);
                ll_rdo_btn_no.SetSelected(false);
            }
            else
            {
                LinearLayoutManyItemsSelcted.Visibility = ViewStates.Gone;
                LinearLayoutTrackingNumberSelcted.Visibility = ViewStates.Visible;

                ll_rdo_btn_yes.SetSelected(false);
                ll_rdo_btn_no.SetSelected(true);
            }

            ll_rdo_btn_tracking_no.SetSelected(false);
            ll_rdo_btn_tracking_yes.SetSelected(false);

        }

        /// <summary>
        /// Yes shows the tracking input panel and hides the card panel; No does the reverse. The
        /// item question's radios are left unchanged.
        /// </summary>
        private void UpdateTrackingNumberQuestion()
        {
            if (isTrackingNumberYesSelected)
            {
                LinearLayoutTrackingNumberYesSelcted.Visibility = ViewStates.Visible;
                LinearLayoutManyItemsSelcted.Visibility = ViewStates.Gone;

                ll_rdo_btn_tracking_no.SetSelected(false);
                ll_rdo_btn_tracking_yes.SetSelected(true);
            }
            else
            {
                LinearLayoutTrackingNumberYesSelcted.Visibility = ViewStates.Gone;
                LinearLayoutManyItemsSelcted.Visibility = ViewStates.Visible;
                ll_rdo_btn_tracking_no.SetSelected(true);
                ll_rdo_btn_tracking_yes.SetSelected(false);
            }
        }

        /// <summary>
        /// Any entry containing "earlier", ignoring case, is refused: the field is emptied and a
        /// dialog says the item cannot be redelivered. Other entries stay as picked, and a null
        /// value does nothing.
        /// </summary>
        private void UpdateSelectedDate(string valueSelected)
        {
            if (valueSelected != null && valueSelected.Contains("earlier", StringComparison.OrdinalIgnoreCase))
            {
                RedeliveryDateOnCard.Text = string.Empty;

                TooltipDialog tooltipDialog = new TooltipDialog(this, StringResource.redelivery_not_available_for_this_item, StringResource.items_are_held_for_a_maxium_of_18_);
                tooltipDialog.AddPositiveButton(this, StringResource.ok, () =>
                {
                });
                tooltipDialog.Show();
            }
        }

        /// <summary>
        /// Returns the page to its opening state. The title and item question show, all four radios
        /// are cleared, every answer panel and the age notice are hidden, and the name and date are
        /// emptied. The static flag is then cleared, so a later resume keeps what the user entered.
        /// </summary>
        private void ResetPageData()
        {
            if (ClearPageData)
            {
                ll_rdo_btn_yes.SetSelected(false);
                LinearLayoutManyItemsSelcted.Visibility = ViewStates.Gone;
                LinearLayoutTrackingNumberSelcted.Visibility = ViewStates.Gone;
                LinearLayoutTrackingNumberYesSelcted.Visibility = ViewStates.Gone;

                ll_redelivery_age_verification.Visibility = ViewStates.Gone;
                ll_rdo_btn_no.SetSelected(false);
                ll_rdo_btn_tracking_no.SetSelected(false);
                ll_rdo_btn_tracking_yes.SetSelected(false);
                Name.Input.Text = string.Empty;
                RedeliveryDateOnCard.Text = string.Empty;
                tv_title.Visibility = ViewStates.Visible;
                ll_question_items.Visibility = ViewStates.Visible;
                showPreviousQuestions = false;
                ClearPageData = false;
            }
        }

        /// <summary>
        /// Checks run in this order: a saved name in RedeliveryModel, then whether the user is
        /// anonymous, then showPreviousQuestions. In every branch a pending fallback is undone
        /// first through ShowPreviousQuestions. With a saved name, leaving asks for confirmation
        /// and then clears the model. Without one, an anonymous user goes straight to the guest
        /// menu and others get the base back handling.
        /// </summary>
        public override void OnBackClicked()
        {
            if (!string.IsNullOrWhiteSpace(RedeliveryModel.Instance.Name))
            {
                if (LoginTokenHelper.IsAnonymousUser)
                {
                    if (showPreviousQuestions)
                    {
                        this.ShowPreviousQuestions();
                        return;
                    }
                    var tooltipDialog = new TooltipDialog(this, message: StringResource.are_you_sure_you_want_to_leave_redelivery_journey);
                    // Confirmed leave: anonymous users return to the guest main menu, and the
                    // saved booking is then discarded.
                    tooltipDialog.AddPositiveButton(this, StringResource.leave_this_page, () =>
                    {
                        TransitionHelper.StartActivityClearSingleTop<GuestMainMenuActivity>(this);
                        RedeliveryModel.ClearInstance();
                    });
                    tooltipDialog.AddNegativeButton(this, StringResource.cancel, () =>
                    {
                    });
                    tooltipDialog.Show();
                    return;
                }
                if (showPreviousQuestions)
                {
                    this.ShowPreviousQuestions();
                    return;
                }
                var tooltipDialog1 = new TooltipDialog(this, message: StringResource.are_you_sure_you_want_to_leave_redelivery_journey);
                // Signed-in users return to the redelivery screen, and the saved booking is
                // discarded the same way.
                tooltipDialog1.AddPositiveButton(this, StringResource.leave_this_page, () =>
                {
                    TransitionHelper.StartActivityClearSingleTop<RedeliveryActivity>(this);
                    RedeliveryModel.ClearInstance();
                });
                tooltipDialog1.AddNegativeButton(this, StringResource.cancel, () =>
                {
                });
                tooltipDialog1.Show();
                return;
            }

            if (LoginTokenHelper.IsAnonymousUser)
            {
                if (showPreviousQuestions)
                {
                    this.ShowPreviousQuestions();
                    return;
                }
                TransitionHelper.StartActivityClearSingleTop<GuestMainMenuActivity>(this);
                return;
            }

            if (showPreviousQuestions)
            {
                this.ShowPreviousQuestions();
                return;
            }
            base.OnBackClicked();
        }

        /// <summary>
        /// Every failure is tracked first. An error code of "E1142", "E1606" or "E1607" brings up a
        /// retry dialog that reruns ButtonContinue. Any other code, or none, falls back to the card
        /// panel and sets back to restore the questions.
        /// </summary>
        void INetworkAndHttpClient<RedeliveryInflightOptionsAvailabilityModel>.FailedNetwork(NetworkError model)
        {
            TealiumHelper.TrackError(this.Application, model);
            if (!string.IsNullOrEmpty(model.ErrorCode))
            {
                if (model.ErrorCode == "E1142" || model.ErrorCode == "E1606" || model.ErrorCode == "E1607")
                {
                    TooltipDialog tooltipDialog = new TooltipDialog(this, StringResource.oops, StringResource.something_went_wrong_please_check_);
                    tooltipDialog.AddPositiveButton(this, StringResource.try_again, () =>
                    {
                        return ButtonContinue();
                    });
                    tooltipDialog.AddNegativeButton(this, StringResource.cancel, null);
                    tooltipDialog.Show();
                    return;
                }
            }

            showPreviousQuestions = true;
            NavigateToBookARedelivery();
        }

        /// <summary>
        /// Opens postcode confirmation only when the response says a delivery change is available;
        /// a null anywhere along that path counts as not available. It passes the field's current
        /// text as the tracking number and sets the KeyFromBookARedelivery flag. Otherwise the page
        /// falls back to the card panel.
        /// </summary>
        void INetworkAndHttpClient<RedeliveryInflightOptionsAvailabilityModel>.Success(RedeliveryInflightOptionsAvailabilityModel model)
        {
            if (model?.MailPieces?.Details?.IsDeliveryChangeAvailable == true)
            {
                Intent intent = new Intent(this, typeof(RedeliveryInflightConfirmPostcodeActivity));
                intent.PutExtra(RedeliveryInflightConfirmPostcodeActivity.KeyReferenceNumber, ReferenceId.Input.Text);
                intent.PutExtra(KeyFromBookARedelivery, true);
                TransitionHelper.StartActivity(this, intent, thisViewType, TransitionAnimationType.None);
            }
            else
            {
                showPreviousQuestions = true;
                NavigateToBookARedelivery();
            }
        }
    }
}
