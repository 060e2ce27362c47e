/*
 * Builds the settings rows for the title-and-rows base screen. The cookie consent and
 * notifications rows are always present. A biometrics row is added only for a signed-in user whose
 * device has biometrics enrolled. The rows are worked out each time GetRowsDefinition runs.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.RecycleView.Adapter;

namespace SelveTor.Droid.Activities
{
    /// <summary>
    /// App settings: the cookie consent (reopens the consent dialog on its categories), the
    /// system's notification settings of the app and, for a signed-in user on a device with
    /// biometrics, log-in with biometrics.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class SettingsActivity : BaseTitleDescriptionListOfRowsActivity
    {
        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.More_Settings;

        protected override string GetTitle() => StringResource.app_settings;

        protected override List<RecyclerViewRowTitleDescription> GetRowsDefinition()
        {
            var rows = new List<RecyclerViewRowTitleDescription>
            {
                new RecyclerViewRowTitleDescription
                {
                    Title = StringResource.change_cookie_consent,
                    Action = () =>
                    {
                        // The analytics event is recorded before the consent preferences are
                        // reopened.
                        TealiumHelper.TrackEvent(Application, TealiumViewType.More_Settings.ChangeConsentPreferencesEvent);
                        ChangeConsentPrefences();
                    }
                },
                new RecyclerViewRowTitleDescription
                {
                    Title = StringResource.notifications,
                    Action = () =>
                    {
                        // Opens the system's notification settings for this app, which is named by
                        // its PackageName in the ExtraAppPackage extra.
                        var intent = new Intent(Android.Provider.Settings.ActionAppNotificationSettings);
                        intent.PutExtra(Android.Provider.Settings.ExtraAppPackage, PackageName);
                        StartActivity(intent);
                    }
                }
            };
            // Because of short-circuiting, anonymous users never create a BiometricService. Both
            // checks must pass for the biometrics row to appear.
            if (!LoginTokenHelper.IsAnonymousUser && new BiometricService(this).HasBiometricsEnrolled())
            {
                rows.Add(new RecyclerViewRowTitleDescription
                {
                    Title = StringResource.log_in_with_biometrics,
                    Action = () => BiometricsHelper.AskToUseBiometrics(this, BiometricsActivity.BiometricsType.Settings)
                });
            }
            // Returns two rows, or three when the biometrics row was added.
            return rows;
        }
    }
}
