using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Enums;

namespace Library.SelveTor.Portable.Utils.MonkeyCache
{
    /// <summary>
    /// Images of the app config and the hosted theme (adverts, promotions, the home top image,
    /// overlays), downloaded once per process and kept by kind, key and address.
    /// </summary>
    public static class MonkeyCacheRmHostedAppConfig
    {
        private static readonly ConcurrentDictionary<string, byte[]> Images = new();

        /// <summary>
        /// The image bytes, or null when the address is blank or the download fails.
        /// </summary>
        public static async Task<byte[]> GetImage(HttpClient client, object key, string url, RmHostedAppImageType type)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return null;
            }
            string cacheKey = $"{type}/{key}/{url}";
            if (Images.TryGetValue(cacheKey, out var cached))
            {
                return cached;
            }
            try
            {
                using var response = await client.GetAsync(url);
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }
                var bytes = await response.Content.ReadAsByteArrayAsync();
                Images[cacheKey] = bytes;
                return bytes;
            }
            catch (Exception ex)
            {
                SentryAnalyticsHelper.TrackException(typeof(MonkeyCacheRmHostedAppConfig), ex, nameof(GetImage));
                return null;
            }
        }
    }
}
