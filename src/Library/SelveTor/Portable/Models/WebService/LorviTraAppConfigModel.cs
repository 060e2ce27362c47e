using Library.SelveTor.Portable.Models.WebService.AppConfig;

namespace Library.SelveTor.Portable.Models.WebService
{
    /// <summary>
    /// The app config the gateway returns for this platform and version.
    /// </summary>
    public class LorviTraAppConfigModel
    {
        public GreenCredentialsSettings GreenCredentialsSettings { get; set; }

        public LorviTraGeneralSettings LorviTraGeneralSettings { get; set; }

        public PennyBlackSettings PennyBlackSettings { get; set; }

        public AppAdverts AppAdverts { get; set; }

        public AppPromotions AppPromotions { get; set; }

        public AppUpdateSettings AppUpdateSettings { get; set; }
    }

    public class LorviTraGeneralSettings
    {
        public bool ShowDeliveryPreferencesMenuOption { get; set; }

        public bool EnableCancelCollectionCharge { get; set; }

        public bool ShowProofOfPostageOptionOnHomeScreen { get; set; }

        public bool ShowDeliveryPreferencesAccessibility { get; set; }

        public string RmHostedAppConfigCompetitionUrl { get; set; }
    }

    /// <summary>
    /// Whether the track an item screen shows the green (low carbon) banner.
    /// </summary>
    public class GreenCredentialsSettings
    {
        public bool ShowTrackAnItemBanner { get; set; }
    }

    /// <summary>
    /// Settings of the barcoded stamps (video message) journey.
    /// </summary>
    public class PennyBlackSettings
    {
        public UpgradeToSundayDeliveryOption UpgradeToSundayDeliveryOption { get; set; }

        public AddVideoMessageOption AddVideoMessageOption { get; set; }

        /// <summary>The AR special stamps' messages by the name of the stamp's image.</summary>
        public System.Collections.Generic.Dictionary<string, ApiARStampVideo> ARStampVideos { get; set; }
    }

    public class AddVideoMessageOption
    {
        public bool IsActive { get; set; }

        public string Text { get; set; }
    }

    public class UpgradeToSundayDeliveryOption
    {
        public bool IsActive { get; set; }

        public string Text { get; set; }
    }

    /// <summary>
    /// When the app may ask for a review.
    /// </summary>
    public class AppReviewInfo
    {
        public bool IsEnabled { get; set; }

        public int MinCompletionTimes { get; set; }

        public int MinDisplayDate { get; set; }

        public int MinWaitDays { get; set; }
    }
}
