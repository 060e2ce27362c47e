/*
 * Sends a saved anonymous tracking number on to the tracking service once. It reads the stored
 * entry and stops if there is none or its token has expired. It also refuses identifiers
 * containing "later", logging an analytics event instead. Otherwise it tracks the number and then
 * deletes the stored entry.
 */
using Library.SelveTor.Portable.Service;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.SqlLite;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace SelveTor.Droid.JourneyAnonymous
{
    public class AnonLastTrackedService
    {
        private readonly SqlAnonTrackingNumber lastTrackedItemService = new SqlAnonTrackingNumber();
        private readonly TrackItemService trackAnItemService = new TrackItemService();

        public async Task SetLastTrackedNumberAsync()
        {
            var lastTrackingNumber = lastTrackedItemService.Get();

            // The comparison uses local time, and an expired entry is returned from without
            // calling Remove, so it stays stored.
            if (lastTrackingNumber == null || DateTime.Now >= lastTrackingNumber.TokenExpirationTime)
            {
                return;
            }

            var mailpieceId = lastTrackingNumber?.Value ?? string.Empty;
            // The match ignores case, so "Later" or "LATER" also stop the call here, again leaving
            // the entry stored.
            if (mailpieceId.Contains("later", StringComparison.OrdinalIgnoreCase))
            {
                var className = GetType()?.FullName + "." + MethodBase.GetCurrentMethod()?.Name;
                var methodName = GetType()?.Name + "." + MethodBase.GetCurrentMethod()?.Name;

                var errorMessage = "MailPieceId contains word 'later'. Network call to '/mailpieces/v3/{MailPieceId}/events' has been aborted - ";
                SentryAnalyticsHelper.TrackExtendedEvent(errorMessage + methodName, new Dictionary<string, string>
                {
                    {"Method", className},
                    {"MailPieceId", mailpieceId}
                });

                return;
            }

            await trackAnItemService.TrackAsync(lastTrackingNumber.Value);
            // This runs only if TrackAsync completes without throwing, so a failed track leaves
            // the number stored.
            lastTrackedItemService.Remove();
        }

    }
}
