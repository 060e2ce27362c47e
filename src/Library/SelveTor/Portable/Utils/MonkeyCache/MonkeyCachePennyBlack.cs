using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Network.ApiUrls;

namespace Library.SelveTor.Portable.Utils.MonkeyCache
{
    /// <summary>
    /// Thumbnails of the barcoded stamps' videos, downloaded once per process and kept by video id.
    /// </summary>
    public static class MonkeyCachePennyBlack
    {
        private static readonly ConcurrentDictionary<string, byte[]> Images = new();

        /// <summary>The thumbnail's bytes, or null when the id is blank or the download fails.</summary>
        public static async Task<byte[]> GetImage(HttpClient client, string mediaId)
        {
            if (string.IsNullOrWhiteSpace(mediaId))
            {
                return null;
            }
            if (Images.TryGetValue(mediaId, out var cached))
            {
                return cached;
            }
            try
            {
                using var response = await client.GetAsync(PennyBlackUrl.GetThumbnailUrl(mediaId));
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }
                var bytes = await response.Content.ReadAsByteArrayAsync();
                Images[mediaId] = bytes;
                return bytes;
            }
            catch (Exception ex)
            {
                SentryAnalyticsHelper.TrackException(typeof(MonkeyCachePennyBlack), ex, nameof(GetImage));
                return null;
            }
        }
    }
}
