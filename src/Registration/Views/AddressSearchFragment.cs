/*
 * Drives an address step in which the user either searches by postcode or address text and picks a
 * result, or fills the address fields by hand. An activity-scoped view model of type T holds the
 * address state; every edited field is pushed into it, and one LiveData stream from it is observed
 * here and dispatched in OnChanged by payload type (result lists, API status, a chosen address,
 * validation requests). Visibility of the search results list, the manual fields and the
 * manual-entry link is switched by focus changes, search results and clicks, and in
 * forced-new-address mode the manual fields stay hidden until an address is picked from a search.
 * The host screen learns about outcomes only through the optional callbacks set by the
 * Set...Callback methods, which must be set before the events they report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.SwipeRefreshLayout.Widget;
using Java.Lang;
using Microsoft.Maui.ApplicationModel;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Network.HelperNetwork;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Registration;
using Library.SelveTor.Shared.LorviTra;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.General.Validators;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyRedelivery.Inflight;
using SelveTor.Droid.JourneyMyAccount.ViewModels;
using Google.Android.Material.TextField;
using SelveTor.Droid.RecycleView.Adapter;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.Registration.ViewModels;
using SelveTor.Droid.Registration.ViewModels.LiveDataModels;
using AddressHelper = Library.SelveTor.Shared.Registration.AddressHelper;
using RegistrationAddressSearchViewModel = SelveTor.Droid.Registration.ViewModels.RegistrationAddressSearchViewModel;
using SelveTor.Droid.General;

namespace SelveTor.Droid.Registration.Views
{
    /// <summary>
    /// Generic only so OnCreate can resolve the view model class from T; after that the instance is
    /// used through the IAdressSearchableViewModelContent interface, and ContinueClick still checks
    /// the concrete type.
    /// </summary>
    public class AddressSearchFragment<T> : Fragment, IObserver where T : IAdressSearchableViewModelContent
    {
        /// <summary>
        /// Null when the provider returns an object that is not an
        /// IAdressSearchableViewModelContent; OnCreateView then returns no view, so no other
        /// handler here is wired up.
        /// </summary>
        private IAdressSearchableViewModelContent viewModel;

        private AndroidX.RecyclerView.Widget.RecyclerView listViewAddressResults;
        private LinearLayout addressFieldsHolder;
        private ListItemAdapter addressResultsListAdapter;
        private Drawable clearTextDrawable;
        private TextInputLayout postcodeIntpuLayout;
        private CircularProgressDrawable circularProgressDrawable;

        private TextviewPrimary tv_chained_error;
        private TextviewPrimary manualEntryLink;
        private ButtonPrimary fakeContinueBtn;

        private MaterialAutoCompleteTextView countriesDropdown;

        // Main entry
        private MaterialTextInput postcodeEntry;

        // Address properties
        private MaterialTextInput flatName;
        private MaterialTextInput propertyName;
        private MaterialTextInput propertyNumber;
        private MaterialTextInput street;
        private MaterialTextInput city;
        private MaterialTextInput county;
        private MaterialTextInput postcode;

        private ChainedInputValidator chainedValidator;
        private InputValidator streetValidator;
        private InputValidator cityValidator;
        private InputValidator postcodeValidator;
        /// <summary>
        /// Host callbacks, all optional; each is invoked with the null-conditional operator, so an
        /// unset one is skipped without error.
        /// </summary>
        private Action<bool> continueCallback;
        private Action invalidFlatAndPropertyDetailsCallback;
        private Action<bool> saveAddressEventCallback;
        private Action<bool> enterAddressManuallyCallback;
        private Action addressSearchHasFocusCallback;
        private Action scrollToTopCallback;
        /// <summary>
        /// When true, the manual fields and the manual-entry link are kept hidden until a search
        /// result is selected, so the user must pick a new address from the search.
        /// </summary>
        private readonly bool _forceSelectNewAddress;
        /// <summary>
        /// Set in OnChanged only for an address that arrives while the search box still holds text,
        /// which is what lets SetAddressFieldsHolderVisible show the fields in forced mode.
        /// </summary>
        private bool _hasSelectedNewAddress;
        /// <summary>
        /// Shared by every address field except street, so the edit warning appears once across all
        /// of them until a newly selected address resets it.
        /// </summary>
        private bool _hasShownAddressChangeWarning;
        /// <summary>
        /// Street keeps its own flag and is never reset, so its warning appears at most once per
        /// fragment instance.
        /// </summary>
        private bool _hasShownStreetChangeWarning;

        private Action closeEditAddressDialogCallback;
        
        /// <summary>
        /// The values are the display texts shown in the dropdown; lookups here match on the value,
        /// not the key.
        /// </summary>
        private Dictionary<string, string> Countries = AddressHelper.GetCountries();
        /// <summary>
        /// Registration flows skip both edit-address warning dialogs.
        /// </summary>
        private bool isRegistration;

        /// <summary>
        /// Both flags are fixed for the fragment's life; isRegistration only gates the warning
        /// dialogs.
        /// </summary>
        public AddressSearchFragment(bool forceSelectNewAddress = false, bool isRegistration = false)
        {
            _forceSelectNewAddress = forceSelectNewAddress;
            this.isRegistration = isRegistration;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Keyed on the activity, so the same view model instance is shared with the activity
            // and any other fragment that asks for T there.
            viewModel = new ViewModelProvider(RequireActivity()).Get(Java.Lang.Class.FromType(typeof(T))) as IAdressSearchableViewModelContent;
            // This fragment is both the lifecycle owner and the observer, so OnChanged stops
            // receiving updates when the fragment's lifecycle is destroyed.
            viewModel?.Content.GetAddressData().Observe(this, this);
        }

        /// <summary>
        /// Builds and wires the whole screen: labels, the search box, the results list, seven
        /// address fields bound one-way into the view model, the validators, the country dropdown
        /// and both buttons. Order matters at the end: the dropdown's initial selection clears the
        /// fields, and only then is any current address copied back in.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (viewModel == null)
            {
                return null;
            }

            // Inflated with no parent, so layout params from a container are not applied to the
            // root.
            var view = inflater.Inflate(Resource.Layout.address_search, null);

            circularProgressDrawable = new CircularProgressDrawable(Activity);
            circularProgressDrawable.SetStyle(CircularProgressDrawable.Default);
            circularProgressDrawable.SetColorSchemeColors(new[]
                {(int) ColorHelper.RedHexD40918});

            tv_chained_error = view.FindViewById<TextviewPrimary>(Resource.Id.tv_chained_error);
            FontHelper.SetStyle(view.Context, tv_chained_error, string.Empty, FontSizeType.Medium,
                Library.SelveTor.Portable.Enums.FontFaceType.Normal, ColorHelper.DarkRedHexD31820);

            var addressHeader = view.FindViewById<TextviewPrimary>(Resource.Id.DeliveryAddressPageHeader);
            FontHelper.SetStyle(view.Context, addressHeader, StringResource.address, FontSizeType.Medium,
                Library.SelveTor.Portable.Enums.FontFaceType.Normal,
                ColorHelper.BlackHex2A2A2D);

            var addressAction = view.FindViewById<TextviewPrimary>(Resource.Id.DeliveryAddressPageActionText);
            FontHelper.SetStyle(view.Context, addressAction, StringResource.start_typing_postcode_or_address,
                FontSizeType.Normal,
                Library.SelveTor.Portable.Enums.FontFaceType.Normal, ColorHelper.RMGreyHex404044);

            postcodeIntpuLayout = view.FindViewById<TextInputLayout>(Resource.Id.txt_lp_deliveryAddress_address);
            // Kept so UpdateSpinner can swap the end icon back after showing the progress spinner.
            clearTextDrawable = postcodeIntpuLayout.EndIconDrawable;

            manualEntryLink = view.FindViewById<TextviewPrimary>(Resource.Id.tv_registration_address_manualEntry);
            manualEntryLink.SetTextLink(StringResource.enter_address_manually, ColorHelper.RedHexD40918,
                ColorHelper.WarmRedHexB70D12,
                OnManualEntryClick);

            fakeContinueBtn = view.FindViewById<ButtonPrimary>(Resource.Id.btn_registration_address_search_fake);
            fakeContinueBtn.Text = viewModel.Content.ConfirmationButtonText;
            fakeContinueBtn.Click += FakeContinueClick;

            // No focus callback is passed for the search box; its focus handling comes from
            // AddressInputFocusChange instead.
            postcodeEntry = new MaterialTextInput(
                postcodeIntpuLayout,
                view.FindViewById<TextInputEditText>(Resource.Id.tie_lp_deliveryAddress_address),
                null);
            postcodeEntry.SetMaxLength(128);
            postcodeEntry.SetInputAllCaps();
            postcodeEntry.SetKeyboardAllCaps();
            // Property changes drive the search (EditFieldPropertyChanged), while raw text changes
            // clear the error and may re-show the fields (Input_TextChanged).
            postcodeEntry.PropertyChanged += EditFieldPropertyChanged;
            postcodeEntry.Input.FocusChange += AddressInputFocusChange;
            postcodeEntry.Input.TextChanged += Input_TextChanged;
            postcodeEntry.SetCursorColor(ColorHelper.RedHexD40918);
            addressFieldsHolder = view.FindViewById<LinearLayout>(Resource.Id.ll_registration_result_holder);
            // The adapter calls OnAdressItemSelectedAsync with the tapped row.
            addressResultsListAdapter = new ListItemAdapter(OnAdressItemSelectedAsync);
            listViewAddressResults =
                view.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id
                    .rv_RegistrationAddressSearch_address);
            var linearLayoutManager = new LinearLayoutManager(Activity);
            listViewAddressResults.AddItemDecoration(new DividerItemDecoration(Activity,
                LinearLayoutManager.Vertical));
            listViewAddressResults.SetLayoutManager(linearLayoutManager);
            listViewAddressResults.SetAdapter(addressResultsListAdapter);


            // Manual entry fields
            var requiredFieldsLabel = view.FindViewById<TextviewPrimary>(Resource.Id.tv_registration_feature_title);
            FontHelper.SetStyle(view.Context, requiredFieldsLabel, string.Empty, FontSizeType.Medium,
                Library.SelveTor.Portable.Enums.FontFaceType.Normal, ColorHelper.BlackHex2A2A2D);
            // Required labels get a red asterisk prefix; county, flat name, property name and
            // property number labels are set as plain text.
            requiredFieldsLabel.TextFormatted = MyAccountHelper.PrefixAsteriskString(StringResource.required_fields, ColorHelper.RedHexD40918);

            var countryLabel = view.FindViewById<TextviewPrimary>(Resource.Id.tv_lp_deliveryAddress_country);
            FontHelper.SetStyle(view.Context, countryLabel, string.Empty, FontSizeType.Medium,
                Library.SelveTor.Portable.Enums.FontFaceType.Normal, ColorHelper.BlackHex2A2A2D);
            countryLabel.TextFormatted = MyAccountHelper.PrefixAsteriskString(StringResource.country, ColorHelper.RedHexD40918);

            var newAddressSubheader =
                view.FindViewById<TextviewPrimary>(Resource.Id.tv_registration_addressSearch_errorMessage);
            FontHelper.SetStyle(view.Context, newAddressSubheader, string.Empty,
                FontSizeType.Medium,
                Library.SelveTor.Portable.Enums.FontFaceType.Normal, ColorHelper.BlackHex2A2A2D);
            newAddressSubheader.TextFormatted = MyAccountHelper.PrefixAsteriskString(StringResource.flat_name_property_name_property_number, ColorHelper.RedHexD40918);

            var warningLabel = view.FindViewById<TextviewPrimary>(Resource.Id.tv_registration_addressSearch_warning);
            FontHelper.SetStyle(view.Context, warningLabel, StringResource.at_least_one_field_required,
                FontSizeType.Normal,
                Library.SelveTor.Portable.Enums.FontFaceType.Italic, ColorHelper.RMGreyHex404044);

            var flatNameLabel = view.FindViewById<TextviewPrimary>(Resource.Id.tv_registration_address_field_body_1);
            FontHelper.SetStyle(view.Context, flatNameLabel, StringResource.flat_name, FontSizeType.Medium,
                Library.SelveTor.Portable.Enums.FontFaceType.Normal, ColorHelper.BlackHex2A2A2D);

            var propertyNameLabel = view.FindViewById<TextviewPrimary>(Resource.Id.tv_registration_address_field_body_2);
            FontHelper.SetStyle(view.Context, propertyNameLabel, StringResource.property_name, FontSizeType.Medium,
                Library.SelveTor.Portable.Enums.FontFaceType.Normal, ColorHelper.BlackHex2A2A2D);

            var propertyNumberLabel = view.FindViewById<TextviewPrimary>(Resource.Id.tv_registration_address_field_body_3);
            FontHelper.SetStyle(view.Context, propertyNumberLabel, StringResource.property_number, FontSizeType.Medium,
                Library.SelveTor.Portable.Enums.FontFaceType.Normal, ColorHelper.BlackHex2A2A2D);

            var streetLabel = view.FindViewById<TextviewPrimary>(Resource.Id.tv_lp_deliveryAddress_street);
            FontHelper.SetStyle(view.Context, streetLabel, string.Empty, FontSizeType.Medium,
                Library.SelveTor.Portable.Enums.FontFaceType.Normal, ColorHelper.BlackHex2A2A2D);
            streetLabel.TextFormatted = MyAccountHelper.PrefixAsteriskString(StringResource.street, ColorHelper.RedHexD40918);

            var cityLabel = view.FindViewById<TextviewPrimary>(Resource.Id.tv_lp_deliveryAddress_city);
            FontHelper.SetStyle(view.Context, cityLabel, string.Empty, FontSizeType.Medium,
                Library.SelveTor.Portable.Enums.FontFaceType.Normal, ColorHelper.BlackHex2A2A2D);
            cityLabel.TextFormatted = MyAccountHelper.PrefixAsteriskString(StringResource.city_or_town, ColorHelper.RedHexD40918);

            var countyLabel = view.FindViewById<TextviewPrimary>(Resource.Id.tv_lp_deliveryAddress_county);
            FontHelper.SetStyle(view.Context, countyLabel, StringResource.county, FontSizeType.Medium,
                Library.SelveTor.Portable.Enums.FontFaceType.Normal, ColorHelper.BlackHex2A2A2D);

            var postcodeLabel = view.FindViewById<TextviewPrimary>(Resource.Id.tv_lp_deliveryAddress_postcode);
            FontHelper.SetStyle(view.Context, postcodeLabel, string.Empty, FontSizeType.Medium,
                Library.SelveTor.Portable.Enums.FontFaceType.Normal, ColorHelper.BlackHex2A2A2D);
            postcodeLabel.TextFormatted = MyAccountHelper.PrefixAsteriskString(StringResource.postcode, ColorHelper.RedHexD40918);


            //Chained validation
            chainedValidator = new ChainedInputValidator();

            // Each manual field gets the shared focus callback that may show the one-time edit
            // warning, and copies its value into the view model on every property change.
            flatName = new MaterialTextInput(
                view.FindViewById<TextInputLayout>(Resource.Id.txt_lp_deliveryAddress_flatName),
                view.FindViewById<TextInputEditText>(Resource.Id.tie_lp_deliveryAddress_flatName),
                () =>
                {
                    OnAddressTextFieldHasFocus(flatName.Input);
                });
            flatName.SetMaxLength(128);
            flatName.SetKeyboardFirstCap();
            flatName.PropertyChanged += (c, e) =>
            {
                viewModel.Content.SetFlatName(flatName.Value);
            };
            // Flat name, property name and property number form one chained group; only the last
            // carries readable text, the other two a single space, and the group's error is shown
            // in tv_chained_error rather than under each field.
            chainedValidator.AddInput(flatName, new StringNotEmptyValidator(), " ");
            flatName.SetCursorColor(ColorHelper.RedHexD40918);

            propertyName = new MaterialTextInput(
                view.FindViewById<TextInputLayout>(Resource.Id.txt_lp_deliveryAddress_propertyName),
                view.FindViewById<TextInputEditText>(Resource.Id.tie_lp_deliveryAddress_propertyName),
                () =>
                {
                    OnAddressTextFieldHasFocus(propertyName.Input);
                });
            propertyName.SetMaxLength(128);
            propertyName.SetKeyboardFirstCap();
            propertyName.PropertyChanged += (c, e) =>
            {
                viewModel.Content.SetNewPropertyName(propertyName.Value);
            };
            chainedValidator.AddInput(propertyName, new StringNotEmptyValidator(), " ");
            propertyName.SetCursorColor(ColorHelper.RedHexD40918);

            propertyNumber = new MaterialTextInput(
                view.FindViewById<TextInputLayout>(Resource.Id.txt_lp_deliveryAddress_propertyNumber),
                view.FindViewById<TextInputEditText>(Resource.Id.tie_lp_deliveryAddress_propertyNumber),
                () =>
                {
                    OnAddressTextFieldHasFocus(propertyNumber.Input);
                });
            propertyNumber.SetMaxLength(128);
            propertyNumber.SetKeyboardAphaNumeric();
            propertyNumber.PropertyChanged += (c, e) =>
            {
                viewModel.Content.SetPropertyNumber(propertyNumber.Value);
            };
            chainedValidator.AddInput(propertyNumber, new StringNotEmptyValidator(), "Please enter at least one");

            // Subscribed after all three inputs are added to the chain.
            chainedValidator.OnErrorMessageChanged += OnChainedItemsErrorMessageChanged;
            propertyNumber.SetCursorColor(ColorHelper.RedHexD40918);

            // Other fields
            streetValidator = new InputValidator();
            // Street uses OnStreetTextFieldHasFocus instead of the shared focus callback, so it
            // has its own warning rule.
            street = new MaterialTextInput(view.FindViewById<TextInputLayout>(Resource.Id.txt_lp_deliveryAddress_street),
                view.FindViewById<TextInputEditText>(Resource.Id.tie_lp_deliveryAddress_street),
                OnStreetTextFieldHasFocus);
            street.SetMaxLength(128);
            street.SetKeyboardFirstCap();
            street.PropertyChanged += (c, e) =>
            {
                viewModel.Content.SetStreet(street.Value);
            };
            streetValidator.AddInput(street,
                new StringNotEmptyValidator(StringResource.please_enter_the_required_information));
            street.SetCursorColor(ColorHelper.RedHexD40918);

            cityValidator = new InputValidator();
            city = new MaterialTextInput(view.FindViewById<TextInputLayout>(Resource.Id.txt_lp_deliveryAddress_city),
                view.FindViewById<TextInputEditText>(Resource.Id.tie_lp_deliveryAddress_city),
                () =>
                {
                    OnAddressTextFieldHasFocus(city.Input);
                });
            city.SetMaxLength(128);
            city.SetKeyboardFirstCap();
            city.PropertyChanged += (c, e) =>
            {
                viewModel.Content.SetCity(city.Value);
            };
            cityValidator.AddInput(city,
                new StringNotEmptyValidator(StringResource.please_enter_the_required_information));
            city.SetCursorColor(ColorHelper.RedHexD40918);

            // County has no validator, so it is the only optional text field; ValidateForm never
            // checks it.
            county = new MaterialTextInput(view.FindViewById<TextInputLayout>(Resource.Id.txt_lp_deliveryAddress_county),
                view.FindViewById<TextInputEditText>(Resource.Id.tie_lp_deliveryAddress_county),
                () =>
                {
                    OnAddressTextFieldHasFocus(county.Input);
                });
            county.SetMaxLength(128);
            county.SetKeyboardFirstCap();
            county.PropertyChanged += (c, e) =>
            {
                viewModel.Content.SetCounty(county.Value);
            };
            county.SetCursorColor(ColorHelper.RedHexD40918);

            postcodeValidator = new InputValidator();
            postcode = new MaterialTextInput(
                view.FindViewById<TextInputLayout>(Resource.Id.txt_lp_deliveryAddress_postcode),
                view.FindViewById<TextInputEditText>(Resource.Id.tie_lp_deliveryAddress_postcode),
                () =>
                {
                    OnAddressTextFieldHasFocus(postcode.Input);
                });
            postcode.SetMaxLength(128);
            postcode.SetInputAllCaps();
            postcode.SetKeyboardAllCaps();
            postcode.PropertyChanged += (c, e) =>
            {
                viewModel.Content.SetPostCode(postcode.Value);
            };
            // Validators run in list order: empty input gets the required message, non-empty input
            // that fails the pattern gets the invalid-postcode message.
            postcodeValidator.AddInput(postcode,
                new List<Validator<string>>
                {
                    new StringNotEmptyValidator(StringResource.please_enter_the_required_information),
                    new RegexMatchValidator(
                        "^[A-Z]([0-9]|[0-9][0-9]|[0-9][A-Z]|[A-Z][0-9]|[A-Z][0-9][0-9A-Z])\\s?[0-9][A-BD-HJLNP-UW-Z][A-BD-HJLNP-UW-Z]$",
                        StringResource.please_provide_a_valid_postcode_)
                });
            postcode.SetCursorColor(ColorHelper.RedHexD40918);

            countriesDropdown = view.FindViewById<MaterialAutoCompleteTextView>(Resource.Id.country);
            // No input type and no key listener make the dropdown selectable only; typing cannot
            // change it.
            countriesDropdown.InputType = InputTypes.Null;
            countriesDropdown.KeyListener = null;
            var adapter = new DropDownListAdapter(Activity, Resource.Layout.deliveryAddress_country, Countries.Values.ToArray());
            countriesDropdown.Adapter = adapter;
            // Subscribed before the initial SetText so that the first selection already clears the
            // fields and stores the first country in the view model.
            countriesDropdown.TextChanged += CountriesDropdown_TextChanged;
            // Passing false suppresses filtering of the dropdown list, but the text change still
            // fires CountriesDropdown_TextChanged.
            countriesDropdown.SetText(adapter.GetItem(0), false);

            var continueButton = view.FindViewById<ButtonPrimary>(Resource.Id.btn_registration_address_search);
            continueButton.Text = viewModel.Content.ConfirmationButtonText;
            continueButton.Click += ContinueClick;

            // Runs after the dropdown's initial selection has cleared the fields, so a saved
            // address survives; PopulateAddressFields also sets the country first for the same
            // reason.
            if (viewModel.Content.CurrentAddress != null)
            {
                // Show address
                SetAddressFieldsHolderVisible();
                fakeContinueBtn.Visibility = ViewStates.Gone;
                PopulateAddressFields(viewModel.Content.CurrentAddress);
            }

            // In forced mode with an empty search box, the keyboard is raised on the search box
            // after a delay of 500 through DelayHelper instead of while the view is still being
            // built.
            if (_forceSelectNewAddress)
            {
                if (string.Equals(postcodeEntry?.Input?.Text, string.Empty, StringComparison.Ordinal))
                {

                      DelayHelper.Delay(500, () =>
                        {
                            (this.Context?.GetSystemService(Android.Content.Context.InputMethodService) as InputMethodManager)
                                ?.ShowSoftInput(postcodeEntry?.Input, 0);
                        });

                    
                }
            }



            return view;
        }

        /// <summary>
        /// Shows the street warning only when street holds exactly "-" and it has not been shown
        /// yet. The flag is set even when the global setting is off or this is registration, so the
        /// check never repeats. After a delay of 1000 the dialog appears, and its OK button reopens
        /// the keyboard on the street field.
        /// </summary>
        private void OnStreetTextFieldHasFocus()
        {
            if(!string.IsNullOrWhiteSpace(street?.Input?.Text))
            {
                if (string.Equals(street?.Input?.Text, "-", StringComparison.OrdinalIgnoreCase) && !_hasShownStreetChangeWarning)
                {
                    if (LorviTraGeneralSettingsManager.Instance.ShowDeliveryPreferencesMenuOption && !isRegistration)
                    {
                        DelayHelper.Delay(1000, () =>
                        {
                            var dialog = new TooltipDialog(Activity, StringResource.editing_address,
                                StringResource.editing_street_name, null, null, false, false);
                            dialog.AddPositiveButton(Activity, StringResource.ok, () =>
                            {
                                KeyboardHelper.Show(Activity, street.Input);
                            });
                            dialog.Show();
                        });
                    }

                    _hasShownStreetChangeWarning = true;
                }
            }
        }

        /// <summary>
        /// Any edit clears the search box error. Once the text drops under 3 characters while a
        /// current address exists, the fields return and the manual link is hidden; for example
        /// deleting "SW1" back to "SW" restores the saved address view.
        /// </summary>
        private void Input_TextChanged(object sender, TextChangedEventArgs e)
        {
            postcodeEntry.SetValid();
            if(postcodeEntry.Value.Length < 3 && viewModel.Content.CurrentAddress != null)
            {
                SetAddressFieldsHolderVisible();
                manualEntryLink.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Fires on every country selection, including the initial one, and clears every manual
        /// field first. The chosen text is looked up among the dictionary values; the default pair
        /// from FirstOrDefault has a null value, so text not in the list is not stored.
        /// </summary>
        private void CountriesDropdown_TextChanged(object sender, TextChangedEventArgs e)
        {
            ClearFields();

            var value = Countries?.Where(x => x.Value.Equals(e.Text.ToString()))
                .FirstOrDefault().Value;

            if (value != null)
            {
                viewModel.Content.SetCountry(value);
            }
        }

        /// <summary>
        /// Setting Text fires each field's change handlers, so the view model receives the emptied
        /// values as well.
        /// </summary>
        private void ClearFields()
        {
            flatName.Input.Text = "";
            propertyName.Input.Text = "";
            propertyNumber.Input.Text = "";
            street.Input.Text = "";
            city.Input.Text = "";
            county.Input.Text = "";
            postcode.Input.Text = "";
        }

        /// <summary>
        /// The callback gets true when the search box is empty, so the host can tell a manual entry
        /// started without any search text. The search box error is cleared, the fields replace the
        /// results list and the link, and focus moves to the country dropdown after the keyboard is
        /// hidden.
        /// </summary>
        private void OnManualEntryClick()
        {
            enterAddressManuallyCallback?.Invoke(string.IsNullOrEmpty(postcodeEntry.Input.Text));
            postcodeEntry.SetValid();
            SetAddressFieldsHolderVisible();
            fakeContinueBtn.Visibility = ViewStates.Gone;
            listViewAddressResults.Visibility = ViewStates.Gone;
            manualEntryLink.Visibility = ViewStates.Gone;
            CloseKeyboard();
            countriesDropdown.RequestFocus();
        }

        // This button exists to block input when the postcode search is disabled but the manual entry link hasn't appeared yet
        private void FakeContinueClick(object sender, EventArgs e)
        {
            // Acts only on an empty search box; with any text the click does nothing and the
            // callback is not invoked.
            if (string.IsNullOrEmpty(postcodeEntry.Input.Text))
            {
                postcodeEntry.SetInvalid(StringResource.please_enter_the_required_information);
                continueCallback?.Invoke(false);
            }
        }

        /// <summary>
        /// Asks the view model to save. For the two view model types checked here it also passes a
        /// handler that shows the unserviced-postcode dialog. Afterwards the host is told whether
        /// the flat/property group is invalid, using whatever state the last validation left.
        /// </summary>
        private void ContinueClick(object sender, EventArgs e)
        {
            var isLoggedInAccount = false;

            // Covers both the registration search and the account edit view models.
            if(viewModel is RegistrationAddressSearchViewModel || viewModel is AddressSearchAccountViewModel)
            {
                isLoggedInAccount = true;
            }

            if (isLoggedInAccount)
            {
                viewModel.Content.OnTrySave(
                       () =>
                       {
                           // The handler is marshalled to the main thread because it builds and
                           // shows a dialog, which must run on the UI thread.
                           MainThread.BeginInvokeOnMainThread(() =>
                           {
                               TooltipDialog dialog = new TooltipDialog(Activity, StringResource.unserviced_postcode, StringResource.sorry_selvetor_doesnt_operate_, null, null, false, false);
                               // Dismisses the dialog and scrolls the host to the top so another
                               // address can be entered.
                               dialog.AddPositiveButton(Activity, StringResource.enter_a_different_address,
                                   () =>
                                   {
                                       dialog?.Dismiss();
                                       scrollToTopCallback?.Invoke();
                                   });

                               // Only the account edit flow gets a Cancel button, which also
                               // closes the surrounding edit-address dialog.
                               if (viewModel is AddressSearchAccountViewModel)
                               {
                                   dialog.AddNegativeButton(Activity, StringResource.cancel,
                                       () =>
                                       {
                                           dialog?.Dismiss();
                                           closeEditAddressDialogCallback?.Invoke();
                                       });
                               }

                               dialog.Show();
                           });
                       });
            }
            else
            {
                viewModel.Content.OnTrySave();
            }

            if (chainedValidator != null)
            {
                // Passes true when the chained group is invalid; IsValid reflects the most recent
                // ValidateForm run.
                saveAddressEventCallback?.Invoke(!chainedValidator.IsValid);
            }
             
        }

        /// <summary>
        /// Receives the chained group's combined message; null or empty hides the label, anything
        /// else shows it.
        /// </summary>
        private void OnChainedItemsErrorMessageChanged(object sender, string error)
        {
            if (string.IsNullOrEmpty(error))
            {
                tv_chained_error.Visibility = ViewStates.Gone;
                return;
            }

            tv_chained_error.Visibility = ViewStates.Visible;
            tv_chained_error.Text = error;
        }

        /// <summary>
        /// Gaining focus notifies the host. With focus and no current address the results list and
        /// manual link replace the fields; losing focus, or focusing while an address exists, shows
        /// the fields again and hides the list.
        /// </summary>
        private void AddressInputFocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (e.HasFocus)
            {
                addressSearchHasFocusCallback?.Invoke();
            }

            if (e.HasFocus && viewModel.Content.CurrentAddress == null)
            {
                addressFieldsHolder.Visibility = ViewStates.Gone;
                listViewAddressResults.Visibility = ViewStates.Visible;
                SetManualEntryLinkVisible();
            }
            else
            {
                SetAddressFieldsHolderVisible();
                listViewAddressResults.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Any exception, for example when the fragment is detached and Context or View is null, is
        /// reported through the analytics helper instead of being thrown.
        /// </summary>
        private void CloseKeyboard()
        {
            try
            {
                var inputManager = (InputMethodManager)Context.GetSystemService(Android.Content.Context.InputMethodService);
                inputManager.HideSoftInputFromWindow(View.WindowToken, HideSoftInputFlags.None);
            }
            catch (System.Exception ex)
            {
                SentryAnalyticsHelper.TrackException(GetType(), ex, nameof(CloseKeyboard));
            }
        }

        /// <summary>
        /// Hands the tapped row straight to the view model; this fragment does nothing else with
        /// the selection.
        /// </summary>
        private Task OnAdressItemSelectedAsync(AddressListItemModel selectedAddress)
        {
            return viewModel.Content.SingleSelectedAsync(selectedAddress);
        }

        /// <summary>
        /// Switches from search mode to showing one address: list and link hidden, search text and
        /// results cleared, keyboard closed, then the fields filled.
        /// </summary>
        private void UpdateAddressFields(AddressDetails address)
        {
            SetAddressFieldsHolderVisible();
            listViewAddressResults.Visibility = ViewStates.Gone;
            manualEntryLink.Visibility = ViewStates.Gone;
            // Clearing the search text fires Input_TextChanged and the search handlers, so
            // OnChanged must read the search text before calling this method.
            postcodeEntry.Input.Text = "";
            postcodeEntry.Input.ClearFocus();
            addressResultsListAdapter.ClearData();
            CloseKeyboard();
            PopulateAddressFields(address);
        }

        /// <summary>
        /// Shows the general edit warning once, after a delay of 1000, and on OK reopens the
        /// keyboard on the field that took focus. The flag is set even when the dialog is skipped,
        /// so skipped cases also count as shown.
        /// </summary>
        private void OnAddressTextFieldHasFocus(EditText et)
        {
            if (!_hasShownAddressChangeWarning)
            {
                if (LorviTraGeneralSettingsManager.Instance.ShowDeliveryPreferencesMenuOption && !isRegistration)
                {
                    DelayHelper.Delay(1000, () =>
                    {
                        var dialog = new TooltipDialog(Activity, StringResource.editing_address,
                            StringResource.editing_this_address_will_, null, null, false, false);
                        dialog.AddPositiveButton(Activity, StringResource.ok, () =>
                        {
                            KeyboardHelper.Show(Activity, et);
                        });
                        dialog.Show();
                    });
                }

                _hasShownAddressChangeWarning = true;
            }
        }

        /// <summary>
        /// In forced mode the fields stay hidden until a search result has been selected; otherwise
        /// they are always shown.
        /// </summary>
        private void SetAddressFieldsHolderVisible()
        {
            if (_forceSelectNewAddress && !_hasSelectedNewAddress)
            {
                addressFieldsHolder.Visibility = ViewStates.Gone;
            }
            else
            {
                addressFieldsHolder.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// In forced mode the manual-entry link is never shown, so a search selection is the only
        /// way forward.
        /// </summary>
        private void SetManualEntryLinkVisible()
        {
            if (_forceSelectNewAddress)
            {
                manualEntryLink.Visibility = ViewStates.Gone;
            }
            else
            {
                manualEntryLink.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// The country is set first because changing the dropdown text clears every field; setting
        /// it last would wipe the values written below. Each field's Text change is also pushed
        /// into the view model by its handlers.
        /// </summary>
        private void PopulateAddressFields(AddressDetails address)
        {

            if (!string.IsNullOrEmpty(address.Country))
            {
                var content = Countries?.Where(x => x.Value.Equals(address.Country))
                    .FirstOrDefault().Value;
                countriesDropdown.SetText(content, false);
            }
            flatName.Input.Text = address.FlatName;
            propertyName.Input.Text = address.PropertyName;
            propertyNumber.Input.Text = address.PropertyNumber;
            street.Input.Text = address.Street;
            city.Input.Text = address.City;
            county.Input.Text = address.County;
            postcode.Input.Text = address.PostCode;
        }

        /// <summary>
        /// Ongoing swaps the end icon to the spinner and starts it; Success and every other status
        /// stop it and restore the saved clear icon.
        /// </summary>
        private void UpdateSpinner(ApiCallStatus apiCallStatus)
        {
            switch (apiCallStatus)
            {
                case ApiCallStatus.Ongoing:
                    postcodeIntpuLayout.EndIconDrawable = circularProgressDrawable;
                    circularProgressDrawable.Start();
                    break;
                case ApiCallStatus.Success:
                    circularProgressDrawable.Stop();
                    postcodeIntpuLayout.EndIconDrawable = clearTextDrawable;
                    break;
                default:
                    circularProgressDrawable.Stop();
                    postcodeIntpuLayout.EndIconDrawable = clearTextDrawable;
                    break;
            }
        }

        /// <summary>
        /// Searching starts at 3 characters: "SW" clears the results and returns, while "SW1"
        /// starts the spinner and asks the view model to search. The spinner is stopped later by an
        /// API status update through OnChanged.
        /// </summary>
        private async void EditFieldPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is MaterialTextInput par)
            {
                if (string.IsNullOrEmpty(par.Value) || par.Value.Count() < 3)
                {
                    addressResultsListAdapter.ClearData();
                    return;
                }
                postcodeIntpuLayout.EndIconDrawable = circularProgressDrawable;
                circularProgressDrawable.Start();
                await viewModel.Content.SearchTextChangedAsync(par.Value);
            }
        }

        /// <summary>
        /// All four validators run without short-circuiting, so each invalid field shows its own
        /// error. The form is valid only if all four pass, and an invalid flat/property group also
        /// notifies the host.
        /// </summary>
        private void ValidateForm()
        {
            chainedValidator.Validate();
            streetValidator.Validate();
            cityValidator.Validate();
            postcodeValidator.Validate();

            viewModel.Content.SetFormValid(chainedValidator.IsValid && streetValidator.IsValid &&
                                           cityValidator.IsValid && postcodeValidator.IsValid);

            if (!chainedValidator.IsValid)
            {
                invalidFlatAndPropertyDetailsCallback?.Invoke();
            }
        }

        /// <summary>
        /// Dispatches LiveData payloads by type; each check is independent, so the handling of one
        /// payload does not skip the others.
        /// </summary>
        public void OnChanged(Java.Lang.Object p0)
        {
            if (p0 is MultipleAddressesLiveData data)
            {
                // Replaces the list with the new results, passing the current search text, then
                // shows the list and hides the fields.
                addressResultsListAdapter?.UpdateModelList(data.Addresses, postcodeEntry?.Value);
                fakeContinueBtn.Visibility = ViewStates.Gone;
                addressFieldsHolder.Visibility = ViewStates.Gone;
                listViewAddressResults.Visibility = ViewStates.Visible;
                SetManualEntryLinkVisible();
            }

            if (p0 is ApiStatusLiveData apiStatusLiveData)
            {
                UpdateSpinner(apiStatusLiveData.ApiStatus);
            }

            if (p0 is AddressDetails data1)
            {
                // The selection counts as a new address only while the search box still holds
                // text, which must be checked before UpdateAddressFields clears it; it also
                // re-arms the edit warning for the new address.
                if (_forceSelectNewAddress)
                {
                    if (postcodeEntry?.Input?.Text?.Length > 0)
                    {
                        _hasSelectedNewAddress = true;
                        _hasShownAddressChangeWarning = false;
                    }
                }

                UpdateAddressFields(data1);

                if (viewModel?.Content?.NewAddress != null)
                {
                    // Copies the delivered address's Dps values and coordinates onto the view
                    // model's new address, if one exists.
                    viewModel.Content.SetNewAddressDpsFields(data1.Dps, data1.DpsFlag, data1.Latitude, data1.Longitude);
                }

                if (viewModel?.Content?.NewAddress != null)
                {
                    // A new address without a display name gets "Default".
                    if (viewModel?.Content?.NewAddress.DisplayName == null)
                    {
                        viewModel?.Content?.SetDisplayName("Default");
                    }
                }
            }

            // Validation runs only when the request's flag is true.
            if (p0 is FormValidationRequestLiveData vfRequest && vfRequest.ValidateForm)
            {
                ValidateForm();
            }
        }

        /// <summary>
        /// The callback receives false when the fallback continue button is pressed with an empty
        /// search box.
        /// </summary>
        public void SetContinueCallback(Action<bool> callback)
        {
            continueCallback = callback;
        }

        /// <summary>
        /// The callback receives true when manual entry starts with an empty search box.
        /// </summary>
        public void SetEnterAddressManuallyCallback(Action<bool> callback)
        {
            enterAddressManuallyCallback = callback;
        }

        public void SetInvalidFlatAndPropertyDetailsCallback(Action callback)
        {
            invalidFlatAndPropertyDetailsCallback = callback;
        }

        /// <summary>
        /// The callback receives true when the flat/property group was invalid at the time Continue
        /// was pressed.
        /// </summary>
        public void SetSaveAddressCallback(Action<bool> callback)
        {
            saveAddressEventCallback = callback;
        }

        public void SetAddressSearchHasFocusCallback(Action callback)
        {
            addressSearchHasFocusCallback = callback;
        }

        public void SetCloseEditAddressDialogCallBack(Action callback)
        {
            closeEditAddressDialogCallback = callback;
        }

        public void SetScrollToTopCallback(Action callback)
        {
            scrollToTopCallback = callback;
        }
    }
}
