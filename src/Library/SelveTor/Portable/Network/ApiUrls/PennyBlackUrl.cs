using System;
using Library.SelveTor.Portable.Utils.PennyBlack;

namespace Library.SelveTor.Portable.Network.ApiUrls
{
    /// <summary>
    /// The barcoded stamps' video API and the Sunday delivery upgrade page.
    /// </summary>
    public static partial class PennyBlackUrl
    {
        private static string Escape(string value) => Uri.EscapeDataString(value ?? string.Empty);

        public static string GetSundayUpgradeUrl(PBBarcodeParser parser) => BaseUrl.Page("stamps/upgrade?barcode=" + Escape(parser?.Barcode));

        /// <summary>The video of one stamp.</summary>
        public static string GetMediaSearchUrl(string barcode) => BaseUrl.Page("pennyblack/v1/media/search?barcode=" + Escape(barcode));

        /// <summary>The library of videos, optionally those whose title has the search text.</summary>
        public static string GetMediasUrl(string search) => BaseUrl.Page("pennyblack/v1/medias" + (string.IsNullOrWhiteSpace(search) ? string.Empty : "?search=" + Escape(search)));

        public static string GetThumbnailUrl(string mediaId) => BaseUrl.Page($"pennyblack/v1/medias/{Escape(mediaId)}/thumbnail");

        /// <summary>Where a sender puts the chosen video on the stamp.</summary>
        public static string GetStampMediaUrl(string barcode) => BaseUrl.Page($"pennyblack/v1/stamps/{Escape(barcode)}/media");

        /// <summary>The embedded digital message of an AR special stamp, for a content id.</summary>
        public static string GetEmbeddedMediaUrl(int contentId, string referenceId) => BaseUrl.Page($"edm/v1/references/{Escape(referenceId)}/media?contentId={contentId}");
    }

    public static partial class StampsUrl
    {
        /// <summary>The stamp check; guests on a protected journey go through the protected address.</summary>
        public static string GetStampValidateUrl(string barcode, bool protectedJourney)
        {
            string path = "stamps/v1/validate?barcode=" + Uri.EscapeDataString(barcode ?? string.Empty);
            return protectedJourney ? BaseUrl.GetProtectedSelveTorUrl() + "/" + path : BaseUrl.Page(path);
        }
    }
}
