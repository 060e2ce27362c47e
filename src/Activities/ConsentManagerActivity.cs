/*
 * Base for activities that show the consent manager dialog. OnCreate may revoke stored consent for
 * the version being installed and, unless a subclass turns off AutoDisplayConsentManager, fetches
 * consent data when TealiumConsentHelper says the dialog should appear. The HTTP request reports
 * back through Success. It shows the first-time dialog, or, after ChangeConsentPrefences has set
 * isPrefEdit, marks the stored consent in the model and shows the change-preferences dialog.
 * Network failures produce a retry dialog only when the activity is a SettingsActivity.
 */
using System.Linq;
using Android.OS;
using Android.Runtime;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.ConsentManager;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.General;
using Library.SelveTor.Portable.Interfaces;

namespace SelveTor.Droid.Activities
{
    public abstract class ConsentManagerActivity : Base.BaseActivity, INetworkAndHttpClient<ConsentManagerModel>
    {
        /// <summary>
        /// Set by ChangeConsentPrefences and never reset, so once set, every later Success on this
        /// instance takes the edit path.
        /// </summary>
        private bool isPrefEdit;

        /// <summary>
        /// Subclasses override this with false to stop the automatic check, and can still call
        /// DisplayIfNotConsented or ChangeConsentPrefences themselves.
        /// </summary>
        protected virtual bool AutoDisplayConsentManager { get; } = true;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Both the revoke step and the display check run before base.OnCreate, and the revoke
            // runs first.
            if (OnboardingHelper.IsUpdatingToVersion("16.6"))
            {
                TealiumConsentHelper.PermanentlyRevokeUserConsentCategories_Internal();
            }

            if (AutoDisplayConsentManager)
            {
                DisplayIfNotConsented();
            }

            base.OnCreate(savedInstanceState);
        }
        
        public void Success(ConsentManagerModel model)
        {
            if (isPrefEdit)
            {
                // Each stored category id sets HasConsented to true on every category with that
                // id. Optional categories still unset then become false, and required ones stay
                // unset. Example: stored ids {2} with categories 1 (optional), 2 and 3 (required)
                // give 1 false, 2 true and 3 unset.
                var setConsent = TealiumConsentHelper.GetUserConsentCategoryIds(Application);

                for (var i = 0; i < setConsent.Length; i++)
                {
                    var id = setConsent[i];
                    foreach (var cat in model.SecondPage.Categories.Where(c => c.ConsentManagerCategoryId == id))
                    {
                        cat.HasConsented = true;
                    }
                }

                foreach (var cat in model.SecondPage.Categories.Where(c => c.IsOptional && !c.HasConsented.HasValue))
                {
                    cat.HasConsented = false;
                }

                DisplayChangePreferencesDialog(model);
            }
            else
                DisplayDialog(model);
        }

        public void ChangeConsentPrefences()
        {
            isPrefEdit = true;
            GetConsentData();
        }

        protected void DisplayDialog(ConsentManagerModel model)
        {
            var ft = SupportFragmentManager.BeginTransaction();
            new ConsentDialogContainerFragment(model, Application).Show(ft, "consentDialog");
        }

        private void DisplayChangePreferencesDialog(ConsentManagerModel model)
        {
            var ft = SupportFragmentManager.BeginTransaction();
            var d = new ConsentDialogContainerFragment(model, Application);
            d.ConfigureConsentCategories();
            d.Show(ft, "consentDialog");
        }

        private void GetConsentData()
        {
            // The request is signed with the key chain value under the name shown, and it reports
            // back to this activity through Success or the explicit interface members below.
            var gatewayManager = new KeyChainHelper().GetKeyChainValue("GateWay CManagerJWT");
            new HttpClientRequestConsentManager(this, BaseHelper.CreateHttpHelperModel(this), gatewayManager.Key).StartRequestConsentManager();
        }

        protected void DisplayIfNotConsented()
        {
            if (TealiumConsentHelper.ShouldShowDialog(Application))
                GetConsentData();
        }

        void INetworkAndHttpClient<ConsentManagerModel>.FailedNetwork(NetworkError model)
        {
            // Outside SettingsActivity a failure shows nothing. Here Try again calls
            // ChangeConsentPrefences, so the retry always takes the edit path, and a null model or
            // blank message falls back to the generic text.
            if (this is SettingsActivity)
            {
                var models = new TooltipDialog(this, StringResource.oops,
                    string.IsNullOrWhiteSpace(model?.Message) ? StringResource.something_went_wrong_ : model.Message);
                models.AddPositiveButton(this, StringResource.try_again, ChangeConsentPrefences);
                models.AddNegativeButton(this, StringResource.cancel, () => { });
                models.Show();
            }
        }

        void INetworkAndHttpClient<ConsentManagerModel>.UnauthorisedRequest(string responseString)
        {
        }
    }
}
