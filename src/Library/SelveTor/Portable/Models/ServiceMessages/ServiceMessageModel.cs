using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Library.SelveTor.Portable.Enums;

namespace Library.SelveTor.Portable.Models.ServiceMessages
{
    /// <summary>
    /// The service messages last fetched, kept for a while so screens show them without asking
    /// the server again.
    /// </summary>
    public static class ServiceMessageModel
    {
        public static readonly TimeSpan CacheLifetime = TimeSpan.FromMinutes(15);

        private static List<ServiceMessage> cachedMessages;
        private static DateTime cachedAt = DateTime.MinValue;

        /// <summary>
        /// Whether the home screen shows the new-message mark on the message centre.
        /// </summary>
        public static bool NewMessageInMessageCenter { get; set; }

        public static bool CanRefreshServiceMessages()
        {
            return cachedMessages == null || DateTime.Now - cachedAt > CacheLifetime;
        }

        /// <summary>
        /// Replaces the cache. The messages carry nothing more to fetch, so the client is not used.
        /// </summary>
        public static void SetCachedServiceMessages(List<ServiceMessage> messages, DateTime fetchedAt, HttpClient httpClient)
        {
            cachedMessages = messages ?? new List<ServiceMessage>();
            cachedAt = fetchedAt;
        }

        /// <summary>
        /// The messages for this audience, newest first: guests see only guest messages; a page id
        /// keeps those of that page; messages already read are left out unless isRead is true.
        /// Null when nothing was fetched yet.
        /// </summary>
        public static List<ServiceMessage> GetCachedServiceMessages(bool isAnonymousUser, InformationMessagePageIds? pageId = null, bool isRead = false)
        {
            return cachedMessages?.Where(x => (!isAnonymousUser || x.ShowToGuests)
                    && (pageId == null || x.PageIds.Contains(pageId.Value))
                    && (isRead || x.MessageUnread))
                .OrderByDescending(x => x.StartTime).ToList();
        }
    }
}
