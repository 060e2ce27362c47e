using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Models.WebService;

namespace Library.SelveTor.Portable.Utils.MonkeyCache
{
    /// <summary>
    /// Senders of the tracked items and their logos, kept for a day: the list is refreshed from
    /// the summary once it is older, and a logo is fetched the first time a row shows its sender.
    /// </summary>
    public static class MonkeyCacheTrackAnItem
    {
        private static readonly TimeSpan Lifetime = TimeSpan.FromDays(1);
        private static SenderLogoMappingModel cache;
        private static DateTime cachedAt;

        public static bool ShouldUpdateCache()
        {
            return cache == null || DateTime.Now - cachedAt > Lifetime;
        }

        /// <summary>Senders already cached keep their logo.</summary>
        public static void SetCache(SenderLogoMappingModel model)
        {
            foreach (var sender in model.Senders)
            {
                sender.SenderLogo ??= cache?.Senders.FirstOrDefault(x => x.SenderName == sender.SenderName && x.SenderLogoUrl == sender.SenderLogoUrl)?.SenderLogo;
            }
            cache = model;
            cachedAt = DateTime.Now;
        }

        /// <summary>The cached sender, its logo fetched if missing; null for a sender not cached.</summary>
        public static async Task<SenderLogoDetails> GetSenderLogoDetails(HttpClient client, string senderName)
        {
            var details = cache?.Senders.FirstOrDefault(x => string.Equals(x.SenderName, senderName, StringComparison.OrdinalIgnoreCase));
            if (details != null && details.SenderLogo == null && !string.IsNullOrWhiteSpace(details.SenderLogoUrl))
            {
                try
                {
                    using var response = await client.GetAsync(details.SenderLogoUrl);
                    if (response.IsSuccessStatusCode)
                    {
                        details.SenderLogo = await response.Content.ReadAsByteArrayAsync();
                    }
                }
                catch (Exception ex)
                {
                    SentryAnalyticsHelper.TrackException(typeof(MonkeyCacheTrackAnItem), ex, nameof(GetSenderLogoDetails));
                }
            }
            return details;
        }
    }
}
