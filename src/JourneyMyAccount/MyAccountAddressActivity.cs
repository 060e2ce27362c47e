/*
 * Shows the user's saved addresses and their delivery preferences, lets the user edit an address
 * in a bottom sheet, and lets them extend preferences that are about to expire. OnCreate builds
 * the views and then awaits GetUserAddressAsync, which loads the addresses and then calls
 * GetDeliveryPreferenceAsync; that method merges the server's preferences into a fixed template
 * list through SetDeliveryPreferences before filling the second list. Address edits come back as
 * LiveData from AddressSearchAccountViewModel to OnChanged, which calls SaveNewAddressAsync; that
 * saves the address and reloads the preferences. Tapping a preference opens a safeplace or
 * accessibility screen with request code 1, and OnActivityResult reloads the preferences and shows
 * a confirmation when that screen reports a save or a delete. primaryUserAddressModel is the state
 * these paths share: its Dps values decide whether preferences can be opened and which text the
 * save confirmation shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using Java.Lang;
using SelveTor.Droid.Activities;
using SelveTor.Droid.AppReview;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyMyAccount.ViewModels;
using SelveTor.Droid.JourneyServicesNearYou;
using SelveTor.Droid.RecycleView.Adapter;
using SelveTor.Droid.Registration.ViewModels;
using SelveTor.Droid.Registration.ViewModels.LiveDataModels;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.MyAccount;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Portable.Network.HelperNetwork;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.LorviTra;
using Library.SelveTor.Shared.Registration;
using Library.SelveTor.Shared.Tealium;

namespace SelveTor.Droid.JourneyMyAccount
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait,
        WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden)]
    public class MyAccountAddressActivity : MyAccountBaseActivity, IObserver
    {
        RecyclerView recyclerViewDeliveryPreferences;
        LinearLayout linearLayoutDeliveryPreferences;
        LinearLayout linearLayoutDeliveryPreferencesExpiry;
        MyAccountDeliveryPreferencesAdapter deliveryPreferencesAdapter;
        DeliveryPreferenceService deliveryPreferenceService;
        /// <summary>
        /// Primary address from the last address load or from a successful save of a primary
        /// address. Its Dps and DpsFlag feed DeliveryPreferenceHelper.GetSafeplaceStatus in
        /// DeliveryPreferenceSelected and SaveNewAddressAsync, and DpsNotSetErrorAddressUpdate
        /// copies its ID and type into the edit sheet.
        /// </summary>
        UserAddressModel primaryUserAddressModel;
        private RecyclerView recyclerview;
        private MyAccountAddressAdapter adapter;
        /// <summary>
        /// The most recently opened edit sheet. It is replaced each time a sheet opens, and
        /// GetUserAddressAsync, a successful save and an unchanged save all dismiss it.
        /// </summary>
        EditAddressBottomSheetDialog addressSearchBottomSheet;
        AddressSearchAccountViewModel viewModel;
        private View divider_line;
        public OfficeLocation office;
        /// <summary>
        /// Set to true only while GetDeliveryPreferenceAsync fills the preference list. While it is
        /// true, UpdateProgressIndicator leaves the loading dialog up, and the finally block of
        /// GetUserAddressAsync hides it later.
        /// </summary>
        private bool isGetDeliveryPreferenceAsyncInProgress;

        /// <summary>
        /// The tracked view name depends on the same setting that SaveNewAddressAsync checks when
        /// it chooses its confirmation text.
        /// </summary>
        public override TealiumViewType ViewToTrackOnRender => LorviTraGeneralSettingsManager.Instance.ShowDeliveryPreferencesMenuOption ? TealiumViewType.DeliveryPreferencesAndAddress : TealiumViewType.UpdateAddress;

        protected override string PageTitle => StringResource.address;

        protected override int ContentViewId => Resource.Layout.activityMyAccountAddress;
        /// <summary>
        /// Kept in a field so that SaveNewAddressAsync can dismiss the address-update prompt opened
        /// by DpsNotSetErrorAddressUpdate once the edited address is being saved.
        /// </summary>
        private TooltipDialog dialogAddressUpdateRequired;
        TextviewPrimary deliveryPreferencesTerms;
        TextviewPrimary deliveryPreferencesMovingLink;
        TextviewPrimary tvLinkPreviewPages;
        ButtonPrimary btnExpiry;
        /// <summary>
        /// Holds the last date GetExpiryDate formatted. When neither renew flag is set, it keeps
        /// its earlier value, which is null on a fresh activity.
        /// </summary>
        private string expiryDate; 

        /// <summary>
        /// Sets up the toolbar, links and both lists, starts the observers, loads the data, and
        /// then wires the expiry panel and onboarding. The order matters because the LiveData
        /// observers and the adapters must exist before any data arrives.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The view model comes from ViewModelProvider scoped to this activity. Its new-address
            // LiveData and its API-status LiveData are both observed with this activity as
            // lifecycle owner and as observer, so OnChanged receives both kinds of value.
            viewModel = new ViewModelProvider(this).Get(Class.FromType(typeof(AddressSearchAccountViewModel))) as AddressSearchAccountViewModel;
            viewModel?.Content?.SetConfirmationButtonText(StringResource.save);
            viewModel?.Content?.GetNewAddressDetails().Observe(this, this);
            viewModel?.GetApiStatus().Observe(this, this);
            var toolbar = new CustomToolbar(this, StringResource.manage_account, null, null, false, null, false, false, false, false, false);
            // The back arrow navigates only when the activity was opened with an office in its
            // Intent. The key is cleared before the result screen starts, so a second tap on the
            // arrow does nothing.
            toolbar.iv_left.Click += (c, e) =>
            {
                if (IntentHelper.ContainsKey(Intent, "officeIntentString"))
                {
                    office = JsonHelper.Deserialize<OfficeLocation>(Intent?.GetStringExtra("officeIntentString"));
                    IntentHelper.ClearKey(Intent, "officeIntentString");
                    if (office != null)
                    {
                        Intent i = new Intent(this, typeof(ServicesNearYouResultActivity));
                        i.PutExtra("officeIntentString", JsonHelper.Serialize(office));
                        TransitionHelper.StartActivity(this, i, FooterViewType.Revert);
                    }
                }
            };
            deliveryPreferencesMovingLink = FindViewById<TextviewPrimary>(Resource.Id.deliveryPreferencesMovingLink);
            deliveryPreferencesMovingLink?.SetTextLink(StringResource.moving_home_redirect_your_mail, ColorHelper.RedHexD40918, ColorHelper.WarmRedHexB70D12, MovingHomeRedirectionLink, isUnderlined: true);

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_delivery_preferences), StringResource.delivery_preferences, FontSizeType.Twentyfour, FontFaceType.Bold, ColorHelper.BlackHex000000);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tv_we_use_information), StringResource.well_use_this_information_to_, FontSizeType.Sixteen, FontFaceType.Regular, ColorHelper.RMGreyHex404044);


            divider_line = FindViewById<View>(Resource.Id.divider_line);
            // The divider stays hidden until UpdateProgressIndicator receives a status other than
            // InProgress.
            SetVisibility(divider_line, ViewStates.Gone);
            recyclerview = FindViewById<RecyclerView>(Resource.Id.recyclerview);
            recyclerview?.SetLayoutManager(new LinearLayoutManager(this));
            // Each tapped address row goes to AddressSelected, which opens the edit sheet for that
            // address.
            recyclerview?.SetAdapter(adapter = new MyAccountAddressAdapter(AddressSelected));

            linearLayoutDeliveryPreferences = FindViewById<LinearLayout>(Resource.Id.linearLayout_DeliveryPreference);
            recyclerViewDeliveryPreferences = FindViewById<RecyclerView>(Resource.Id.recyclerview_DeliveryPreference);
            // The preference block stays hidden until GetDeliveryPreferenceAsync has built a list
            // with entries.
            SetVisibility(linearLayoutDeliveryPreferences, ViewStates.Gone);
            if (recyclerViewDeliveryPreferences != null)
            {
                recyclerViewDeliveryPreferences?.SetLayoutManager(new LinearLayoutManager(this));
                recyclerViewDeliveryPreferences?.SetAdapter(deliveryPreferencesAdapter = new MyAccountDeliveryPreferencesAdapter(DeliveryPreferenceSelected, this));
            }
            deliveryPreferenceService = new DeliveryPreferenceService(HttpClientHelper.Instance, Library.SelveTor.Shared.Helper.BaseHelper.CreateHttpHelperModel());
            // Every status this service reports, except InProgress, hides the loading dialog.
            deliveryPreferenceService.OnApiStatusUpdate += DeliveryPreferenceService_OnApiStatusUpdate;
            linearLayoutDeliveryPreferencesExpiry = FindViewById<LinearLayout>(Resource.Id.linearLayout_DeliveryPreferences_Expiry);
            // GetDeliveryPreferenceAsync later shows or hides this panel based on the two renew
            // flags.
            linearLayoutDeliveryPreferencesExpiry.Visibility = ViewStates.Gone;

            // OnCreate is async void, so Android treats it as finished at this await. All the
            // setup below runs only after the address and preference requests have ended.
            await GetUserAddressAsync();


            tvLinkPreviewPages = FindViewById<TextviewPrimary>(Resource.Id.tvLinkPreviewPages);
            tvLinkPreviewPages.SetTextLink(StringResource.show_me_how_it_works, ColorHelper.RedHexD40918, ColorHelper.WarmRedHexB70D12, ShowPreviewPages, isUnderlined: true);

            // The expiry widgets are wired only while a renew flag is set. OnDestroy unhooks the
            // click handler whenever the button was wired here.
            if (PreferencesHelper.GetDeliveryPreferenceSafeplaceRenewflag(this) || PreferencesHelper.GetDeliveryPreferenceAccessibilityRenewflag(this))
            {
                FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tvDpExtension), StringResource.your_preferences_will_expire_soon, FontSizeType.Sixteen, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);

                deliveryPreferencesTerms = FindViewById<TextviewPrimary>(Resource.Id.deliveryPreferencesTerms);
                // Builds the terms sentence with its link part, which opens the terms bottom sheet
                // through ShowDeliveryPreferencesTermsAndConditions.
                var hyperlink = HyperlinkHelper.Create(StringResource.by_updating_extending_delivery_preferences_,
                    StringResource.delivery_preferences_terms, ShowDeliveryPreferencesTermsAndConditions);
                deliveryPreferencesTerms.SetTextLink(StringResource.by_updating_extending_delivery_preferences_,
                    ColorHelper.RMGreyHex404044, ColorHelper.RedHexD40918, hyperlink, FontSizeType.Sixteen);

                btnExpiry = FindViewById<ButtonPrimary>(Resource.Id.btnUpdateExpired);
                btnExpiry.Text = StringResource.extend_for_another_year;
                btnExpiry.Click += UpdateExpiredPreferences;

                // GetExpiryDate runs twice here. Its result is formatted into the message and is
                // also passed to SetStyle as a separate argument.
                var expirationMessage = string.Format(StringResource.your_delivery_preferences_will_expire_, GetExpiryDate());
                FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.tvExpirationDate), expirationMessage, FontSizeType.Sixteen, FontFaceType.Regular, ColorHelper.RMGreyHex404044, GetExpiryDate(), string.Empty);
            }

            // OnboardingHelper decides whether the preview pages open automatically on this visit.
            if (OnboardingHelper.ShouldShowMeHowItWorks(this, ShowMeHowItWorksType.DeliveryPreferences))
            {
                ShowPreviewPages();
            }

            // Enlarges the preference list when the system font scale is large.
            DPRecyclerViewHeightChange();
            // The review prompt is offered only to signed-in users, and only when AppReviewManager
            // allows it.
            if (!LoginTokenHelper.IsAnonymousUser && AppReviewManager.Instance.ShouldDialogBeShown())
            {
                new EnjoyingOurAppDialog(this, true).Show();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (btnExpiry != null) btnExpiry.Click -= UpdateExpiredPreferences;
        }

        /// <summary>
        /// Request code 1 is the code DeliveryPreferenceSelected uses when it opens the safeplace
        /// and accessibility screens. The keys are checked in order and only the first match acts.
        /// Each key is removed from the result before the reload starts, and the returned task is
        /// discarded, so this method does not wait for the reload.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == 1 && resultCode == Result.Ok)
            {
                if (IntentHelper.ContainsKey(data, "DeliveryPreferenceSavedIntentKey"))
                {
                    IntentHelper.ClearKey(data, "DeliveryPreferenceSavedIntentKey");
                    _ = GetDeliveryPreferenceAsync(true);
                }
                else if (IntentHelper.ContainsKey(data, "DeliveryPreferenceDeletedIntentKey"))
                {
                    IntentHelper.ClearKey(data, "DeliveryPreferenceDeletedIntentKey");
                    // A delete reloads the list with the deleted dialog instead of the saved
                    // dialog.
                    _ = GetDeliveryPreferenceAsync(false, true);
                }
                else if (IntentHelper.ContainsKey(data, "AccessibilityPreferenceSavedIntentKey"))
                {
                    IntentHelper.ClearKey(data, "AccessibilityPreferenceSavedIntentKey");
                    _ = GetDeliveryPreferenceAsync(true);
                }
            }
        }
        /// <summary>
        /// Opens the mail redirection screen and passes it its title as an extra.
        /// </summary>
        private void MovingHomeRedirectionLink()
        {
            var intent = new Intent(this, typeof(MailRedirectionHybridActivity));
            intent.PutExtra("tv_title", StringResource.redirect_your_mail);
            TransitionHelper.StartActivity(this, intent);
        }

        /// <summary>
        /// The task is discarded on purpose: SaveDeliveryPreference shows its own dialogs and logs
        /// the user out on its own.
        /// </summary>
        private void UpdateExpiredPreferences(object sender, EventArgs e)
        {
            _ = SaveDeliveryPreference();
        }
        private void ShowDeliveryPreferencesTermsAndConditions()
        {
            new MyAccountSafeplaceDeliveryPreferencesFragment().Show(SupportFragmentManager, "DeliveryPreferenceBottomSheetDialog");
        }

        /// <summary>
        /// Loads the user's addresses, finds the primary one, fills the address list, and then
        /// loads delivery preferences. The loading dialog shown here stays up across both requests,
        /// because the finally block hides it only after GetDeliveryPreferenceAsync has finished.
        /// </summary>
        private async Task GetUserAddressAsync()
        {
            try
            {
                ShowLoadingDialog();
                var _viewModel = new RegistrationAddressViewModel();
                // Any edit sheet still open is closed, because the reloaded list replaces what it
                // showed.
                addressSearchBottomSheet?.Dismiss();
                var result = await _viewModel.ViewUserAddressAsync();
                if (result?.ResponseBody != null)
                {
                    var userAddressModels = result.ResponseBody;
                    // With an empty list the adapter is left as it was and primaryUserAddressModel
                    // stays null, but preferences are still fetched. A later tap on a preference
                    // then does nothing.
                    if (userAddressModels.Count > 0)
                    {
                        // If no address is flagged IsPrimary, this is null and preference taps are
                        // ignored.
                        primaryUserAddressModel = userAddressModels.Where(x => x.IsPrimary).FirstOrDefault();
                        adapter.UpdateTable(userAddressModels, recyclerview);
                    }

                    // An UnauthorisedException from the preference request is handled inside
                    // GetDeliveryPreferenceAsync, so the catch below only covers the address
                    // request.
                    await GetDeliveryPreferenceAsync();
                }
                else
                {
                    // A missing body shows the server's error text, or a generic message when that
                    // text is null or empty.
                    ShowCustomTitleErrorMessageBox(StringResource.oops, string.IsNullOrEmpty(result?.ErrorMessage) ? StringResource.something_went_wrong_ : result.ErrorMessage);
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
        /// Receives both LiveData streams observed in OnCreate. A new address is saved, and an API
        /// status updates the loading dialog and the divider. The method is async void because the
        /// observer interface returns nothing.
        /// </summary>
        public async void OnChanged(Java.Lang.Object p0)
        {
            if (p0 is NewAddressLiveData a)
            {
                await SaveNewAddressAsync(a.NewAddress);

            }
            if (p0 is ApiStatusLiveData apiStatusLiveData)
            {
                UpdateProgressIndicator(apiStatusLiveData.ApiStatus);
            }
        }
        /// <summary>
        /// Maps a view-model status to UI state. InProgress changes nothing. Success hides the
        /// loading dialog unless the preference list is being filled, and any other status always
        /// hides it. Both of these show the divider.
        /// </summary>
        private void UpdateProgressIndicator(ApiCallStatus apiCallStatus)
        {
            switch (apiCallStatus)
            {
                case ApiCallStatus.InProgress:
                    break;
                case ApiCallStatus.Success:
                    if (!isGetDeliveryPreferenceAsyncInProgress)
                    {
                        HideLoadingDialog();
                    }
                    divider_line.Visibility = ViewStates.Visible;
                    break;
                default:
                    HideLoadingDialog();
                    divider_line.Visibility = ViewStates.Visible;
                    break;
            }
        }

        private void AddressSelected(UserAddressModel addressModel)
        {
            // Copies the tapped row into the AddressDetails shape the view model expects. Country
            // is replaced by the matching entry from the country list, so an unknown country
            // becomes the first country in that list.
            AddressDetails addressDetails = new AddressDetails()
            {
                ID = addressModel.ID,
                DisplayName = addressModel.DisplayName,
                FlatName = addressModel.FlatName,
                City = addressModel.City,
                Country = GetCountry(addressModel.Country),
                County = addressModel.County,
                Street = addressModel.Street,
                PostCode = addressModel.PostCode,
                PropertyNumber = addressModel.PropertyNumber,
                PropertyName = addressModel.PropertyName,
                IsPrimary = addressModel.IsPrimary,
                IsDefault = addressModel.IsDefault,
                Type = addressModel.Type,
                Dps = addressModel.Dps,
                DpsFlag = addressModel.DpsFlag,
                Latitude = addressModel.Latitude,
                Longitude = addressModel.Longitude,
            };
            // The copy goes to the view model before the sheet opens. SaveNewAddressAsync later
            // compares the view model's CurrentAddress with the NewAddress that the sheet reports.
            viewModel.Content.SetPrimaryAddress(addressDetails);
            addressSearchBottomSheet = new EditAddressBottomSheetDialog();
            // The sheet cannot be cancelled by the user. It closes through the Dismiss calls in
            // this class.
            addressSearchBottomSheet.Cancelable = false;
            addressSearchBottomSheet?.Show(this.SupportFragmentManager, addressSearchBottomSheet.Tag);
        }

        /// <summary>
        /// Saves an edited address and then refreshes the list and the preferences. The comparisons
        /// read viewModel.Content; newAddress is only handed on to the retry button. When the hash
        /// keys match, the sheet is simply closed. When they differ but the current address has ID
        /// 0, nothing happens and the sheet stays open.
        /// </summary>
        private async Task SaveNewAddressAsync(AddressDetails newAddress)
        {
            if (viewModel.Content.CurrentAddress.HashKey() != viewModel.Content.NewAddress.HashKey())
            {
                if (viewModel.Content.CurrentAddress.ID != 0)
                {
                    dialogAddressUpdateRequired?.Dismiss();
                    {
                        try
                        {
                            ShowLoadingDialog();
                            bool addressEdited = false;

                            // The picker path compares against SelectedAddress and treats null
                            // fields as empty. The typed path compares against CurrentAddress. The
                            // result tells UpdateUserAddressAsync whether the user edited fields.
                            if (viewModel.Content.WasPickerUsed)
                            {
                                if (AddressEditedAfterPickerUsed(viewModel.Content.SelectedAddress)) addressEdited = true;
                            }
                            else
                            {
                                if (AddressEdited(viewModel.Content.CurrentAddress)) addressEdited = true;
                            }

                            var result = await viewModel.UpdateUserAddressAsync(addressEdited);

                            string messageBodyText;

                            if (result.IsSuccess)
                            {
                                if (result.ResponseBody != null)
                                {
                                    // A response that carries a new access token replaces the
                                    // stored tokens before any further request is made.
                                    if (result?.ResponseBody?.accessToken != null)
                                        UpdateAccessTokens(result?.ResponseBody?.accessToken);

                                    adapter.UpdateAddress(result.ResponseBody.Address, recyclerview);
                                    // primaryUserAddressModel changes only when the saved address
                                    // comes back as primary. For a non-primary edit, the message
                                    // below uses the old primary address.
                                    if (result.ResponseBody.Address?.IsPrimary == true) primaryUserAddressModel = result.ResponseBody.Address;
                                    addressSearchBottomSheet?.Dismiss();

                                    // A static flag that HomeMainMenuActivity can read to learn
                                    // that the address changed.
                                    HomeMainMenuActivity.userDefaultAddressChanged = true;

                                    // The preference reload is awaited so that the list is current
                                    // before the confirmation dialog appears.
                                    await GetDeliveryPreferenceAsync();
                                    // Stays null when the preferences feature is switched off. In
                                    // that case the OK button below tracks no event.
                                    bool? noDpAvailable = null;

                                    if (LorviTraGeneralSettingsManager.Instance.ShowDeliveryPreferencesMenuOption)
                                    {
                                        var safeplaceStatus = DeliveryPreferenceHelper.GetSafeplaceStatus(primaryUserAddressModel?.Dps, primaryUserAddressModel?.DpsFlag);

                                        // NonAvailable and DpsNotSet both use the "no preferences"
                                        // text, but only NonAvailable tracks a view. Every other
                                        // status uses the "if you had preferences" text.
                                        if (safeplaceStatus == SafePlaceStatus.NonAvailable)
                                        {
                                            noDpAvailable = true;
                                            TealiumHelper.TrackView(Application, TealiumViewType.DeliveryPreferencesUpdatedAddressNoDpDialog);
                                            messageBodyText = StringResource.your_address_has_been_updated_unfortunately_delivery_preferences_;
                                        }
                                        else if (safeplaceStatus == SafePlaceStatus.DpsNotSet)
                                        {
                                            noDpAvailable = true;
                                            messageBodyText = StringResource.your_address_has_been_updated_unfortunately_delivery_preferences_;
                                        }
                                        else
                                        {
                                            noDpAvailable = false;
                                            TealiumHelper.TrackView(Application, TealiumViewType.DeliveryPreferencesUpdatedAddressWithDpDialog);
                                            messageBodyText = StringResource.your_address_has_been_updated_if_you_had_delivery_preferences_;
                                        }
                                    }
                                    else
                                    {
                                        messageBodyText = StringResource.your_address_has_been_updated;
                                    }

                                    var toolTipDialog = new TooltipDialog(this, StringResource.saved, messageBodyText);
                                    toolTipDialog.AddPositiveButton(this, StringResource.ok, () =>
                                    {
                                        if (noDpAvailable == true)
                                        {
                                            TealiumHelper.TrackEvent(Application, TealiumViewType.DeliveryPreferencesUpdatedAddressNoDpDialog.OkEvent);
                                        }
                                        else if (noDpAvailable == false)
                                        {
                                            TealiumHelper.TrackEvent(Application, TealiumViewType.DeliveryPreferencesUpdatedAddressWithDpDialog.OkEvent);
                                        }
                                    });
                                    toolTipDialog.Show();
                                }
                            }
                            else
                            {
                                var errorMessage = string.IsNullOrEmpty(result.ErrorMessage) ? StringResource.something_went_wrong_ : result.ErrorMessage;
                                // A no-internet error from the server is swapped for the message
                                // that asks the user to check their connection.
                                if (errorMessage.Equals(StringResource.no_internet_detected_please_, StringComparison.OrdinalIgnoreCase))
                                {
                                    errorMessage = StringResource.something_went_wrong_please_check_;
                                }

                                var toolTipDialog = new TooltipDialog(this, StringResource.oops, errorMessage);
                                // Try again runs this same method, which compares
                                // viewModel.Content again and repeats the whole save.
                                toolTipDialog.AddPositiveButton(this, StringResource.try_again, async () => await SaveNewAddressAsync(newAddress));
                                toolTipDialog.AddNegativeButton(this, StringResource.cancel, () => { });
                                toolTipDialog.Show();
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
                }
            }
            else
            {
                // Nothing changed, so no request is made and the sheet just closes.
                addressSearchBottomSheet?.Dismiss();
            }
        }

        /// <summary>
        /// Reads the stored expiry time for each renew flag that is set and formats it as a
        /// two-digit day, full month name and four-digit year. When both flags are set, the
        /// accessibility date wins because it is assigned last. DateTime.Parse uses the current
        /// culture.
        /// </summary>
        private string GetExpiryDate()
        {
            if (PreferencesHelper.GetDeliveryPreferenceSafeplaceRenewflag(this))
            {
                var parsedDate = DateTime.Parse(PreferencesHelper.GetDeliveryPreferenceSafeplaceExpiryTime(this));
                expiryDate = parsedDate.ToString("dd MMMM yyyy");
            }
            if (PreferencesHelper.GetDeliveryPreferenceAccessibilityRenewflag(this))
            {
                var parsedDate = DateTime.Parse(PreferencesHelper.GetDeliveryPreferenceAccessibilityExpiryTime(this));
                expiryDate = parsedDate.ToString("dd MMMM yyyy");
            }
            return expiryDate;
        }

        /// <summary>
        /// Looks up userCountry among the dictionary's values, not its keys, with an exact,
        /// case-sensitive match. When there is no match, including a null userCountry,
        /// FirstOrDefault yields a default pair whose Value is null, so the first entry's value is
        /// returned instead. An empty dictionary gives null.
        /// </summary>
        private string GetCountry(string userCountry)
        {

            Dictionary<string, string> countriesList = Library.SelveTor.Shared.Registration.AddressHelper.GetCountries();
            string country = countriesList
                .Where(x => x.Value.Equals(userCountry))
                .FirstOrDefault().Value;
            if (country == null)
            {
                return countriesList.FirstOrDefault().Value;
            }
            return country;

        }

        /// <summary>
        /// Fetches the preferences and optionally shows a saved or deleted confirmation. It then
        /// rebuilds the preference list from the template, and finally shows or hides the expiry
        /// panel from the renew flags. The two flags come from OnActivityResult; all other callers
        /// pass neither.
        /// </summary>
        private async Task GetDeliveryPreferenceAsync(bool showDeliveryPreferenceSavedDialog = false, bool showDeliveryPreferenceDeletedDialog = false)
        {
            try
            {
                // The flag is cleared first, so that a status arriving during the request can hide
                // the loading dialog.
                isGetDeliveryPreferenceAsyncInProgress = false;

                var existingPreferences = await deliveryPreferenceService.GetDeliveryPreferenceAsync();

                // With no preference list in the response, both UI steps are skipped, but the
                // expiry panel is still set below.
                if (existingPreferences?.ResponseBody?.DeliveryPreferenceModel != null)
                {
                    try
                    {
                        await Task.Delay(100);

                        // Clears the key from the activity's own launch Intent, which is a
                        // different Intent from the result data that OnActivityResult cleared.
                        IntentHelper.ClearKey(Intent, "DeliveryPreferenceSavedIntentKey");

                        if (showDeliveryPreferenceSavedDialog)
                        {
                            // The user counts as opted out when the entry whose Subtype equals the
                            // lowercased standing resource has the opt_out value. That choice only
                            // picks which OK event is tracked.
                            var isOptOut = existingPreferences.ResponseBody.DeliveryPreferenceModel.Find(x => x.Subtype == StringResource.standing.ToLower())?.Value == StringResource.opt_out;

                            ShowCustomTitleErrorMessageBox(StringResource.preferences_saved, StringResource.your_delivery_preferences_have_been_updated,
                            onPositiveButtonClick: () =>
                            {
                                // The OK button reloads again with no flags, so the reload shows
                                // no second dialog and cannot loop.
                                _ = GetDeliveryPreferenceAsync();

                                if (isOptOut)
                                {
                                    TealiumHelper.TrackEvent(Application, TealiumViewType.DeliveryPreferencesUpdatedOptedOutDialog.OkEvent);
                                }
                                else
                                {
                                    TealiumHelper.TrackEvent(Application, TealiumViewType.DeliveryPreferencesUpdatedDialog.OkEvent);
                                }
                            });
                        }

                        if (showDeliveryPreferenceDeletedDialog)
                        {
                            IntentHelper.ClearKey(Intent, "DeliveryPreferenceDeletedIntentKey");
                            ShowCustomTitleErrorMessageBox(StringResource.delivery_preferences_deleted, StringResource.your_delivery_preferences_have_been_deleted_, onPositiveButtonClick: () =>
                            {
                                _ = GetDeliveryPreferenceAsync();
                                TealiumHelper.TrackEvent(Application, TealiumViewType.DeliveryPreferencesDeletedDialog.OkEvent);
                            });
                        }
                    }
                    catch
                    {
                    }

                    // This block is separate from the dialog block, so an exception thrown while
                    // showing a dialog does not stop the list from being rebuilt.
                    try
                    {
                        // Set before UpdateProgressIndicator so that the Success call shows the
                        // divider but leaves the loading dialog for GetUserAddressAsync to hide.
                        isGetDeliveryPreferenceAsyncInProgress = true;
                        var deliveryPreferenceModelsList = SetDeliveryPreferences(existingPreferences?.ResponseBody);
                        UpdateProgressIndicator(ApiCallStatus.Success);

                        if (deliveryPreferenceModelsList?.Count > 0)
                        {
                            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.textview_DeliveryPreference_Heading), StringResource.your_preferences, FontSizeType.Twentyfour, FontFaceType.Bold, ColorHelper.BlackHex232323);
                            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.textview_DeliveryPreference_SubHeading), StringResource.manage_preferences_you_ve_set_up, FontSizeType.Sixteen, FontFaceType.Regular, ColorHelper.RMGreyHex51515E);
                            deliveryPreferencesAdapter.UpdateTable(deliveryPreferenceModelsList, recyclerViewDeliveryPreferences);

                            // Setting the visibility to Gone and back to Visible on the next
                            // message-loop pass makes the list lay out again after the adapter
                            // update.
                            recyclerViewDeliveryPreferences.Post(() =>
                            {
                                recyclerViewDeliveryPreferences.Visibility = ViewStates.Gone;
                                recyclerViewDeliveryPreferences.Visibility = ViewStates.Visible;
                            });

                            SetVisibility(linearLayoutDeliveryPreferences, ViewStates.Visible);
                        }
                        else
                        {
                            // An empty list collapses the block completely: the bottom divider is
                            // hidden, the container is gone and its height is set to 0.
                            var divider = FindViewById<View>(Resource.Id.divider_bottom);
                            divider.Visibility = ViewStates.Gone;

                            SetVisibility(linearLayoutDeliveryPreferences, ViewStates.Gone);
                            var layoutParams = linearLayoutDeliveryPreferences.LayoutParameters;
                            layoutParams.Height = 0;
                            linearLayoutDeliveryPreferences.LayoutParameters = layoutParams;
                        }

                        // When no entry has NoDpAvailable equal to false, the bottom divider is
                        // hidden, even if the list itself is shown.
                        if (deliveryPreferenceModelsList.Where(x => x.NoDpAvailable == false).Count() == 0)
                        {
                            var divider = FindViewById<View>(Resource.Id.divider_bottom);
                            divider.Visibility = ViewStates.Gone;
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        isGetDeliveryPreferenceAsyncInProgress = false;
                    }
                }

                // This runs whether or not preferences came back, so the panel always follows the
                // flags that SaveDeliveryPreference clears on success.
                if(PreferencesHelper.GetDeliveryPreferenceSafeplaceRenewflag(this) || PreferencesHelper.GetDeliveryPreferenceAccessibilityRenewflag(this) )
                {
                    linearLayoutDeliveryPreferencesExpiry.Visibility = ViewStates.Visible;
                }
                else
                {
                    linearLayoutDeliveryPreferencesExpiry.Visibility = ViewStates.Gone;
                }
 
            }
            catch (UnauthorisedException)
            {
                LogUserOut(this);
            }
        }


        /// <summary>
        /// Extends expiring preferences by reading the current preferences and sending the same
        /// values back in an update. Every field of each entry is copied unchanged. StartedNetwork
        /// and FinishedNetwork bracket the whole call, including when an UnauthorisedException logs
        /// the user out.
        /// </summary>
        private async Task SaveDeliveryPreference()
        {
            StartedNetwork();

            try
            {
                // A new service instance is used here instead of the field, so its status events
                // do not reach DeliveryPreferenceService_OnApiStatusUpdate.
                var viewService = new Library.SelveTor.Portable.Network.HttpClientRequest.DeliveryPreferenceService(HttpClientHelper.Instance, Library.SelveTor.Shared.Helper.BaseHelper.CreateHttpHelperModel());
                var result = await viewService.GetDeliveryPreferenceAsync();

                var list = new DeliveryPreferencePutTopModel();
                list.DeliveryPreferenceModel = new List<DeliveryPreferencePutModel>();
                ApiResponse<DeliveryPreferenceResponseModel> response = null;
                if (result != null)
                {
                    if (result?.ResponseBody?.DeliveryPreferenceModel != null)
                    {
                        foreach (var item in result.ResponseBody.DeliveryPreferenceModel)
                        {
                            var item1 = new DeliveryPreferencePutModel()
                            {
                                ID = item?.ID,
                                Type = item?.Type,
                                Subtype = item?.Subtype,
                                Value = item?.Value,
                                Description = item?.Description,
                                Instruction = item?.Instruction,
                            };

                            list.DeliveryPreferenceModel.Add(item1);
                        }

                        // With no entries to send, response stays null, and neither dialog below
                        // appears.
                        if (list.DeliveryPreferenceModel.Count > 0)
                        {
                            response = await new Library.SelveTor.Portable.Network.HttpClientRequest.DeliveryPreferenceService(HttpClientHelper.Instance, Library.SelveTor.Shared.Helper.BaseHelper.CreateHttpHelperModel()).UpdateDeliveryPreferenceAsync(list);
                        }
                    }
                }

                // Failures show only a generic message, chosen by whether the error is the
                // no-internet text. The server's own text is not shown, and Try again repeats both
                // the read and the update.
                if (response != null && !response.IsSuccess && !string.IsNullOrWhiteSpace(response.ErrorMessage))
                {
                    var isNoInternetError = string.Equals(response?.ErrorMessage, StringResource.no_internet_detected_please_, StringComparison.OrdinalIgnoreCase);

                    var toolTipDialog = new TooltipDialog(this, StringResource.oops, isNoInternetError ? StringResource.something_went_wrong_please_check_ : StringResource.something_went_wrong_);
                    toolTipDialog.AddPositiveButton(this, StringResource.try_again, async () => await SaveDeliveryPreference());
                    toolTipDialog.AddNegativeButton(this, StringResource.cancel, () => { });
                    toolTipDialog.Show();
                }
                else if (response != null && response.IsSuccess)
                {
                    // Clearing both renew flags keeps the panel hidden on later reloads, and stops
                    // OnCreate from wiring the expiry button on the next visit.
                    linearLayoutDeliveryPreferencesExpiry.Visibility = ViewStates.Gone;
                    PreferencesHelper.SetDeliveryPreferenceAccessibilityRenewflag(this, false);
                    PreferencesHelper.SetDeliveryPreferenceSafeplaceRenewflag(this, false);

                    var toolTipDialog = new TooltipDialog(this, StringResource.thanks, StringResource.your_delivery_preferences_have_been_extended_);
                    toolTipDialog.AddPositiveButton(this, StringResource.ok, () => { });
                    toolTipDialog.Show();
                }
            }
            catch (UnauthorisedException)
            {
                LogUserOut(this);
            }
            finally
            {
                FinishedNetwork();
            }
        }

        /// <summary>
        /// Routes a tapped preference to its edit screen, or to an explanation dialog when the
        /// primary address does not allow preferences. DpsNotSet asks the user to update the
        /// address, NonAvailable says preferences are unavailable, and any other status opens the
        /// screen with request code 1 so that OnActivityResult can react.
        /// </summary>
        private void DeliveryPreferenceSelected(DeliveryPreferenceModel deliveryPreferenceModel)
        {
            // Requires primaryUserAddressModel; if the address list was empty or had no primary
            // address, this does nothing.
            if (primaryUserAddressModel == null) return;
            var safeplaceStatus = DeliveryPreferenceHelper.GetSafeplaceStatus(primaryUserAddressModel.Dps, primaryUserAddressModel.DpsFlag);

            if (DeliveryPreferenceHelper.IsSafeplacePreference(deliveryPreferenceModel))
            {
                if (safeplaceStatus == SafePlaceStatus.DpsNotSet)
                {
                    DpsNotSetErrorAddressUpdate();
                }
                else if (safeplaceStatus == SafePlaceStatus.NonAvailable)
                {
                    safePlaceStatusReasonOtherErrorMessage();
                }
                else
                {
                    var intent = new Intent(this, typeof(MyAccountDeliveryPreferencesSafeplaceActivity));
                    // The safeplace screen receives the model only when that preference is already
                    // set, so a row that is not set opens the screen empty.
                    if (DeliveryPreferenceHelper.IsSafeplacePreference(deliveryPreferenceModel) && DeliveryPreferenceHelper.IsPreferenceSet(deliveryPreferenceModel))
                    {
                        intent.PutExtra("DeliveryPreferenceModelIntentKey", JsonHelper.Serialize(deliveryPreferenceModel));
                    }
                    TransitionHelper.StartActivityForResult(this, intent, 1, thisViewType);
                }
            }

            // Unlike the safeplace branch, this branch returns after each blocking dialog.
            if (DeliveryPreferenceHelper.IsAccessibilityPreference(deliveryPreferenceModel))
            {
                if (safeplaceStatus == SafePlaceStatus.DpsNotSet)
                {
                    DpsNotSetErrorAddressUpdate();
                    return;
                }
                else if (safeplaceStatus == SafePlaceStatus.NonAvailable)
                {
                    safePlaceStatusReasonOtherErrorMessage();
                    return;
                }

                var intent = new Intent(this, typeof(MyAccountAccessibilityPreferenceActivity));
                // The accessibility screen always receives the model, whether or not the
                // preference is set.
                intent.PutExtra("AccessibilityPreferenceModelIntentKey", JsonHelper.Serialize(deliveryPreferenceModel));
                if (DeliveryPreferenceHelper.IsAccessibilityPreference(deliveryPreferenceModel) && DeliveryPreferenceHelper.IsPreferenceSet(deliveryPreferenceModel))
                {
                    intent.PutExtra("AccessibilityPreferenceModelIntentKey", JsonHelper.Serialize(deliveryPreferenceModel));
                }
                TransitionHelper.StartActivityForResult(this, intent, 1, thisViewType);
            }
        }

        /// <summary>
        /// Tracks the view, shows the not-available message, and tracks the OK tap. It changes no
        /// state.
        /// </summary>
        private void safePlaceStatusReasonOtherErrorMessage()
        {
            TealiumHelper.TrackView(Application, TealiumViewType.DeliveryPreferencesNotAvailable1Dialog);
            var toolTipDialog = new TooltipDialog(this, StringResource.delivery_preferences_not_available, StringResource.unfortunately_delivery_preferences_are_not_currently_available_);
            toolTipDialog.AddPositiveButton(this, StringResource.ok, () =>
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.DeliveryPreferencesNotAvailable1Dialog.OkEvent);
            });
            toolTipDialog.Show();
        }



        /// <summary>
        /// Prompts for an address update and keeps the dialog in dialogAddressUpdateRequired so
        /// that SaveNewAddressAsync can close it. Update opens the edit sheet for the primary
        /// address, and Cancel only tracks an event.
        /// </summary>
        private void DpsNotSetErrorAddressUpdate()
        {
            TealiumHelper.TrackView(Application, TealiumViewType.DeliveryPreferencesAddressUpdateDialog);
            dialogAddressUpdateRequired = new TooltipDialog(this, StringResource.address_update_required, StringResource.please_update_your_address_using_, null, null, false, true);
            dialogAddressUpdateRequired.AddPositiveButton(this, StringResource.update, () =>
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.DeliveryPreferencesAddressUpdateDialog.UpdateEvent);
                // Only ID, DisplayName, the two flags and Type are copied; the street fields stay
                // empty. This read runs when Update is tapped, and DeliveryPreferenceSelected has
                // already checked primaryUserAddressModel before showing the prompt.
                var addressDetails = new AddressDetails()
                {
                    ID = primaryUserAddressModel.ID,
                    DisplayName = primaryUserAddressModel.DisplayName,
                    IsPrimary = primaryUserAddressModel.IsPrimary,
                    IsDefault = primaryUserAddressModel.IsDefault,
                    Type = primaryUserAddressModel.Type
                };
                viewModel.Content.SetPrimaryAddress(addressDetails);
                // Opens the sheet through the constructor overload that takes a bool, passing
                // true, unlike the plain constructor that AddressSelected uses.
                addressSearchBottomSheet = new EditAddressBottomSheetDialog(true);
                addressSearchBottomSheet.Cancelable = false;
                addressSearchBottomSheet?.Show(this.SupportFragmentManager, addressSearchBottomSheet.Tag);

            });
            dialogAddressUpdateRequired.AddNegativeButton(this, StringResource.cancel, () =>
            {
                TealiumHelper.TrackEvent(Application, TealiumViewType.DeliveryPreferencesAddressUpdateDialog.CancelEvent);
            });
            dialogAddressUpdateRequired.Show();
        }

        /// <summary>
        /// Hides the loading dialog for every service status other than InProgress.
        /// </summary>
        private void DeliveryPreferenceService_OnApiStatusUpdate(object sender, ApiCallStatus e)
        {
            switch (e)
            {
                case ApiCallStatus.InProgress:
                    break;
                default:
                    HideLoadingDialog();
                    break;
            }
        }

        /// <summary>
        /// Compares the eight text fields of the typed address with NewAddress. ID, type and
        /// coordinates are ignored. For example, a current City of " Leeds " trims to "Leeds" and
        /// matches a new City of "Leeds", so no edit is reported.
        /// </summary>
        private bool AddressEdited(AddressDetails contentCurrentAddress)
        {
            // Only the current values are trimmed. A new value with a leading or trailing space
            // therefore counts as an edit, and a null current field counts as an edit unless the
            // new field is null too.
            return contentCurrentAddress.FlatName?.Trim() != viewModel.Content.NewAddress.FlatName ||
                   contentCurrentAddress.PropertyName?.Trim() != viewModel.Content.NewAddress.PropertyName ||
                   contentCurrentAddress.PropertyNumber?.Trim() != viewModel.Content.NewAddress.PropertyNumber ||
                   contentCurrentAddress.Street?.Trim() != viewModel.Content.NewAddress.Street ||
                   contentCurrentAddress.City?.Trim() != viewModel.Content.NewAddress.City ||
                   contentCurrentAddress.County?.Trim() != viewModel.Content.NewAddress.County ||
                   contentCurrentAddress.PostCode?.Trim() != viewModel.Content.NewAddress.PostCode ||
                   contentCurrentAddress.Country?.Trim() != viewModel.Content.NewAddress.Country;
        }

        /// <summary>
        /// Used after the address picker. Null fields in NewAddress are first set to empty strings,
        /// and that change stays on the view model. Each trimmed current field, with null read as
        /// empty, is then compared. So a null current County and a null new County count as equal,
        /// and any one differing field returns true.
        /// </summary>
        private bool AddressEditedAfterPickerUsed(AddressDetails contentCurrentAddress)
        {
            if (viewModel.Content.NewAddress.FlatName == null) { 
                viewModel.Content.NewAddress.FlatName = string.Empty; 
            }

            if (viewModel.Content.NewAddress.PropertyName == null) {
                viewModel.Content.NewAddress.PropertyName = string.Empty; 
            }

            if (viewModel.Content.NewAddress.PropertyNumber == null) {
                viewModel.Content.NewAddress.PropertyNumber = string.Empty; 
            }

            if (viewModel.Content.NewAddress.Street == null) { 
                viewModel.Content.NewAddress.Street = string.Empty; 
            }

            if (viewModel.Content.NewAddress.City == null) { 
                viewModel.Content.NewAddress.City = string.Empty; 
            }

            if (viewModel.Content.NewAddress.County == null) { 
                viewModel.Content.NewAddress.County = string.Empty; 
            }

            if (viewModel.Content.NewAddress.PostCode == null) { 
                viewModel.Content.NewAddress.PostCode = string.Empty; 
            }

            if (viewModel.Content.NewAddress.Country == null) { 
                viewModel.Content.NewAddress.Country = string.Empty; 
            }

            return (contentCurrentAddress.FlatName?.Trim() ?? string.Empty) != viewModel.Content.NewAddress.FlatName ||
                              (contentCurrentAddress.PropertyName?.Trim() ?? string.Empty) != viewModel.Content.NewAddress.PropertyName ||
                              (contentCurrentAddress.PropertyNumber?.Trim() ?? string.Empty) != viewModel.Content.NewAddress.PropertyNumber ||
                              (contentCurrentAddress.Street?.Trim() ?? string.Empty) != viewModel.Content.NewAddress.Street ||
                              (contentCurrentAddress.City?.Trim() ?? string.Empty) != viewModel.Content.NewAddress.City ||
                              (contentCurrentAddress.County?.Trim() ?? string.Empty) != viewModel.Content.NewAddress.County ||
                              (contentCurrentAddress.PostCode?.Trim() ?? string.Empty) != viewModel.Content.NewAddress.PostCode ||
                              (contentCurrentAddress.Country?.Trim() ?? string.Empty) != viewModel.Content.NewAddress.Country;
        }

        /// <summary>
        /// Builds the displayed list in the order of a fixed template, with one row per template
        /// entry. Safeplace and accessibility entries are filled from the server data when it has a
        /// match; otherwise the template's own placeholder values are used, and other template
        /// entries are dropped. GetDeliveryPreferenceAsync calls this only when the response list
        /// is present, which the lookups below rely on.
        /// </summary>
        List<DeliveryPreferenceModel> SetDeliveryPreferences(DeliveryPreferenceTopModel model)
        {
            var finalList = new List<DeliveryPreferenceModel>();
            var listNotSet = DeliveryPreferenceHelper.PreferenceNotSet;
            // With the accessibility setting off, the alternative template is used.
            if (!LorviTraGeneralSettingsManager.Instance.ShowDeliveryPreferencesAccessibility)
            {
                listNotSet = DeliveryPreferenceHelper.PreferenceNotSetToggleOff;
            }

            var listOfPreferences = model?.DeliveryPreferenceModel;

            for (int i = 0; i < listNotSet.DeliveryPreferenceModel.Count; i++)
            {
                DeliveryPreferenceModel item = listNotSet.DeliveryPreferenceModel[i];
                if (item != null)
                {
                    if (DeliveryPreferenceHelper.IsSafeplacePreference(item))
                    {
                        // The first server entry whose Subtype is safeplace supplies every field
                        // shown for that row.
                        var foundItem = listOfPreferences.Where(x => x.Subtype == StringResource.safeplace).FirstOrDefault();

                        if (listOfPreferences.Count > 0 && foundItem != null)
                        {
                            finalList.Add(new DeliveryPreferenceModel
                            {
                                ConsentDate = foundItem.ConsentDate,
                                StartDate = foundItem.StartDate,
                                EndDate = foundItem.EndDate,
                                ID = foundItem.ID,
                                Instruction = foundItem.Instruction,
                                Description = foundItem.Description,
                                Subtype = foundItem.Subtype,
                                Value = foundItem.Value
                            });
                        }
                        else
                        {
                            finalList.Add(new DeliveryPreferenceModel
                            {
                                Subtype = item.Subtype,
                                Value = item.Value
                            });
                        }
                    }
                    else if (DeliveryPreferenceHelper.IsAccessibilityPreference(item))
                    {
                        // All server entries typed as accessibility needs are merged into one row.
                        // Its ConsentDate and Type come from the first such entry.
                        var foundItem = listOfPreferences.Where(x => x.Type == StringResource.accessibility_needs).FirstOrDefault();

                        if (listOfPreferences.Count > 0 && foundItem != null)
                        {
                            var listValues = new List<string>();
                            // The wait_longer value is shown with the more_time_required text. For
                            // example, values X and wait_longer become the list [X, that text] and
                            // the single row value "X, that text".
                            foreach (var v in listOfPreferences.Where(x => x.Type == StringResource.accessibility_needs).ToList())
                            {
                                if (v.Value == StringResource.wait_longer)
                                {
                                    listValues.Add(StringResource.more_time_required);
                                }
                                else
                                {
                                    listValues.Add(v.Value);
                                }
                            }

                            // One value is used as it is; two or more are joined with a comma and
                            // a space.
                            if (listValues.Count > 1)
                            {
                                var mergedValue = string.Join(", ", listValues);

                                finalList.Add(new DeliveryPreferenceModel
                                {
                                    ConsentDate = foundItem.ConsentDate,
                                    Type = foundItem.Type,
                                    Value = mergedValue
                                });
                            }
                            else
                            {
                                finalList.Add(new DeliveryPreferenceModel
                                {
                                    ConsentDate = foundItem.ConsentDate,
                                    Type = foundItem.Type,
                                    Value = listValues[0]
                                });
                            }


                        }
                        else
                        {
                            finalList.Add(new DeliveryPreferenceModel
                            {
                                Type = item.Type,
                                Value = item.Value
                            });
                        }

                    }
                }
            };
            return finalList;
        }

        /// <summary>
        /// When the system font scale is 1.3 or more, the preference list gets a fixed height. The
        /// height is twice DeviceHelper.GetHeight, passed through ConvertionHelper.PixelsToDensity.
        /// At a scale of 1.15 the layout height is left as it is.
        /// </summary>
        private void DPRecyclerViewHeightChange()

        {
            var contentResolver = this.BaseContext.ContentResolver;
            if (contentResolver != null)
            {
                // A missing font-scale setting reads as 1.0, which is below the limit.
                var textSizeScale = Settings.System.GetFloat(contentResolver, Settings.System.FontScale, 1.0f);
                var textSizeScaleLimit = (float)1.3;
                if (textSizeScale >= textSizeScaleLimit)
                {
                    if (recyclerViewDeliveryPreferences != null)
                    {
                        var pixelsHeight = DeviceHelper.GetHeight(this) * 2;
                        var layoutParams = recyclerViewDeliveryPreferences.LayoutParameters;
                        layoutParams.Height = ConvertionHelper.PixelsToDensity(this, pixelsHeight);
                        recyclerViewDeliveryPreferences.LayoutParameters = layoutParams;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the preview screen without a transition animation. It is used both by the link and
        /// by the first-visit onboarding check in OnCreate.
        /// </summary>
        private void ShowPreviewPages()
        {
            TransitionHelper.StartActivity<DeliveryPreferencesPreviewActivity>(this, thisViewType, SelveTor.Droid.Enums.TransitionAnimationType.None);
        }
    }
}
