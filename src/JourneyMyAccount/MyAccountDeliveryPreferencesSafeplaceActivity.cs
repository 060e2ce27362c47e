/*
 * Runs the Android screen where a customer picks a safeplace for parcel deliveries, optionally
 * describes it and adds instructions, then creates, updates or deletes that delivery preference
 * through DeliveryPreferenceService. OnCreate wires up the views, reads an optional JSON
 * preference model from the intent, and shows the delete link only when that model holds a set
 * preference. It then starts GetSafeplaceTypes, which fills the picker, prefills the fields from
 * the model and finally reveals the root layout. A picker choice re-lays the sections through
 * SetVisibilityOfViewsBySafeplaceType. Save validates the visible fields, may warn about bins, and
 * calls SaveDeliveryPreference. On success the activity finishes with an Ok result carrying a
 * saved or deleted key, and most handlers pick their analytics event by the page edit mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.MyAccount;
using Library.SelveTor.Portable.Network.HelperNetwork;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using Validators = SelveTor.Droid.General.Validators;

namespace SelveTor.Droid.JourneyMyAccount
{
    /// <summary>
    /// AdjustResize shrinks the window when the soft keyboard opens so the scroll view can still
    /// reach the save button, and StateHidden keeps the keyboard closed when the screen first
    /// appears.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden)]
    public class MyAccountDeliveryPreferencesSafeplaceActivity : MyAccountBaseActivity, AdapterView.IOnItemClickListener
    {
        /// <summary>
        /// Public keys shared with callers: the model key names the intent extra that OnCreate
        /// reads as a JSON-serialized DeliveryPreferenceModel, and the saved and deleted keys name
        /// the extras put on the Ok result after a successful save or delete.
        /// </summary>
        public const int DeliveryPreferenceRequestCode = 1;
        public const string DeliveryPreferenceModelIntentKey = "DeliveryPreferenceModelIntentKey";
        public const string DeliveryPreferenceSavedIntentKey = "DeliveryPreferenceSavedIntentKey";
        public const string DeliveryPreferenceDeletedIntentKey = "DeliveryPreferenceDeletedIntentKey";

        /// <summary>
        /// Picker entries: every Value of the filtered safeplace response entries, flattened and
        /// sorted ignoring case; null until GetSafeplaceTypes has run.
        /// </summary>
        private List<string> safeplaceTypes;

        private LinearLayout _ll_root_safeplace;
        private LinearLayout _ll_safeplace_description;
        private LinearLayout _ll_safeplace_instructions;
        private LinearLayout _ll_opt_out;
        private LinearLayout _ll_we_will_deliver_your_parcels;

        /// <summary>
        /// Counter labels under the two text fields, rewritten on each edit as "length/limit" with
        /// limits 88 and 250, matching the input filters set in OnCreate.
        /// </summary>
        private TextviewPrimary _text_view_safeplace_description_char_count;
        private TextviewPrimary _text_view_safeplace_instructions_char_count;
        

        /// <summary>
        /// Used as a dropdown only: OnCreate removes its input type and key listener, so its text
        /// changes only through an item click or SetText.
        /// </summary>
        private Google.Android.Material.TextField.MaterialAutoCompleteTextView _picker_safeplace;

        private OutlineEditField outline_safeplace_description;
        private OutlineEditField _input_safeplace_instructions;

        private Google.Android.Material.TextField.TextInputLayout _text_input_layout_safeplace;
        /// <summary>
        /// The design_hint child of the TextInputLayout; its text size is switched between 0 px and
        /// the normal size to hide or show the error line.
        /// </summary>
        private TextView _text_input_layout_safeplace_error;

        private TextView _text_input_layout_safeplace_description_error;

        private DeliveryPreferenceService _deliveryPreferenceService;
        /// <summary>
        /// Null when the intent has no model extra or deserialization fails;
        /// DeliveryPreferenceHelper then decides the edit mode and whether a preference is set from
        /// that null.
        /// </summary>
        private DeliveryPreferenceModel _deliveryPreferenceModel;
        /// <summary>
        /// Response entries kept by GetSafeplaceTypes; SaveDeliveryPreference searches them to find
        /// the Type and Subtype of the chosen picker value.
        /// </summary>
        private List<DeliveryPreferencesModel> _safeplaceTypesResponse;

        private Google.Android.Material.TextField.TextInputLayout _text_input_layout_safeplace_description;
        private Google.Android.Material.TextField.TextInputLayout _text_input_layout_safeplace_instructions;
        

        private ScrollviewPrimary _scroll_view;
        private RMButtonPrimary _button_save;

        /// <summary>
        /// Chooses the analytics view from the edit mode: OptOut, then Update, and Add for any
        /// other mode. The same three-way choice recurs in the save, item click, terms and tooltip
        /// handlers, so a new mode must be handled in each.
        /// </summary>
        public override TealiumViewType ViewToTrackOnRender
        {
            get
            {
                if (DeliveryPreferenceHelper.GetSafePlacePageEditMode(_deliveryPreferenceModel) == SafePlacePageEditMode.OptOut)
                    return TealiumViewType.DeliveryPreferencesUpdateSafeplaceOptOut;

                if (DeliveryPreferenceHelper.GetSafePlacePageEditMode(_deliveryPreferenceModel) == SafePlacePageEditMode.Update)
                    return TealiumViewType.DeliveryPreferencesUpdateSafeplace;

                return TealiumViewType.DeliveryPreferencesAddSafeplace;
            }
        }
        
        protected override string PageTitle => StringResource.safeplace;

        protected override int ContentViewId => Resource.Layout.activity_my_account_delivery_preferences_safeplace;

        /// <summary>
        /// Order matters here: views and fields must exist before the intent model is read and
        /// before GetSafeplaceTypes writes into the picker and both text fields.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            new CustomToolbar(this, StringResource.delivery_preferences, notification: null, enableHelpButton: false);

            // The status handler added below hides the loading dialog for every status except
            // Started, so a call that ends by any route clears the spinner.
            _deliveryPreferenceService =
                new DeliveryPreferenceService(HttpClientHelper.Instance, BaseHelper.CreateHttpHelperModel(), 30);
            _deliveryPreferenceService.OnApiStatusUpdate += DeliveryPreferenceService_OnApiStatusUpdate;

            _ll_root_safeplace = FindViewById<LinearLayout>(Resource.Id.ll_root_safeplace);
            // The root starts invisible until the safeplace types arrive. It also takes touches so
            // it can clear focus and close the keyboard.
            _ll_root_safeplace?.Let(it =>
            {
                SetVisibility(it, ViewStates.Invisible);
                it.Touch += LinearLayoutRoot_Touch;
            });

            _scroll_view = FindViewById<ScrollviewPrimary>(Resource.Id.scroll_view);
            // Touch on the scroll view clears focus and dismisses the keyboard, while
            // ScrollView_Touch leaves the event unhandled so scrolling still works.
            _scroll_view?.Let(it =>
            {
                it.Touch += ScrollView_Touch;
                it.SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);
            });

            _ll_we_will_deliver_your_parcels = FindViewById<LinearLayout>(Resource.Id.ll_we_will_deliver_your_parcels);

            var textWereDeliverYourParcelsSafeplace = FindViewById<TextviewPrimary>(Resource.Id.text_were_deliver_your_parcels_safeplace);
            textWereDeliverYourParcelsSafeplace?.Let(it =>
            {
                // Turns the safeplace_meets_our_rules phrase inside the sentence into a tappable
                // link that opens the safeplace tooltip dialog.
                var hyperlink = HyperlinkHelper.Create(
                        StringResource.please_make_sure_your_safeplace_,
                        StringResource.safeplace_meets_our_rules,
                        DisplaySafePlaceTooltip
                    );
                it.SetTextLink(
                    StringResource.please_make_sure_your_safeplace_,
                    ColorHelper.BlackHex2A2A2D,
                    ColorHelper.RedHexD40918,
                    hyperlink);
            });

            var textRequiresFieldFootnote = FindViewById<TextviewPrimary>(Resource.Id.text_requires_field_footnote);
            textRequiresFieldFootnote?.Let(it =>
            {
                FontHelper.SetStyle(this, it, fontSize: FontSizeType.Paragraph, textColor: ColorHelper.RMGreyHex404044);
                // The asterisk prefix, coloured red, marks the field as required, matching the
                // footnote text.
                it.TextFormatted = MyAccountHelper.PrefixAsteriskString(StringResource.required_fields, ColorHelper.RedHexD40918);
            });

            var textSafeplaceTypePickerTitle = FindViewById<TextviewPrimary>(Resource.Id.text_safeplace_type_picker_title);
            textSafeplaceTypePickerTitle?.Let(it =>
            {
                FontHelper.SetStyle(this, it, fontSize: FontSizeType.Paragraph);
                it.TextFormatted = MyAccountHelper.PrefixAsteriskString(StringResource.safeplace, ColorHelper.RedHexD40918);
            });

            _text_input_layout_safeplace = FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.text_input_layout_safeplace);
            _text_input_layout_safeplace?.Let(it =>
            {
                // ErrorEnabled reserves the error area so later Error assignments can show without
                // reflowing; the error text view is taken from inside this layout.
                it.ErrorEnabled = true;
                _text_input_layout_safeplace_error = it.FindViewById<TextView>(Resource.Id.design_hint);
            });

            _picker_safeplace = FindViewById<Google.Android.Material.TextField.MaterialAutoCompleteTextView>(Resource.Id.picker_safeplace);
            _picker_safeplace?.Let(it =>
            {
                // A null input type and null key listener stop the keyboard and typing, so the
                // value can come only from the dropdown.
                it.InputType = InputTypes.Null;
                it.KeyListener = null;
                it.Hint = StringResource.select_a_safeplace;
                it.OnItemClickListener = this;
            });

            // Starts with the error hidden; the helper also shrinks the error line to zero size.
            SetVisibilityOfSafeplaceTypeError(false);

            _ll_safeplace_description = FindViewById<LinearLayout>(Resource.Id.ll_safeplace_description);

            var textDescriptionOfSafeplaceWithoutMandatoryQuestion = FindViewById<TextviewPrimary>(Resource.Id.text_description_of_safeplace_without_mandatory_question);
            textDescriptionOfSafeplaceWithoutMandatoryQuestion?.Let(it =>
            {
                FontHelper.SetStyle(this, it, fontSize: FontSizeType.Paragraph);
                it.TextFormatted = MyAccountHelper.PrefixAsteriskString(StringResource.description_of_safeplace_without_mandatory, ColorHelper.RedHexD40918);
            });

            _text_view_safeplace_description_char_count = FindViewById<TextviewPrimary>(Resource.Id.text_safeplace_description_char_count);

            _text_input_layout_safeplace_description = FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.text_input_layout_safeplace_description);
            _text_input_layout_safeplace_description?.Let(it =>
            {
                it.ErrorEnabled = true;
                _text_input_layout_safeplace_description_error = it.FindViewById<TextView>(Resource.Id.design_hint);

                // The description field wraps the inner edit text with a not-empty validator; save
                // still checks emptiness itself with IsNullOrWhiteSpace.
                outline_safeplace_description = new OutlineEditField(
                        it.FindViewById<OutlineEditTextPrimary>(Resource.Id.outlined_edit_text),
                        new Validators.StringNotEmptyValidator()
                    );
                outline_safeplace_description.Input.SetLineStyle(StringResource.description_of_safeplace_hint);
                outline_safeplace_description.Input.SetHintTextColor(ColorHelper.PlaceholderHintGreyHexC1C6C8);
                outline_safeplace_description.Input.TextChanged += InputSafeplaceDescription_TextChanged;
                // The 88-character cap must stay equal to the limit printed by
                // UpdateSafeplaceDescriptionCharCount, or the counter will disagree with what can
                // be typed.
                outline_safeplace_description.Input.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(88) });
            });

            // The description error starts hidden, the same way as the type error.
            SetVisibilityOfSafeplaceDescriptionError(false);

            _ll_safeplace_instructions = FindViewById<LinearLayout>(Resource.Id.ll_safeplace_instructions);

            var textAddInstructions = FindViewById<TextviewPrimary>(Resource.Id.text_add_instructions);
            textAddInstructions?.Let(it =>
            {
                FontHelper.SetStyle(this, it, StringResource.add_instructions, fontSize: FontSizeType.Paragraph);
            });

            _text_view_safeplace_instructions_char_count = FindViewById<TextviewPrimary>(Resource.Id.text_safeplace_instructions_char_count);

            _text_input_layout_safeplace_instructions = FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.text_input_layout_safeplace_instructions);
            if (_text_input_layout_safeplace_instructions != null)
            {
                // Instructions get the same wrapper; focus changes scroll the save button into
                // view, and the 250 cap must match UpdateSafeplaceInstructionsCharCount.
                _input_safeplace_instructions = new OutlineEditField(
                        _text_input_layout_safeplace_instructions?.FindViewById<OutlineEditTextPrimary>(Resource.Id.outlined_edit_text),
                        new Validators.StringNotEmptyValidator()
                    );
                _input_safeplace_instructions?.Let(it =>
                {
                    it.Input.SetLineStyle(StringResource.eg_shed_is_green_door_is_unlocked_);
                    it.Input.SetHintTextColor(ColorHelper.PlaceholderHintGreyHexC1C6C8);
                    it.Input.TextChanged += InputSafeplaceInstructions_TextChanged;
                    _input_safeplace_instructions.Input.FocusChange += InputSafeplaceInstructions_FocusChange;
                    _input_safeplace_instructions.Input.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(250) });
                });
            }

            _ll_opt_out = FindViewById<LinearLayout>(Resource.Id.ll_opt_out);

            var textOptOut = FindViewById<TextviewPrimary>(Resource.Id.text_opt_out);
            // Text shown in the opt-out section, which SetVisibilityOfViewsBySafeplaceType
            // displays only when an opt-out value is picked.
            FontHelper.SetStyle(this, textOptOut,
                fontSize: FontSizeType.Paragraph, text: StringResource.you_are_opting_out_of_deliver_to_safeplace_);

            var textDeliveryPreferenceTermsLink = FindViewById<TextviewPrimary>(Resource.Id.text_delivery_preference_terms_link);
            textDeliveryPreferenceTermsLink?.Let(it =>
            {
                // The delivery_preferences_terms phrase becomes a link that opens the terms bottom
                // sheet through ShowSafeplaceTermsAndConditions.
                var hyperlink = HyperlinkHelper.Create(
                        StringResource.by_continuing_you_are_accepting_our_delivery_,
                        StringResource.delivery_preferences_terms,
                        ShowSafeplaceTermsAndConditions
                    );
                it.SetTextLink(
                    StringResource.by_continuing_you_are_accepting_our_delivery_,
                    ColorHelper.BlackHex2A2A2D,
                    ColorHelper.RedHexD40918,
                    hyperlink);
            });

            _button_save = FindViewById<RMButtonPrimary>(Resource.Id.button_save);
            _button_save.Text = StringResource.save;
            // The click handler added here is removed again in OnDestroy.
            _button_save.Click += ButtonSave_Click;

            var optionalLayoutDeleteSafePlace = FindViewById<TextviewPrimary>(Resource.Id.button_delete_safp);

            // The delete link appears only when the intent carries a model and the helper reports
            // it as set. A failed deserialization is sent to Sentry and leaves the model null,
            // which then hides the link.
            if (Intent.ContainsKey(DeliveryPreferenceModelIntentKey))
            {
                try
                {
                    _deliveryPreferenceModel = JsonHelper.Deserialize<DeliveryPreferenceModel>(Intent.GetStringExtra(DeliveryPreferenceModelIntentKey));
                }
                catch (Exception ex)
                {
                    SentryAnalyticsHelper.TrackException(GetType(), ex);
                }

                if (DeliveryPreferenceHelper.IsPreferenceSet(_deliveryPreferenceModel))
                {
                    // The link text is the whole delete_preference string, underlined and bold,
                    // and tapping it opens the delete confirmation dialog.
                    optionalLayoutDeleteSafePlace?.SetTextLink(
                        StringResource.delete_preference,
                        ColorHelper.RedHexD40918,
                        ColorHelper.WarmRedHexB70D12,
                        ShowDeleteConfirmationDialog,
                        isUnderlined: true, isBoldFontFace: true);
                    optionalLayoutDeleteSafePlace.Visibility = ViewStates.Visible;
                }
                else
                {
                    optionalLayoutDeleteSafePlace.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                optionalLayoutDeleteSafePlace.Visibility = ViewStates.Gone;
            }

            // The returned task is not awaited, so OnCreate ends while the request runs; the root
            // stays invisible until GetSafeplaceTypes completes.
            if (_picker_safeplace != null)
                GetSafeplaceTypes();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Only the save click is unsubscribed here; the other handlers are attached to this
            // activity's own views and service.
            _button_save.Click -= ButtonSave_Click;
        }
        
        private void ScrollView_Touch(object sender, View.TouchEventArgs e)
        {
            // Leaving Handled false passes the touch on, so the scroll view keeps scrolling after
            // focus is cleared.
            e.Handled = false;
            ClearFocus();
        }

        private void LinearLayoutRoot_Touch(object sender, View.TouchEventArgs e)
        {
            ClearFocus();
        }

        private void DeliveryPreferenceService_OnApiStatusUpdate(object sender, ApiCallStatus e)
        {
            // Any status after Started, whether success or failure, closes the loading dialog.
            if (e != ApiCallStatus.Started)
                HideLoadingDialog();
        }

        private void InputSafeplaceInstructions_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            // The hint colour is reset on every focus change; when the field gains focus, the view
            // scrolls to the save button's bottom edge to keep it visible above the keyboard.
            _input_safeplace_instructions.Input.SetHintTextColor(ColorHelper.PlaceholderHintGreyHexC1C6C8);

            if (_input_safeplace_instructions != null && _button_save != null && _input_safeplace_instructions.Input.IsFocused)
            {
                _scroll_view.ScrollTo(0, _button_save.Bottom);
            }
        }

        private void InputSafeplaceDescription_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            // Typing clears the required-field error at once, then the counter is refreshed, for
            // example to "5/88" after five characters.
            SetVisibilityOfSafeplaceDescriptionError(false);
            UpdateSafeplaceDescriptionCharCount();
        }

        private void InputSafeplaceInstructions_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            UpdateSafeplaceInstructionsCharCount();
        }

        /// <summary>
        /// Tracks the save tap by edit mode and then validates. In Update and Add modes it also
        /// sends the current model value and the instructions length, 0 when the field or its text
        /// is null.
        /// </summary>
        private void ButtonSave_Click(object sender, EventArgs e)
        {
            if (DeliveryPreferenceHelper.GetSafePlacePageEditMode(_deliveryPreferenceModel) == SafePlacePageEditMode.OptOut)
            {
                TealiumHelper.TrackEvent(Application,
                    TealiumViewType.DeliveryPreferencesUpdateSafeplaceOptOut.SaveEvent);
            }
            else if (DeliveryPreferenceHelper.GetSafePlacePageEditMode(_deliveryPreferenceModel) == SafePlacePageEditMode.Update)
            {
                TealiumHelper.TrackEvent(Application,
                    TealiumViewType.DeliveryPreferencesUpdateSafeplace.SaveEvent);

                TealiumHelper.TrackEvent(Application,
                    TealiumViewType.DeliveryPreferencesUpdateSafeplace.AddInstructionsEvent(
                        _deliveryPreferenceModel?.Value,
                        _input_safeplace_instructions?.Input?.Text?.Length ?? 0
                    ));
            }
            else
            {
                TealiumHelper.TrackEvent(Application,
                    TealiumViewType.DeliveryPreferencesAddSafeplace.SaveEvent);

                TealiumHelper.TrackEvent(Application,
                    TealiumViewType.DeliveryPreferencesAddSafeplace.AddInstructionsEvent(
                        _deliveryPreferenceModel?.Value,
                        _input_safeplace_instructions?.Input?.Text?.Length ?? 0
                    ));
            }

            var isGoodToGo = true;

            KeyboardHelper.DismissKeyboard(this);

            // The description is required only while its section is visible, which happens only
            // for Other. Both checks run, so both errors can show at once; for example Other
            // picked with a blank description blocks the save and shows only the description
            // error.
            if (_ll_safeplace_description.Visibility == ViewStates.Visible)
            {
                if (string.IsNullOrWhiteSpace(outline_safeplace_description?.Input?.Text))
                {
                    isGoodToGo = false;
                    SetVisibilityOfSafeplaceDescriptionError(true);
                }
            }

            if (string.IsNullOrWhiteSpace(_picker_safeplace.Text))
            {
                isGoodToGo = false;
                SetVisibilityOfSafeplaceTypeError(true);
            }

            if (isGoodToGo)
            {
                // When Other is picked and the helper finds bin wording in the description or
                // instructions, the user must confirm first. Edit closes the dialog and keeps the
                // form, while Save and continue closes it and saves.
                if (_picker_safeplace != null
                    && string.Equals(_picker_safeplace.Text, StringResource.other, StringComparison.OrdinalIgnoreCase)
                    && DeliveryPreferenceHelper.SafePlaceDescriptionHasBins(
                        outline_safeplace_description?.Input?.Text,
                        _input_safeplace_instructions?.Input?.Text))
                {
                    // The dialog message is the rules sentence, a blank line, then the bin
                    // example; the rules phrase in it is linked to the safeplace tooltip.
                    var ttMessage =
                        StringResource.please_make_sure_your_safeplace_ + Environment.NewLine + Environment.NewLine +
                        StringResource.for_example_inside_a_bin_is_never_;

                    var hyperlink = HyperlinkHelper.Create(
                            ttMessage,
                            StringResource.safeplace_meets_our_rules,
                            DisplaySafePlaceTooltip
                        );

                     var dialog = new TooltipDialog(this,
                        StringResource.did_you_say_bin,
                        ttMessage,
                        hyperlink);

                    dialog.AddNegativeButton(this, StringResource.edit_safeplace, () =>
                    {
                        dialog.Dismiss();
                    });

                    dialog.AddPositiveButton(this, StringResource.save_and_continue, () =>
                    {
                        dialog.Dismiss();
                        SaveDeliveryPreference();
                    });

                    dialog.Show();
                }
                else
                {
                    SaveDeliveryPreference();
                }
            }
        }
        /// <summary>
        /// Runs after the dropdown has written the chosen item into the picker, so its text is
        /// already the new value. Clears the type error, re-lays the sections, then tracks the
        /// choice; Add mode uses ChooseASafeplaceEvent instead of SelectASafeplaceEvent.
        /// </summary>
        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            SetVisibilityOfSafeplaceTypeError(false);
            SetVisibilityOfViewsBySafeplaceType(_picker_safeplace.Text);
            
            if (DeliveryPreferenceHelper.GetSafePlacePageEditMode(_deliveryPreferenceModel) == SafePlacePageEditMode.OptOut)
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType
                    .DeliveryPreferencesUpdateSafeplaceOptOut.SelectASafeplaceEvent(
                        _picker_safeplace?.Text));
            }
            else if (DeliveryPreferenceHelper.GetSafePlacePageEditMode(_deliveryPreferenceModel) == SafePlacePageEditMode.Update)
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType
                    .DeliveryPreferencesUpdateSafeplace.SelectASafeplaceEvent(
                        _picker_safeplace?.Text));
            }
            else
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType
                    .DeliveryPreferencesAddSafeplace.ChooseASafeplaceEvent(
                        _picker_safeplace?.Text));
            }
        }

        /// <summary>
        /// Fetches the selections for the Genus preference type and fills the picker. On
        /// UnauthorisedException the user is logged out and the method returns with the root still
        /// invisible.
        /// </summary>
        private async Task GetSafeplaceTypes()
        {
            DeliveryPreferenceQueryModel deliveryPreferenceQueryModelResponse;
            try
            {
                deliveryPreferenceQueryModelResponse = await _deliveryPreferenceService.GetDeliveryPreferenceSelectionsAsync(DeliveryPreferenceType.Genus);
            }
            catch (UnauthorisedException)
            {
                LogUserOut(this);
                return;
            }
            
            // Only entries whose Subtype equals the safeplace string are kept; if the response or
            // its list is null, the picker gets an empty list.
            _safeplaceTypesResponse = deliveryPreferenceQueryModelResponse?.Response
                                                                          ?.Where(x => x.Subtype == StringResource.safeplace)
                                                                          .ToList();
            
            // Flattens each entry's Value list into one list; for example entries with values
            // "Shed", "Porch" and "Other" give "Other", "Porch", "Shed" after the case-insensitive
            // sort.
            safeplaceTypes = _safeplaceTypesResponse
                ?.SelectMany(x => x?.Value).ToList();
            safeplaceTypes?.Sort(StringComparer.OrdinalIgnoreCase);
            
            var arrayAdapter = new ArrayAdapter<string>(this, Resource.Layout.support_simple_spinner_dropdown_item, safeplaceTypes ?? new List<string>());
            // Threshold 0 lets the dropdown list all entries without any typed prefix.
            _picker_safeplace.Threshold = 0;
            _picker_safeplace.SetAdapter(arrayAdapter);
            if (DeliveryPreferenceHelper.IsPreferenceSet(_deliveryPreferenceModel))
            {
                // Prefills from the stored preference; passing false to SetText stops the adapter
                // filter from running and narrowing the list to that value.
                _picker_safeplace.SetText(_deliveryPreferenceModel.Value, false);
                outline_safeplace_description.Input.Text = _deliveryPreferenceModel.Description;
                _input_safeplace_instructions.Input.Text = _deliveryPreferenceModel.Instruction;
            }
            // Sections are laid out for the prefilled or empty value before the root becomes
            // visible, so the user never sees the wrong set of fields.
            SetVisibilityOfViewsBySafeplaceType(_picker_safeplace.Text);
            SetVisibility(_ll_root_safeplace, ViewStates.Visible);
        }

        /// <summary>
        /// Builds and sends a create or update request from the current form, then finishes with a
        /// saved result on success or offers a retry dialog on failure.
        /// </summary>
        private async Task SaveDeliveryPreference()
        {
            var selectedSafeplaceType = _picker_safeplace.Text;

            // Matches the picker text against each entry's Value list ignoring case. No match
            // sends null Type and Subtype, and SingleOrDefault throws if more than one entry lists
            // the value.
            var selectedSafeplacePickerValue = _safeplaceTypesResponse
                ?.SingleOrDefault(x => x.Value.Contains(selectedSafeplaceType, StringComparer.OrdinalIgnoreCase));

            try
            {
                ShowLoadingDialog();

                ApiResponse<DeliveryPreferenceResponseModel> response;

                // A set preference is updated with a PUT carrying its ID, and otherwise a new one
                // is created; both bodies wrap a single-item list.
                if (DeliveryPreferenceHelper.IsPreferenceSet(_deliveryPreferenceModel))
                {
                    var modelPut = new DeliveryPreferencePutTopModel()
                    {
                        DeliveryPreferenceModel = new List<DeliveryPreferencePutModel>
                        {
                            new DeliveryPreferencePutModel
                            {
                                // Description and Instruction are sent only while their sections
                                // are visible, and otherwise as empty strings. Switching from
                                // Other to another type therefore clears the stored description on
                                // save.
                                ID = _deliveryPreferenceModel?.ID,
                                Type = selectedSafeplacePickerValue?.Type,
                                Subtype = selectedSafeplacePickerValue?.Subtype,
                                Value = _picker_safeplace.Text,
                                Description = _ll_safeplace_description.Visibility == ViewStates.Visible ? outline_safeplace_description?.Input?.Text ?? string.Empty : string.Empty,
                                Instruction = _ll_safeplace_instructions.Visibility == ViewStates.Visible ? _input_safeplace_instructions?.Input?.Text ?? string.Empty : string.Empty,
                            }
                        }
                    };

                    response = await _deliveryPreferenceService.UpdateDeliveryPreferenceAsync(modelPut);
                }
                else
                {
                    var modelPost = new DeliveryPreferencePostTopModel()
                    {
                        DeliveryPreferenceModel = new List<DeliveryPreferencePostModel>
                        {
                            new DeliveryPreferencePostModel()
                            {
                                Type = selectedSafeplacePickerValue?.Type,
                                Subtype = selectedSafeplacePickerValue?.Subtype,
                                Value = _picker_safeplace.Text,
                                Description = _ll_safeplace_description.Visibility == ViewStates.Visible ? outline_safeplace_description?.Input?.Text ?? string.Empty : string.Empty,
                                Instruction = _ll_safeplace_instructions.Visibility == ViewStates.Visible ? _input_safeplace_instructions?.Input?.Text ?? string.Empty : string.Empty,
                            }
                        }
                    };

                    response = await _deliveryPreferenceService.CreateDeliveryPreferenceAsync(modelPost);
                }


                // On success the result extra holds an empty string; only the key tells a save
                // apart from a delete.
                if (response != null && response.IsSuccess)
                {
                    var result = new Intent();
                    result.PutExtra(DeliveryPreferenceSavedIntentKey, string.Empty);
                    SetResult(Result.Ok, result);

                    Finish();
                }
                else
                {
                    // A non-blank error message equal to the check-connection text, ignoring case,
                    // counts as a connection error; it picks both the tracked view and the dialog
                    // message.
                    var isInternetError =
                        !string.IsNullOrWhiteSpace(response?.ErrorMessage)
                        && string.Equals(response.ErrorMessage, StringResource.something_went_wrong_please_check_, StringComparison.OrdinalIgnoreCase);

                    TealiumHelper.TrackView(Application, isInternetError
                        ? TealiumViewType.DeliveryPreferencesServerErrorDialog
                        : TealiumViewType.DeliveryPreferencesOtherErrorsDialog);

                    var dialog = new TooltipDialog(this,
                        StringResource.oops,
                        isInternetError
                            ? StringResource.something_went_wrong_please_check_
                            : StringResource.something_went_wrong_);

                    // Try again re-runs the whole save with the form's current values and tracks
                    // the retry first.
                    dialog.AddPositiveButton(this, StringResource.try_again, async () =>
                    {
                        TealiumHelper.TrackEvent(Application, isInternetError
                            ? TealiumViewType.DeliveryPreferencesServerErrorDialog.TryAgainEvent
                            : TealiumViewType.DeliveryPreferencesOtherErrorsDialog.TryAgainEvent);

                        await SaveDeliveryPreference();
                    });

                    dialog.AddNegativeButton(this, StringResource.cancel, () =>
                    {
                        TealiumHelper.TrackEvent(Application, isInternetError
                            ? TealiumViewType.DeliveryPreferencesServerErrorDialog.CancelEvent
                            : TealiumViewType.DeliveryPreferencesOtherErrorsDialog.CancelEvent);
                    });

                    dialog.Show();
                }
            }
            catch (UnauthorisedException)
            {
                LogUserOut(this);
            }
            finally
            {
                // Runs after the error dialog is shown or after Finish; a retry opens its own
                // loading dialog.
                HideLoadingDialog();
            }
        }
        
        /// <summary>
        /// Deletes the stored preference by its ID and finishes with the deleted key on success, or
        /// shows an error dialog whose Try again runs this method again.
        /// </summary>
        private async Task DeleteDeliveryPreference()
        {
            try
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.DeliveryPreferencesConfirmDeleteDialog.Continue);

                ShowLoadingDialog();

                var response = await _deliveryPreferenceService.DeleteDeliveryPreferenceAsync(_deliveryPreferenceModel?.ID);

                if (response != null && response.IsSuccess)
                {
                    var result = new Intent();
                    result.PutExtra(DeliveryPreferenceDeletedIntentKey, string.Empty);
                    SetResult(Result.Ok, result);

                    Finish();
                }
                else
                {
                    // Here a null error message simply compares unequal, so it falls back to the
                    // generic message.
                    var isInternetError =
                        string.Equals(response?.ErrorMessage, StringResource.something_went_wrong_please_check_, StringComparison.OrdinalIgnoreCase);

                    var dialog = new TooltipDialog(this,
                        StringResource.oops,
                        isInternetError ? StringResource.something_went_wrong_please_check_ : StringResource.something_went_wrong_);

                    dialog.AddPositiveButton(this, StringResource.try_again, DeleteDeliveryPreference);

                    // Cancel tracks nothing and runs no further action.
                    dialog.AddNegativeButton(this, StringResource.cancel, () =>
                    {
                    });

                    dialog.Show();
                }
            }
            catch (UnauthorisedException)
            {
                LogUserOut(this);
            }
            finally
            {
                HideLoadingDialog();
            }
        }

        /// <summary>
        /// Tracks the tap by edit mode, where Add mode gets no event, shows the confirm-delete
        /// view, and asks for confirmation; Continue runs DeleteDeliveryPreference.
        /// </summary>
        private void ShowDeleteConfirmationDialog()
        {
            if (DeliveryPreferenceHelper.GetSafePlacePageEditMode(_deliveryPreferenceModel) == SafePlacePageEditMode.OptOut)
            {
                TealiumHelper.TrackEvent(Application,
                    TealiumViewType.DeliveryPreferencesUpdateSafeplaceOptOut.DeleteSafeplaceEvent);
            }
            else if (DeliveryPreferenceHelper.GetSafePlacePageEditMode(_deliveryPreferenceModel) == SafePlacePageEditMode.Update)
            {
                TealiumHelper.TrackEvent(Application,
                    TealiumViewType.DeliveryPreferencesUpdateSafeplace.DeleteSafeplaceEvent);
            }

            TealiumHelper.TrackView(Application,
                TealiumViewType.DeliveryPreferencesConfirmDeleteDialog);

            var dialog = new TooltipDialog(this,
                StringResource.delete_preference_,
                StringResource.this_will_remove_your_safeplace_);

            dialog.AddNegativeButton(this, StringResource.cancel, () =>
            {
                TealiumHelper.TrackEvent(Application,
                    TealiumViewType.DeliveryPreferencesConfirmDeleteDialog.CancelEvent);
            });

            dialog.AddPositiveButton(this, StringResource.continue_, DeleteDeliveryPreference);

            dialog.Show();
        }

        /// <summary>
        /// Tracks the terms link by edit mode, then shows the terms in a fragment under the tag
        /// "DeliveryPreferenceBottomSheetDialog".
        /// </summary>
        private void ShowSafeplaceTermsAndConditions()
        {
            if (DeliveryPreferenceHelper.GetSafePlacePageEditMode(_deliveryPreferenceModel) == SafePlacePageEditMode.OptOut)
            {
                TealiumHelper.TrackEvent(Application,
                    TealiumViewType.DeliveryPreferencesUpdateSafeplaceOptOut
                        .UseOfSafeplaceTermsAndConditionEvent);
            }
            else if (DeliveryPreferenceHelper.GetSafePlacePageEditMode(_deliveryPreferenceModel) == SafePlacePageEditMode.Update)
            {
                TealiumHelper.TrackEvent(Application,
                    TealiumViewType.DeliveryPreferencesUpdateSafeplace
                        .UseOfSafeplaceTermsAndConditionEvent);
            }
            else
            {
                TealiumHelper.TrackEvent(Application,
                    TealiumViewType.DeliveryPreferencesAddSafeplace
                        .UseOfSafeplaceTermsAndConditionEvent);
            }

            TealiumHelper.TrackView(Application,
                TealiumViewType.DeliveryPreferencesTermsAndConditions);

            var safeplaceTermsAndConditionsFragment =
                new MyAccountSafeplaceDeliveryPreferencesFragment();

            safeplaceTermsAndConditionsFragment.Show(SupportFragmentManager,
                "DeliveryPreferenceBottomSheetDialog");
        }
        /// <summary>
        /// Dismisses the keyboard and clears focus from the root, so the focused field loses focus
        /// and its focus handlers run.
        /// </summary>
        private void ClearFocus()
        {
            KeyboardHelper.DismissKeyboard(this);
            _ll_root_safeplace.ClearFocus();
        }

        /// <summary>
        /// Shows or hides the four sections. An empty value shows instructions and the delivery
        /// note, an opt-out value shows only the opt-out text, Other adds the description, and any
        /// other type shows instructions and the delivery note. The first test uses the argument,
        /// and the later tests read the picker text directly.
        /// </summary>
        private void SetVisibilityOfViewsBySafeplaceType(string safeplaceType)
        {
            if (string.IsNullOrWhiteSpace(safeplaceType))
            {
                _ll_safeplace_description.Visibility = ViewStates.Gone;
                _ll_safeplace_instructions.Visibility = ViewStates.Visible;
                _ll_opt_out.Visibility = ViewStates.Gone;
                _ll_we_will_deliver_your_parcels.Visibility = ViewStates.Visible;
            }
            else if (DeliveryPreferenceHelper.IsOptOut(_picker_safeplace?.Text))
            {
                _ll_safeplace_description.Visibility = ViewStates.Gone;
                _ll_safeplace_instructions.Visibility = ViewStates.Gone;
                _ll_opt_out.Visibility = ViewStates.Visible;
                _ll_we_will_deliver_your_parcels.Visibility = ViewStates.Gone;
            }
            else if (DeliveryPreferenceHelper.IsSafeplaceOther(_picker_safeplace?.Text))
            {
                _ll_safeplace_description.Visibility = ViewStates.Visible;
                _ll_safeplace_instructions.Visibility = ViewStates.Visible;
                _ll_opt_out.Visibility = ViewStates.Gone;
                _ll_we_will_deliver_your_parcels.Visibility = ViewStates.Visible;
            }
            else
            {
                _ll_safeplace_description.Visibility = ViewStates.Gone;
                _ll_safeplace_instructions.Visibility = ViewStates.Visible;
                _ll_opt_out.Visibility = ViewStates.Gone;
                _ll_we_will_deliver_your_parcels.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Showing sets the required-selection message and the prefix/postfix font size on the hint
        /// view, and hiding clears Error and shrinks that view to 0 px. Nothing changes if either
        /// view is missing.
        /// </summary>
        private void SetVisibilityOfSafeplaceTypeError(bool setVisible)
        {
            if (_text_input_layout_safeplace != null && _text_input_layout_safeplace_error != null)
            {
                if (setVisible)
                {
                    _text_input_layout_safeplace.Error = StringResource.please_select_the_required_information;
                    _text_input_layout_safeplace_error.SetTextSize(ComplexUnitType.Px, FontHelper.GetFontSize(this, FontSizeType.PrefixPostFix));
                }
                else
                {
                    _text_input_layout_safeplace.Error = null;
                    _text_input_layout_safeplace_error.SetTextSize(ComplexUnitType.Px, 0);
                }
            }
        }

        /// <summary>
        /// Same pattern as the type error, but with the enter-required-information message on the
        /// description layout.
        /// </summary>
        private void SetVisibilityOfSafeplaceDescriptionError(bool setVisible)
        {
            if (_text_input_layout_safeplace_description != null && _text_input_layout_safeplace_description_error != null)
            {
                if (setVisible)
                {
                    _text_input_layout_safeplace_description.Error = StringResource.please_enter_the_required_information;
                    _text_input_layout_safeplace_description_error.SetTextSize(ComplexUnitType.Px, FontHelper.GetFontSize(this, FontSizeType.PrefixPostFix));
                }
                else
                {
                    _text_input_layout_safeplace_description.Error = null;
                    _text_input_layout_safeplace_description_error.SetTextSize(ComplexUnitType.Px, 0);
                }
            }
        }

        /// <summary>
        /// Writes the length over the fixed 88 limit, for example "12/88"; if the text is null the
        /// length part is empty, giving "/88".
        /// </summary>
        private void UpdateSafeplaceDescriptionCharCount()
        {
            if (_text_view_safeplace_description_char_count != null)
            {
                FontHelper.SetStyle(this, _text_view_safeplace_description_char_count,
                    text: $"{outline_safeplace_description?.Input?.Text?.Length}/{88}",
                    fontSize: FontSizeType.Paragraph,
                    textColor: ColorHelper.PlaceholderHintGreyHexC1C6C8
                );
            }
        }
        /// <summary>
        /// Same as the description counter with the 250 limit, for example "40/250".
        /// </summary>
        private void UpdateSafeplaceInstructionsCharCount()
        {
            if (_text_view_safeplace_instructions_char_count != null)
            {
                FontHelper.SetStyle(this, _text_view_safeplace_instructions_char_count,
                    text: $"{_input_safeplace_instructions?.Input?.Text?.Length}/{250}",
                    fontSize: FontSizeType.Paragraph,
                    textColor: ColorHelper.PlaceholderHintGreyHexC1C6C8
                );
            }
        }

        /// <summary>
        /// Tracks the tooltip link by edit mode, then shows the what-is-a-safeplace dialog. Find
        /// out more tracks its event and opens the safeplace URL; OK only tracks.
        /// </summary>
        private void DisplaySafePlaceTooltip()
        {
            if (DeliveryPreferenceHelper.GetSafePlacePageEditMode(_deliveryPreferenceModel) == SafePlacePageEditMode.OptOut)
            {
                TealiumHelper.TrackEvent(Application,
                    TealiumViewType.DeliveryPreferencesUpdateSafeplaceOptOut
                        .ChooseYourSafeplaceEvent);
            }
            else if (DeliveryPreferenceHelper.GetSafePlacePageEditMode(_deliveryPreferenceModel) == SafePlacePageEditMode.Update)
            {
                TealiumHelper.TrackEvent(Application,
                    TealiumViewType.DeliveryPreferencesUpdateSafeplace
                        .ChooseYourSafeplaceEvent);
            }
            else
            {
                TealiumHelper.TrackEvent(Application,
                    TealiumViewType.DeliveryPreferencesAddSafeplace
                        .ChooseYourSafeplaceEvent);
            }

            TealiumHelper.TrackView(Application,
                TealiumViewType.DeliveryPreferencesValidSafeplaceDialog);

            var dialog = new TooltipDialog(this,
                StringResource.what_is_a_safeplace,
                StringResource.your_chosen_safeplace_should_,
                hasMultipleParagraphs: true);

            dialog.AddNegativeButton(this, StringResource.find_out_more, () =>
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.DeliveryPreferencesValidSafeplaceDialog.FindOutMoreEvent);

                LinkHelper.OpenUrl(this, UrlStringResource.safeplace);
            });

            dialog.AddPositiveButton(this, StringResource.ok, () =>
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.DeliveryPreferencesValidSafeplaceDialog.OkEvent);
            });

            dialog.Show();
        }
    }
}
