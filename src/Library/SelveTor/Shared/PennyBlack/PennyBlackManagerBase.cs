using System.Collections.Generic;
using System.Net.Http;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Utils.PennyBlack;
using Library.SelveTor.Shared.Encryption;

namespace Library.SelveTor.Shared.PennyBlack
{
    /// <summary>
    /// The barcoded and AR stamps' settings from the app config, for the whole process. Until a
    /// config arrives, adding a video is offered, the Sunday upgrade is not and no AR stamp is known.
    /// </summary>
    public abstract class PennyBlackManagerBase
    {
        public UpgradeToSundayDeliveryOption UpgradeToSundayDeliveryOption { get; private set; }

        public AddVideoMessageOption AddVideoMessageOption { get; private set; }

        public Dictionary<string, ApiARStampVideo> ARStampVideos { get; private set; } = new();

        public abstract HttpClient GetHttpClient();

        public abstract KeyChainHelper GetKeyChainHelper();

        /// <summary>
        /// A null settings object keeps the current values. isConfigSettingsUpdate is true when the
        /// settings come from a fresh config (the options it leaves out are then switched off).
        /// </summary>
        public void Init(PennyBlackSettings settings, bool isConfigSettingsUpdate)
        {
            if (settings == null)
            {
                return;
            }
            if (isConfigSettingsUpdate || settings.UpgradeToSundayDeliveryOption != null)
            {
                UpgradeToSundayDeliveryOption = settings.UpgradeToSundayDeliveryOption;
            }
            if (isConfigSettingsUpdate || settings.AddVideoMessageOption != null)
            {
                AddVideoMessageOption = settings.AddVideoMessageOption;
            }
            if (isConfigSettingsUpdate || settings.ARStampVideos != null)
            {
                ARStampVideos = settings.ARStampVideos ?? new Dictionary<string, ApiARStampVideo>();
            }
        }

        /// <summary>
        /// The sender's landing page offers adding a video (unless the config switched it off) and,
        /// for service stamps, the Sunday upgrade when it is active: with neither there is nothing
        /// to show.
        /// </summary>
        public bool PennyBlackLandingPageWouldHaveNoButtons(PBBarcodeParser parser)
        {
            bool addVideo = AddVideoMessageOption?.IsActive ?? true;
            bool upgrade = UpgradeToSundayDeliveryOption?.IsActive == true && PBBarcodeHelper.IsAnyServiceStamp(parser);
            return !addVideo && !upgrade;
        }
    }
}
