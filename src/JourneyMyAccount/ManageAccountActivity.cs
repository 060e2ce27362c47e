/*
 * Shows the account holder's name and email above a six-row menu that leads to personal details,
 * password, address, contact numbers, marketing preferences and account deletion. This activity
 * observes three LiveData streams of an activity-scoped ManageAccountViewModel, and each one
 * arrives in OnChanged. API status drives the loading dialog, failed responses show a retry
 * dialog, and account details are copied into the MyAccountDetails singleton and then displayed.
 * OnCreate starts the details fetch, and an UnauthorisedException logs the user out. A
 * settings-updated subscription held while the activity is resumed rebuilds the menu so the
 * address row follows the delivery-preferences flag.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyMyAccount.ViewModels;
using SelveTor.Droid.Registration.ViewModels.LiveDataModels;
using SelveTor.Droid.RecycleView.Adapter;
using SelveTor.Droid.Registration.ViewModels;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Portable.Network.Model.MyAccount.Response;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.MyAccount;
using Library.SelveTor.Shared.Tealium;
using Microsoft.Maui.ApplicationModel;
using System.Collections.Generic;
using System.Linq;
using Library.SelveTor.Shared.LorviTra;
using System;
using Portable = Library.SelveTor.Portable;

namespace SelveTor.Droid.JourneyMyAccount
{
    /// <summary>
    /// Locked to portrait. The keyboard starts hidden and the window pans rather than resizing when
    /// it shows.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden)]
    public class ManageAccountActivity : MyAccountBaseActivity, IObserver, Interface.IGenericListAdapter
    {
        MyAccountChangePasswordBottomSheet myAccountChangePasswordBottomSheet;
        TextviewPrimary tv_name, tv_email_address;
        ManageAccountViewModel viewModel;
        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.ManageAccount;
        protected override string PageTitle => StringResource.manage_account;
        protected override Portable.Enums.InformationMessagePageIds PageId => Portable.Enums.InformationMessagePageIds.MANAGEMYACCOUNT;
        protected override int ContentViewId => Resource.Layout.manageAccount;

        /// <summary>
        /// async void: the view model, observers and rows are set up before the first await. Only
        /// UnauthorisedException is caught around the fetch.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The toolbar's back action finishes with a slide transition.
            new CustomToolbar(this, StringResource.account, showInfoIcon: false, customBackAction: () => { TransitionHelper.Finish(this, TransitionAnimationType.SlideLeftRight); });

            viewModel = new ViewModelProvider(this).Get(Java.Lang.Class.FromType(typeof(ManageAccountViewModel))) as ManageAccountViewModel;
            // This activity is both lifecycle owner and observer, so all three streams stop
            // delivering after destruction and each one lands in OnChanged.
            viewModel?.GetApiStatus().Observe(this, this);
            viewModel?.GetApiResponse().Observe(this, this);
            viewModel?.GetMyAccountCurrentDetails().Observe(this, this);

            tv_name = FindViewById<TextviewPrimary>(Resource.Id.tv_name);
            // Styled with empty text; PopulateFields supplies the values.
            FontHelper.SetStyle(this, tv_name, string.Empty, Portable.Enums.FontSizeType.s_16_sp, Portable.Enums.FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);

            tv_email_address = FindViewById<TextviewPrimary>(Resource.Id.tv_email_address);
            FontHelper.SetStyle(this, tv_email_address, string.Empty, Portable.Enums.FontSizeType.s_16_sp, Portable.Enums.FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

            InitialiseRecyclerViewRows();

            // Created once and reused for every password row click.
            myAccountChangePasswordBottomSheet = new MyAccountChangePasswordBottomSheet();

            try
            {
                await viewModel?.GetUserDetails();
            }
            catch (UnauthorisedException)
            {
                base.LogUserOut(this);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Re-reads the singleton each time the activity returns to the foreground, so details
            // changed while away appear here.
            PopulateFields();
            // Subscribed in OnResume and removed in OnPause, so updates are handled only while in
            // the foreground. Removing a handler that is not subscribed, as OnDestroy may do, has
            // no effect.
            LorviTraGeneralSettingsManager.Instance.ConfigSettingsUpdated += OnLorviTraGeneralSettingsUpdated;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            LorviTraGeneralSettingsManager.Instance.ConfigSettingsUpdated -= OnLorviTraGeneralSettingsUpdated;
        }

        protected override void OnPause()
        {
            base.OnPause();
            LorviTraGeneralSettingsManager.Instance.ConfigSettingsUpdated -= OnLorviTraGeneralSettingsUpdated;
        }

        private void OnLorviTraGeneralSettingsUpdated(object sender, EventArgs e)
        {
            // The view change is posted to the main thread. A new adapter is built so that row 2's
            // title reflects the current delivery-preferences flag.
            RunOnMainThread(() =>
            {
                FindViewById<RecyclerView>(Resource.Id.clickableListRecyclerView)?.SetAdapter(new GenericListAdapter(this, GetRowsDefinition(), this));
            });
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Acts only when the result carries the save-credentials request code and an OK
            // result; other results are ignored.
            if (requestCode == BiometricsHelper.SaveCredentialsCode && resultCode == Result.Ok)
            {
                Toast.MakeText(this, "Credentials saved", ToastLength.Short).Show();
            }
        }

        private void InitialiseRecyclerViewRows()
        {
            RecyclerView recyclerView = FindViewById<RecyclerView>(Resource.Id.clickableListRecyclerView);
            recyclerView.NestedScrollingEnabled = false; // recycle view will trap focus when scrolling
            // Adds a vertical divider between rows, and a linear manager stacks them top to
            // bottom.
            recyclerView.AddItemDecoration(new DividerItemDecoration(this, DividerItemDecoration.Vertical));
            recyclerView.SetLayoutManager(new LinearLayoutManager(this));
            recyclerView.SetAdapter(new GenericListAdapter(this, GetRowsDefinition(), this));
        }

        /// <summary>
        /// Order matters: indices 0 to 5 here must match the cases in RowClicked. Marketing
        /// preferences uses the external-page icon because that row opens a browser.
        /// </summary>
        private List<GenericListAdapterModel> GetRowsDefinition()
        {
            return new List<GenericListAdapterModel>
            {
                new GenericListAdapterModel { Title = StringResource.personal_details, RightIconResourceId = Resource.Drawable.arrow },
                new GenericListAdapterModel { Title = StringResource.password, RightIconResourceId = Resource.Drawable.arrow },
                new GenericListAdapterModel { Title = LorviTraGeneralSettingsManager.Instance.ShowDeliveryPreferencesMenuOption ? StringResource.address_and_delivery_preferences : StringResource.address, RightIconResourceId = Resource.Drawable.arrow },
                new GenericListAdapterModel { Title = StringResource.contact_numbers, RightIconResourceId = Resource.Drawable.arrow },
                new GenericListAdapterModel { Title = StringResource.marketing_preferences, RightIconResourceId = Resource.Drawable.external_page_image },
                new GenericListAdapterModel { Title = StringResource.delete_account, RightIconResourceId = Resource.Drawable.arrow }
            };
        }

        /// <summary>
        /// Null checks guard against calls before the views are looked up. The name joins the first
        /// and last names with a space, so two empty parts give a single space.
        /// </summary>
        private void PopulateFields()
        {
            if (tv_email_address != null)
            {
                tv_email_address.Text = MyAccountDetails.Instance.Email;
            }

            if (tv_name != null)
            {
                tv_name.Text = MyAccountDetails.Instance.FirstName + " " + MyAccountDetails.Instance.LastName;
            }
        }

        /// <summary>
        /// Copies five fields directly. Title is kept only when it exactly equals an entry in
        /// PersonalDetailsHelper.Titles(); a null or unknown value, or a different case, becomes
        /// empty.
        /// </summary>
        private void UpdateMyAccountDetailsInstance(MyAccountDetails details)
        {
            MyAccountDetails.Instance.Email = details.Email;
            MyAccountDetails.Instance.FirstName = details.FirstName;
            MyAccountDetails.Instance.LastName = details.LastName;
            MyAccountDetails.Instance.MobileNumber = details.MobileNumber;
            MyAccountDetails.Instance.HomeNumber = details.HomeNumber;
            string existingTitle = PersonalDetailsHelper.Titles()
                .Where(x => x.Equals(details.Title))
                .FirstOrDefault();

            if (!string.IsNullOrEmpty(existingTitle))
            {
                MyAccountDetails.Instance.Title = existingTitle;
            }
            else
            {
                MyAccountDetails.Instance.Title = string.Empty;
            }
        }

        /// <summary>
        /// The three checks are independent. Each one tests the Java type, then JavaCasts to reach
        /// the managed wrapper.
        /// </summary>
        public void OnChanged(Java.Lang.Object p0)
        {
            if (p0 is ApiStatusLiveData)
            {
                if (Extensions.JavaCast<ApiStatusLiveData>(p0) is ApiStatusLiveData apiStatusLiveData)
                {
                    UpdateLoadingDialogStatus(apiStatusLiveData.ApiStatus);
                }
            }

            if (p0 is ApiResponseLiveData)
            {
                if (Extensions.JavaCast<ApiResponseLiveData>(p0) is ApiResponseLiveData responseData)
                {
                    // Only failures show a dialog. Try again repeats the fetch with the same
                    // logout on unauthorised, and Cancel just closes the dialog.
                    if (!responseData.IsSuccess)
                    {
                        TooltipDialog errorDialog = new TooltipDialog(this, StringResource.oops, responseData.ErrorMessage);
                        errorDialog.AddPositiveButton(this, StringResource.try_again, async delegate
                        {
                            try
                            {
                                await viewModel?.GetUserDetails();
                            }
                            catch (UnauthorisedException)
                            {
                                base.LogUserOut(this);
                            }
                        });

                        errorDialog.AddNegativeButton(this, StringResource.cancel, () =>
                        {
                        });
                        errorDialog.Show();
                    }
                }
            }

            if (p0 is MyAccountDetails)
            {
                // The singleton is updated before PopulateFields, which reads only from it.
                if (Extensions.JavaCast<MyAccountDetails>(p0) is MyAccountDetails myAccountDetails)
                {
                    UpdateMyAccountDetailsInstance(myAccountDetails);
                    PopulateFields();
                }
            }
        }

        /// <summary>
        /// Uses the Google Play Services Credentials API with the lower-cased account email as the
        /// identifier. Nothing is saved if the client is null, and the outcome goes to
        /// SaveCredentialsCompleteListener.
        /// </summary>
        public void SaveCredentials(string password)
        {
            var credentialsClient = global::Android.Gms.Auth.Api.Credentials.Credentials.GetClient(this);
            var credential = new global::Android.Gms.Auth.Api.Credentials.Credential.Builder(MyAccountDetails.Instance.Email.ToLower())
                .SetPassword(password)
                .Build();
            if (credentialsClient != null)
            {
                _ = credentialsClient.Save(credential).AddOnCompleteListener(new SaveCredentialsCompleteListener(this));
            }
        }

        /// <summary>
        /// Dispatches by position rather than title, matching the order in GetRowsDefinition.
        /// Positions outside 0 to 5 do nothing.
        /// </summary>
        void Interface.IGenericListAdapter.RowClicked(int position, string title)
        {
            switch (position)
            {
                case 0: // Personal Details
                    // Analytics - Manage account - personal details event
                    TealiumHelper.TrackEvent(Application, TealiumViewType.ManageAccount.PersonalDetailsEvent);

                    TransitionHelper.StartActivity<MyAccountPersonalDetailsActivity>(this, thisViewType, TransitionAnimationType.None);
                    break;
                case 1: // Change password
                    // Analytics - Manage account - Change Password
                    TealiumHelper.TrackView(Application, TealiumViewType.ChangePassword);
                    TealiumHelper.TrackEvent(Application, TealiumViewType.ManageAccount.PasswordEvent);

                    myAccountChangePasswordBottomSheet?.Show(SupportFragmentManager, "changePasswordBottomSheet");
                    break;
                case 2: // Address
                    // Analytics - Manage account - Address
                    TealiumHelper.TrackEvent(Application, LorviTraGeneralSettingsManager.Instance.ShowDeliveryPreferencesMenuOption ? TealiumViewType.ManageAccount.AddressAndDeliveryPreferencesEvent : TealiumViewType.ManageAccount.AddressEvent);

                    TransitionHelper.StartActivity<MyAccountAddressActivity>(this, thisViewType, TransitionAnimationType.None);
                    break;
                case 3: // Contact numbers
                    // Analytics - Manage account - Contact Numbers
                    TealiumHelper.TrackEvent(Application, TealiumViewType.ManageAccount.ContactNumbersEvent);
                    TransitionHelper.StartActivity<MyAccountContactNumbersActivity>(this, thisViewType, TransitionAnimationType.None);
                    break;
                case 4: // Marketing preferences
                    // Analytics - Manage account - Marketing preferences
                    TealiumHelper.TrackEvent(Application, TealiumViewType.ManageAccount.MarketingPreferencesEvent);
                    // Opens the marketing preferences URL, with parameters appended, in an
                    // external browser; the call is not awaited.
                    LinkHelper.BrowserOpenAsync(LinkHelper.AppendUrlParameters(UrlStringResource.marketing_preferences), BrowserLaunchMode.External);
                    break;
                case 5: // Delete account
                    // Analytics - Manage account - Delete Account
                    TealiumHelper.TrackEvent(Application, TealiumViewType.ManageAccount.DeleteAccountEvent);

                    TransitionHelper.StartActivity<MyAccountDeleteActivity>(this, thisViewType, TransitionAnimationType.None);
                    break;
            }
        }
    }
}
