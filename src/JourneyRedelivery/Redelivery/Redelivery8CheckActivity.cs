/*
 * Shows the last step of a redelivery booking, a read-only summary with edit shortcuts plus an
 * email field, and submits the booking. SetContentView fills every label from the shared
 * RedeliveryModel.Instance, makes the rows readable by TalkBack and wires the Confirm button.
 * ButtonConfirm validates the email, writes it back to the model and calls StartRequestSchedule,
 * which builds the request from the model and sends it through ConnectionManager. The class
 * implements INetworkAndHttpClient, whose Success member saves a history row and opens the
 * confirmation screen, and whose FailedNetwork member offers a retry.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.SqlLite;
using SelveTor.Droid.Accessibility;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.General.Validators;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyMyAccount.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace SelveTor.Droid.JourneyRedelivery.Redelivery
{
    /// <summary>
    /// AdjustNothing stops Android from resizing or panning the window when the soft keyboard
    /// opens, so the keyboard can cover the email field.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.AdjustNothing)]
    public class Redelivery8CheckActivity : RedeliveryDetailBaseActivity, INetworkAndHttpClient<RedeliveryScheduleRequestModel>
    {
        /// <summary>
        /// Created in SetContentView with one regex rule for Email, and checked only when Confirm
        /// is tapped.
        /// </summary>
        private InputValidator EmailValidator;
        /// <summary>
        /// Wraps the Material TextInputLayout and its edit text; its PropertyChanged event drives
        /// the error display in EditFieldPropertyChanged.
        /// </summary>
        public MaterialTextInput Email { get; private set; }

        private TextviewPrimary text_view_date_on_card;
        private TextviewPrimary text_view_date_on_card_value;

        private TextviewPrimary text_view_address_value;

        private TextviewPrimary text_view_option_value;

        private TextviewPrimary text_view_your_item;
        private TextviewPrimary text_view_your_item_value;

        private TextviewPrimary text_view_number_of_items;

        private TextviewPrimary text_view_number_of_items_value;

        private TextviewPrimary text_view_item_number;
        private TextviewPrimary text_view_item_number_value;

        private ButtonPrimary button_confirm_redelivery;

        protected override bool DisplayWarningOnNavigateAway => true;

        protected override void SetContentView()
        {
            // The layout must be inflated first, because every FindViewById below looks views up
            // in it.
            SetContentView(Resource.Layout.Redelivery8CheckView);

            new CustomToolbar(this, StringResource.book_a_redelivery, null);

            text_view_item_number = FindViewById<TextviewPrimary>(Resource.Id.textViewInfo4);
            FontHelper.SetStyle(this, text_view_item_number, StringResource.reference_number, FontSizeType.Normal, FontFaceType.Semibold, ColorHelper.BlackHex2A2A2D);
            // Each label and value view is hidden from accessibility so that TalkBack reads the
            // enclosing row's LinearLayout, whose ContentDescription joins label, pause and value
            // into one announcement.
            text_view_item_number.ImportantForAccessibility = ImportantForAccessibility.NoHideDescendants;

            text_view_item_number_value = FindViewById<TextviewPrimary>(Resource.Id.textViewInfoAnswer4);
            FontHelper.SetStyle(this, text_view_item_number_value, string.IsNullOrWhiteSpace(RedeliveryModel.Instance.ItemNumber) ? "-" : RedeliveryModel.Instance.ItemNumber, FontSizeType.Normal, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);


            TextviewPrimary textViewSummaryHeader = FindViewById<TextviewPrimary>(Resource.Id.textViewSummaryHeaderTitle);
            FontHelper.SetStyle(this, textViewSummaryHeader, StringResource.redelivery_summary, FontSizeType.Normal, FontFaceType.Semibold, ColorHelper.RMGreyHex404044);
            text_view_item_number_value.ImportantForAccessibility = ImportantForAccessibility.NoHideDescendants;

            LinearLayout linear_layout_item_number = FindViewById<LinearLayout>(Resource.Id.linearLayoutSummaryItem4);
            // For a blank item number the value text set just above is replaced with the
            // not_provided string, and TalkBack reads that text. Otherwise the raw number is
            // passed through ReadNumbersByOne for the announcement.
            if (string.IsNullOrWhiteSpace(RedeliveryModel.Instance.ItemNumber))
            {
                text_view_item_number_value.Text = StringResource.not_provided;

                linear_layout_item_number.ContentDescription = TalkBackHelper.SuffixTalkbackPause(text_view_item_number.Text) + text_view_item_number_value.Text;
            }
            else
            {
                linear_layout_item_number.ContentDescription = TalkBackHelper.SuffixTalkbackPause(text_view_item_number.Text) + TalkBackHelper.ReadNumbersByOne(RedeliveryModel.Instance.ItemNumber);
            }

            TextviewPrimary text_view_info2 = FindViewById<TextviewPrimary>(Resource.Id.textViewInfo2);
            FontHelper.SetStyle(this, text_view_info2, StringResource.chosen_redelivery_option, FontSizeType.Normal, FontFaceType.Semibold, ColorHelper.BlackHex2A2A2D);

            text_view_address_value = FindViewById<TextviewPrimary>(Resource.Id.textViewInfoAnswer2);
            FontHelper.SetStyle(this, text_view_address_value, RedeliveryModel.Instance.GetRedeliveryAddressDisplay(), FontSizeType.Normal, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            text_view_address_value.ImportantForAccessibility = ImportantForAccessibility.NoHideDescendants;

            text_view_option_value = FindViewById<TextviewPrimary>(Resource.Id.textViewInfoAnswerOption);
            // Maps the where-type to a label: LocalPostOffice gives local_post_office_r,
            // NearByAddress gives a_nearby_address, and any other value falls through to
            // original_address. Success repeats this mapping when it saves the history row.
            FontHelper.SetStyle(this, text_view_option_value, RedeliveryModel.Instance.RedeliveryWhereType == RedeliveryWhereType.LocalPostOffice ? StringResource.local_post_office_r : RedeliveryModel.Instance.RedeliveryWhereType == RedeliveryWhereType.NearByAddress ? StringResource.a_nearby_address : StringResource.original_address, FontSizeType.Normal, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            text_view_option_value.ImportantForAccessibility = ImportantForAccessibility.NoHideDescendants;

            LinearLayout linear_layout_delivery_address2 = FindViewById<LinearLayout>(Resource.Id.linearLayoutSummaryDelivery);
            // This row is announced as the chosen option followed by the address, not the "chosen
            // redelivery option" header.
            linear_layout_delivery_address2.ContentDescription = TalkBackHelper.SuffixTalkbackPause(text_view_option_value.Text) + text_view_address_value.Text;

            text_view_your_item = FindViewById<TextviewPrimary>(Resource.Id.textViewHeaderTitle);
            FontHelper.SetStyle(this, text_view_your_item, StringResource.your_item, FontSizeType.Normal, FontFaceType.Semibold, ColorHelper.BlackHex2A2A2D);
            text_view_your_item.ImportantForAccessibility = ImportantForAccessibility.NoHideDescendants;

            text_view_your_item_value = FindViewById<TextviewPrimary>(Resource.Id.textViewHeaderAnswer);
            FontHelper.SetStyle(this, text_view_your_item_value, Utilities.GetListOfItemTypesForRedelivery(RedeliveryModel.Instance.ItemTypeNameListDisplay), FontSizeType.Normal, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            text_view_your_item_value.ImportantForAccessibility = ImportantForAccessibility.NoHideDescendants;

            string item_types_csv;
            // Builds the spoken list of item types. Two or more names are joined with commas, so
            // ["Letter","Parcel"] gives "Letter,Parcel". A single name is used as it is. An empty
            // list throws on the [0] index.
            if (RedeliveryModel.Instance.ItemTypeNameListDisplay.Count > 1)
            {
                item_types_csv = RedeliveryModel.Instance.ItemTypeNameListDisplay.Aggregate((i, j) => i + "," + j);
            }
            else
            {
                item_types_csv = RedeliveryModel.Instance.ItemTypeNameListDisplay[0];
            }
            LinearLayout linear_layout_item_type = FindViewById<LinearLayout>(Resource.Id.linearLayoutSummaryItem);
            linear_layout_item_type.ContentDescription = TalkBackHelper.SuffixTalkbackPause(text_view_your_item.Text) + item_types_csv;

            text_view_number_of_items = FindViewById<TextviewPrimary>(Resource.Id.textViewInfo3);
            FontHelper.SetStyle(this, text_view_number_of_items, StringResource.number_of_items, FontSizeType.Normal, FontFaceType.Semibold, ColorHelper.BlackHex2A2A2D);
            text_view_number_of_items.ImportantForAccessibility = ImportantForAccessibility.NoHideDescendants;

            text_view_number_of_items_value = FindViewById<TextviewPrimary>(Resource.Id.textViewInfoAnswer3);
            FontHelper.SetStyle(this, text_view_number_of_items_value, RedeliveryModel.Instance.NumberOfItems, FontSizeType.Normal, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            text_view_number_of_items_value.ImportantForAccessibility = ImportantForAccessibility.NoHideDescendants;

            LinearLayout linear_layout_number_of_items = FindViewById<LinearLayout>(Resource.Id.linearLayoutSummaryQuantity);
            linear_layout_number_of_items.ContentDescription = TalkBackHelper.SuffixTalkbackPause(text_view_number_of_items.Text) + text_view_number_of_items_value.Text;

            text_view_date_on_card = FindViewById<TextviewPrimary>(Resource.Id.textViewHeaderInfoCard);
            FontHelper.SetStyle(this, text_view_date_on_card, StringResource.redelivery_date, FontSizeType.Normal, FontFaceType.Semibold, ColorHelper.BlackHex2A2A2D);
            text_view_date_on_card.ImportantForAccessibility = ImportantForAccessibility.NoHideDescendants;

            text_view_date_on_card_value = FindViewById<TextviewPrimary>(Resource.Id.textViewHeaderInfoCardAnswer);
            FontHelper.SetStyle(this, text_view_date_on_card_value, RedeliveryModel.Instance.DisplayWhenToDeliverDate, FontSizeType.Normal, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            text_view_date_on_card_value.ImportantForAccessibility = ImportantForAccessibility.NoHideDescendants;

            LinearLayout linear_layout_redelivery_date = FindViewById<LinearLayout>(Resource.Id.linearLayoutSummaryDate);
            linear_layout_redelivery_date.ContentDescription = TalkBackHelper.SuffixTalkbackPause(text_view_date_on_card.Text) + text_view_date_on_card_value.Text;

            ImageView imageViewInformationTriangleEdit1 = FindViewById<ImageView>(Resource.Id.imageViewInformationTriangleEdit1);
            // The ImageView is used as a plain View to give it the hyperlink-style clickable
            // background and a click handler.
            View imageViewInformationTriangleEdit1Clickable = imageViewInformationTriangleEdit1;
            imageViewInformationTriangleEdit1Clickable.SetBackgroundResource(Resource.Drawable.hyperlink_clickable_background);
            imageViewInformationTriangleEdit1Clickable.Click += (c, e) =>
            {
                // Goes back to the "when" step to change the date, using the helper's clear and
                // single-top start.
                TransitionHelper.StartActivityClearSingleTop<Redelivery5WhenActivity>(this);
            };
            // Each edit icon is announced as the section name, a pause, then "edit" and "button".
            imageViewInformationTriangleEdit1Clickable.ContentDescription = TalkBackHelper.SuffixTalkbackPause(StringResource.redelivery_date) + StringResource.edit + AccessibilityResource.button;

            ImageView image_view_information_triangle_edit2 = FindViewById<ImageView>(Resource.Id.imageViewInformationTriangleEdit2);
            View image_view_information_triangle_edit2_clickable = image_view_information_triangle_edit2;
            image_view_information_triangle_edit2_clickable.SetBackgroundResource(Resource.Drawable.hyperlink_clickable_background);
            image_view_information_triangle_edit2_clickable.Click += (c, e) =>
            {
                // The details icon returns to the "where" step, which covers both the option and
                // the address shown in that row.
                TransitionHelper.StartActivityClearSingleTop<Redelivery6WhereActivity>(this);
            };
            image_view_information_triangle_edit2_clickable.ContentDescription = TalkBackHelper.SuffixTalkbackPause(StringResource.details) + StringResource.edit + AccessibilityResource.button;

            ImageView image_view_information_triangle_edit3 = FindViewById<ImageView>(Resource.Id.imageViewInformationTriangleEdit3);
            View image_view_information_triangle_edit3_clickable = image_view_information_triangle_edit3;
            image_view_information_triangle_edit3_clickable.SetBackgroundResource(Resource.Drawable.hyperlink_clickable_background);
            image_view_information_triangle_edit3_clickable.Click += (c, e) =>
            {
                // The item-type, quantity and reference-number icons all return to the same item
                // step.
                TransitionHelper.StartActivityClearSingleTop<Redelivery4ItemActivity>(this);
            };
            image_view_information_triangle_edit3_clickable.ContentDescription = TalkBackHelper.SuffixTalkbackPause(StringResource.your_item) + StringResource.edit + AccessibilityResource.button;

            ImageView image_view_information_triangle_edit4 = FindViewById<ImageView>(Resource.Id.imageViewInformationTriangleEdit4);
            View image_view_information_triangle_edit4_clickable = image_view_information_triangle_edit4;
            image_view_information_triangle_edit4_clickable.SetBackgroundResource(Resource.Drawable.hyperlink_clickable_background);
            image_view_information_triangle_edit4_clickable.Click += (c, e) =>
            {
                TransitionHelper.StartActivityClearSingleTop<Redelivery4ItemActivity>(this);
            };
            image_view_information_triangle_edit4_clickable.ContentDescription = TalkBackHelper.SuffixTalkbackPause(StringResource.number_of_items) + StringResource.edit + AccessibilityResource.button;

            ImageView image_view_information_triangle_edit5 = FindViewById<ImageView>(Resource.Id.imageViewInformationTriangleEdit5);
            View image_view_information_triangle_edit5_clickable = image_view_information_triangle_edit5;
            image_view_information_triangle_edit5_clickable.SetBackgroundResource(Resource.Drawable.hyperlink_clickable_background);
            image_view_information_triangle_edit5_clickable.Click += (c, e) =>
            {
                TransitionHelper.StartActivityClearSingleTop<Redelivery4ItemActivity>(this);
            };
            image_view_information_triangle_edit5_clickable.ContentDescription = TalkBackHelper.SuffixTalkbackPause(StringResource.reference_number) + StringResource.edit + AccessibilityResource.button;

            TextviewPrimary textViewWarning = FindViewById<TextviewPrimary>(Resource.Id.textViewWarning);
            FontHelper.SetStyle(this, textViewWarning, StringResource.we_will_send_you_an_email_to_confirm_, FontSizeType.Normal, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.textViewEmailInfo), StringResource.asterisks_, FontSizeType.XMedium, FontFaceType.Regular, ColorHelper.RedHexD40918);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.textViewEmailStar), StringResource.asterisks_, FontSizeType.XMedium, FontFaceType.Regular, ColorHelper.RedHexD40918);

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.textViewRequiredFields), StringResource.required_fields, FontSizeType.Normal, FontFaceType.Regular, ColorHelper.RMGreyHex404044);

            // Anonymous users are asked to enter an email. Signed-in users are asked to confirm
            // one that is pre-filled below.
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.textViewConfirmEmailTitle), LoginTokenHelper.IsAnonymousUser ? StringResource.enter_your_email : StringResource.confirm_your_email, FontSizeType.Normal, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

            Email = new MaterialTextInput(FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.editTextEmailWrapper), FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.editTextEmail));
            // Pre-fills from the account details. For the same signed-in case this value is
            // overwritten further down by the keychain value.
            if (!LoginTokenHelper.IsAnonymousUser) { Email.Input.Text = MyAccountDetails.Instance.Email; }

            EmailValidator = new InputValidator();
            // One rule is registered for Email: it must match the registration email regex, or the
            // "valid email address" message is shown.
            EmailValidator.AddInput(Email, new List<Validator<string>>()
            {
                new RegexMatchValidator(Utilities.RegistrationEmailRegex, StringResource.please_enter_a_valid_email_address)
            });

            // Subscribed before the keychain value is assigned, so any PropertyChanged that
            // assignment raises already reaches EditFieldPropertyChanged.
            Email.PropertyChanged += EditFieldPropertyChanged;

            // Replaces the account email with the key stored under "EmailAuth", so the keychain
            // value is what a signed-in user sees.
            if (!LoginTokenHelper.IsAnonymousUser) { Email.Input.Text = new KeyChainHelper().GetKeyChainValue("EmailAuth").Key; }

            button_confirm_redelivery = FindViewById<ButtonPrimary>(Resource.Id.buttonPrimaryConfirmRedelivery);
            button_confirm_redelivery.Text = StringResource.confirm_redelivery;
            // The button stays enabled whatever the field holds. Validation happens in
            // ButtonConfirm, not by disabling the button.
            button_confirm_redelivery.Enabled = true;
            button_confirm_redelivery.Click += ButtonConfirm;

            // The combined item and quantity block is hidden when the model holds no item types.
            // This checks ItemTypeNameList, while the labels above read ItemTypeNameListDisplay.
            if (RedeliveryModel.Instance.ItemTypeNameList.Count == 0)
            {
                FindViewById<LinearLayout>(Resource.Id.linearLayoutSummaryItemQuantity).Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Removes the two handlers attached in SetContentView, so the button and the email wrapper
        /// no longer hold references to this activity.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            button_confirm_redelivery.Click -= ButtonConfirm;
            Email.PropertyChanged -= EditFieldPropertyChanged;
        }

        /// <summary>
        /// Mirrors a field's validity onto its Material layout. Senders that are not an EditField
        /// are ignored.
        /// </summary>
        protected void EditFieldPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            EditField editField = sender as EditField;
            if (editField != null)
            {
                // The edit text sits two levels inside its TextInputLayout, so the grandparent is
                // taken. If the hierarchy differs the cast yields null, and only the input's own
                // mode is changed.
                Google.Android.Material.TextField.TextInputLayout layout = editField.Input.Parent.Parent as Google.Android.Material.TextField.TextInputLayout;

                if (!editField.IsValid)
                {
                    editField.Input.SetErrorMode();

                    if (layout != null)
                    {
                        // The error is reassigned only when the message differs, so repeated
                        // events with the same error do not reset it. When it does change, it is
                        // cleared first and then set.
                        if (layout.Error != editField.ValidationError)
                        {
                            layout.Error = null;
                            layout.Error = editField.ValidationError;
                            layout.ErrorEnabled = true;
                        }
                    }
                }
                else
                {
                    editField.Input.SetDefaultMode();

                    if (layout != null)
                    {
                        // A valid field has its message cleared and error display turned off,
                        // which also removes the space reserved for the error.
                        layout.Error = null;
                        layout.ErrorEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// The request is generated from RedeliveryModel.Instance at call time, so both the first
        /// attempt and each retry send the model's current state.
        /// </summary>
        private async Task StartRequestSchedule()
        {
            await ConnectionManager.StartRequestSchedule(RedeliveryHelper.GenerateRedeliveryConfirmationModel(RedeliveryModel.Instance));
        }

        /// <summary>
        /// Runs every registered rule before IsValid is read. Invalid input leaves the model
        /// untouched and sends nothing.
        /// </summary>
        private void ButtonConfirm(object sender, EventArgs e)
        {
            EmailValidator.Validate();            

            if (EmailValidator.IsValid)
            {
                // The email must be stored before the request is built, because
                // GenerateRedeliveryConfirmationModel and later the history row both read it from
                // the model.
                RedeliveryModel.Instance.EmailAddress = Email.Input.Text;
                // The task is discarded rather than awaited, so the click handler returns at once
                // and no exception from the request is observed here.
                _ = StartRequestSchedule();
            }
        }

        /// <summary>
        /// Handles a successful schedule reply. The returned case reference is copied into the
        /// model before the history row is written, because InsertEntry reads it from there.
        /// </summary>
        void INetworkAndHttpClient<RedeliveryScheduleRequestModel>.Success(RedeliveryScheduleRequestModel model)
        {
            RedeliveryModel.Instance.CaseReference = model.CaseReference;

            SqlRedeliveryHistory redelivery = new SqlRedeliveryHistory();

            // Saves the case reference, date text, address, item number, email and option label to
            // local SQLite history.
            redelivery.InsertEntry(this, RedeliveryModel.Instance.CaseReference, RedeliveryModel.Instance.DisplayWhenToDeliverDate, RedeliveryModel.Instance.RedeliveryAddress, RedeliveryModel.Instance.ItemNumber, RedeliveryModel.Instance.EmailAddress, RedeliveryModel.Instance.RedeliveryWhereType == RedeliveryWhereType.LocalPostOffice ? StringResource.local_post_office_r : RedeliveryModel.Instance.RedeliveryWhereType == RedeliveryWhereType.NearByAddress ? StringResource.a_nearby_address : StringResource.original_address);

            Intent intent = new Intent(this, typeof(Redelivery9ConfirmationActivity));

            // Only anonymous users have their usage counter decreased. The value
            // DecreaseUsageCounter returns is passed to the confirmation screen under
            // KeyRemainingUsages.
            if (LoginTokenHelper.IsAnonymousUser)
            {
                intent.PutExtra(Redelivery9ConfirmationActivity.KeyRemainingUsages, new SqlAnonRedeliveryCounter().DecreaseUsageCounter());
            }

            TransitionHelper.StartActivity(this, intent);
        }

        /// <summary>
        /// On a network failure the model is left as it is, and the user can resend the same
        /// booking.
        /// </summary>
        void INetworkAndHttpClient<RedeliveryScheduleRequestModel>.FailedNetwork(NetworkError model)
        {
            TooltipDialog dialog = new TooltipDialog(this, StringResource.oops, StringResource.something_went_wrong_);
            // "Try again" calls StartRequestSchedule again and returns its Task to the dialog, so
            // the request is rebuilt from the current model.
            dialog.AddPositiveButton(this, StringResource.try_again, () =>
            {
                return StartRequestSchedule();
            });
            // Cancel has no action attached, so the user stays on this summary screen.
            dialog.AddNegativeButton(this, StringResource.cancel, null);

            dialog.Show();
        }


        /// <summary>
        /// Tells the Tealium analytics layer to track this screen as the redelivery order summary
        /// view.
        /// </summary>
        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.Redelivery_OrderSummary;
    }
}
