/*
 * Turns an incoming deep-link URI, or an identifier passed in directly, into one pending
 * AppLinkReferenceData held in static state. The Create methods overwrite ReferenceData. HasData
 * lets a caller check whether a link is waiting, and ClearData discards it once handled; nothing
 * here consumes it.
 */
using System.Text.RegularExpressions;
using Android.Net;
using SelveTor.Droid.Enums;

namespace SelveTor.Droid.HelperGeneral
{
    public static class AppLinkManager
    {
        public static AppLinkReferenceData ReferenceData { get; private set; }

        /// <summary>
        /// Keywords are tested in a fixed order with word boundaries, so a URI containing more than
        /// one keyword takes the first matching branch. A URI that matches none leaves any earlier
        /// ReferenceData in place.
        /// </summary>
        public static void CreateUriReferenceData(Android.Net.Uri data)
        {
            string uri = data.ToString();

            if (Regex.IsMatch(uri, @"\b(track-your-item|tracking-results)\b"))
            {
                // Requires the literal "tracking-results/"; a track-your-item URI without it
                // is ignored.
                var trackingParts = data.ToString().Split("tracking-results/");
                if (trackingParts.Length < 2)
                    return;
                // Only the first segment after the marker is kept:
                // .../tracking-results/AB123/details yields AB123.
                var splitRef = trackingParts[1].Split("/");
                ReferenceData = new AppLinkReferenceData(ActivityType.TrackItemActivity, splitRef[0]);
            }
            else if (Regex.IsMatch(uri, @"\b(collection)\b"))
            {
                // Takes the text after the first "=" up to the next "=", with no URL decoding; a
                // URI without "=" is ignored.
                var collectionParts = uri.Split("=");
                if (collectionParts.Length < 2)
                    return;
                var splitRef = collectionParts[1];
                ReferenceData = new AppLinkReferenceData(ActivityType.ConsumerCollection, splitRef);
                return;
            }
            else if (Regex.IsMatch(uri, @"\b(downloadapp)\b"))
            {
                ReferenceData = new AppLinkReferenceData(ActivityType.DownloadApp, string.Empty);
            }
            else if (Regex.IsMatch(uri, @"\b(change-your-delivery-options)\b"))
            {
                ReferenceData = new AppLinkReferenceData(ActivityType.DeliveryPreferences, string.Empty);
            }
            else if (Regex.IsMatch(uri, @"\b(epop)\b"))
            {
                ReferenceData = new AppLinkReferenceData(ActivityType.EPop, string.Empty);
            }
        }

        /// <summary>
        /// Every identifier passed here is stored as a tracking reference for the track-item
        /// activity.
        /// </summary>
        public static void CreateFirebaseReferenceData(string data)
        {
            ReferenceData = new AppLinkReferenceData(ActivityType.TrackItemActivity, data);
        }
        
        public static void CreateEpopReferenceData(string data)
        {
            // This uses ActivityType.ProofOfPosting, which is a different value from the
            // ActivityType.EPop chosen for epop URIs.
            ReferenceData = new AppLinkReferenceData(ActivityType.ProofOfPosting, data);
        }

        public static bool HasData()
        {
            return ReferenceData != null;
        }

        public static void ClearData()
        {
            ReferenceData = null;
        }
    }
}
