/*
 * Keeps a local store of tracked-item notifications in step with the tracking service and exposes
 * the stored list and unvisited count as public fields. SubscribeNotificationsAsync and
 * ReceivedValidTokenAsync both reach GetNotificationsAsync through the isApiCalled flag. That
 * method fetches pending items with keychain credentials, writes them to the store, reloads the
 * fields and raises NotificationsUpdated. The other public methods change the store and then
 * reload the same fields. Tracking-history lookups add or refresh entries through
 * AddTrackingHistoryNotification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.MyTrackedItems;
using Library.SelveTor.Portable.Models.SqlLite;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Models.WebService.Args;
using Library.SelveTor.Portable.Network;
using Library.SelveTor.Portable.Network.ApiUrls;
using Library.SelveTor.Portable.Network.HelperNetwork;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.SqlLite;

namespace Library.SelveTor.Shared.Notification
{
    public abstract class NotificationsManagerBase
    {
        public int UnvisitedCount;
        public bool CheckedNotifications;

        public VisitedMailPieces LastVisitedNotification;
        public EventHandler NotificationsUpdated;
        public List<VisitedMailPieces> Notifications = new List<VisitedMailPieces>();

        protected readonly string Xacfsensordata = "X-acf-sensor-data";

        private readonly SqlVisitedMailPieces sqlVisitedMailPieces = new SqlVisitedMailPieces();

        public abstract HttpClient GetHttpClient();
        public abstract HttpHelperModel GetHelperModel();
        public abstract KeyChainHelper GetKeyChainHelper();

        /// <summary>
        /// Shared by both entry points so that a fetch already running is not started a second
        /// time.
        /// </summary>
        private bool isApiCalled = false;

        private async Task<MyTrackedItemsModel> GetMyTrackedItemsAsync()
        {
            MyTrackedItemsModel response = null;

            var client = GetHttpClient();
            var uri = MyTrackedItemsUrl.GetLoggedInProtectedPendingItemsUrl();

            var keyChainHelper = GetKeyChainHelper();

            // The key of the stored "User Info" entry is sent as the client id header.
            var userInfoToken = keyChainHelper.GetKeyChainValue("User Info");
            var userInfo = userInfoToken.Key;

            var bearer = keyChainHelper.GetKeyChainValue("Bearer");

            var requestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Get,
                RequestUri = new Uri(uri),
            };
            requestMessage.Headers.Add("Accept", "application/json");
            requestMessage.Headers.Add("x-ibm-client-id", userInfo);
            requestMessage.Headers.Add("origin", "consumermobile.selvetor.com");
            // The Bearer entry's Value becomes the auth scheme and its Key the parameter.
            requestMessage.Headers.Authorization = new AuthenticationHeaderValue(bearer.Value, bearer.Key);

            requestMessage.Headers.Add(Xacfsensordata, Akamai.CYFMonitor.SensorData);

            // Limits the request to 25 seconds; when that passes, SendAsync throws
            // OperationCanceledException and the first catch handles it.
            var cancellationToken = new CancellationTokenSource(TimeSpan.FromSeconds(25));

            try
            {

                using (var result = await client.SendAsync(requestMessage, cancellationToken.Token))
                {
                    if (result.IsSuccessStatusCode)
                    {
                        var content = await result.Content.ReadAsStringAsync();
                        response = JsonHelper.Deserialize<MyTrackedItemsModel>(content);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Tells a timeout apart from other cancellation by whether this token source was
                // cancelled.
                SentryAnalyticsHelper.TrackEvent(cancellationToken.IsCancellationRequested
                  ? "Cancelled from Timeout"
                  : "OperationCanceledException - Something went Wrong Timeout");
            }
            catch (Exception ex)
            {
                SentryAnalyticsHelper.TrackEvent(NetworkRequestHelper.NetworkNoConnectionError(ex)
                    ? "Network Connection Error"
                    : "Exception - Network Connection Error");
            }

            // Null after a non-success status, a timeout or any other exception, and callers treat
            // null as having no new items.
            return response;
        }

        public async Task ReceivedValidTokenAsync()
        {
            if (isApiCalled == false)
            {
                isApiCalled = true;
                await GetNotificationsAsync();
                isApiCalled = false;
            }
        }

        public async Task SubscribeNotificationsAsync()
        {
            var helperModel = GetHelperModel();
            var accessToken = helperModel.AccessToken;
            var accessTokenDateTime = helperModel.AccessTokenDateTime;
            var accessTokenExpiresIn = helperModel.AccessTokenExpiresIn;
            // The fetch runs only with a valid access token; otherwise nothing is loaded and the
            // flag is cleared.
            if (TokenHelper.IsAccessTokenValid(accessToken, accessTokenDateTime, accessTokenExpiresIn))
            {
                if (isApiCalled == false)
                {
                    isApiCalled = true;
                    await GetNotificationsAsync();
                    isApiCalled = false;
                }
            }
            else
            {
                isApiCalled = false;
            }
        }

        private async Task GetNotificationsAsync()
        {
            // Loads the stored data first, so the fields are current even when the network call
            // returns nothing.
            UnvisitedCount = sqlVisitedMailPieces.GetAmountUnvisited();
            Notifications = sqlVisitedMailPieces.GetAll();

            var model = await GetMyTrackedItemsAsync();
            if (model?.Mailpieces != null)
            {
                AddNotification(model);
                UnvisitedCount = sqlVisitedMailPieces.GetAmountUnvisited();
                Notifications = sqlVisitedMailPieces.GetAll();
            }

            // Subscribers are told even when the fetch failed, and they then see only the stored
            // data.
            CheckedNotifications = true;
            NotificationsUpdated?.Invoke(this, new EventArgs());

            // Pruning runs after the event, so the list just published may still hold items this
            // call removes.
            sqlVisitedMailPieces.RemoveOldItems();
        }

        private void AddNotification(MyTrackedItemsModel trackedItemsModel)
        {
            foreach (var mailpieces in trackedItemsModel.Mailpieces)
            {
                sqlVisitedMailPieces.Add(new VisitedMailPieces
                {
                    MailPieceId = mailpieces.MailPieceId,
                    Alias = mailpieces.Alias,
                    StatusCategory = mailpieces.StatusCategory,
                    EstimatedDelivery = mailpieces.EstimatedDelivery ?? new EstimatedDelivery(),
                    LastEventCode = mailpieces.LastEventCode,
                    LastEventDateTime = mailpieces.LastEventDateTime,
                    CarrierShortName = mailpieces.CarrierShortName,
                    PostieAliasName = mailpieces.PostieAliasName,
                    IsTrackingHistoryItem = false
                });
            }
        }

        /// <summary>
        /// Each mutator reloads the count and list afterwards, so the public fields never lag the
        /// store.
        /// </summary>
        public void SoftDelete(string mailPieceId)
        {
            sqlVisitedMailPieces.SoftDelete(mailPieceId);
            UnvisitedCount = sqlVisitedMailPieces.GetAmountUnvisited();
            Notifications = sqlVisitedMailPieces.GetAll();
        }

        public void SetAllVisited()
        {
            sqlVisitedMailPieces.SetAllVisited();
            UnvisitedCount = sqlVisitedMailPieces.GetAmountUnvisited();
            Notifications = sqlVisitedMailPieces.GetAll();
        }

        public void RemoveAllNotifications()
        {
            sqlVisitedMailPieces.RemoveAll();
            UnvisitedCount = sqlVisitedMailPieces.GetAmountUnvisited();
            Notifications = sqlVisitedMailPieces.GetAll();
        }

        public void SetHasPendingItemEventsBeenTriggered(string mailPieceId)
        {
            sqlVisitedMailPieces.SetHasPendingItemsEventsBeenTriggered(mailPieceId);
        }
        
        public void AddTrackingHistoryNotification(MailPieces trackApiResponse)
        {
            var existing = sqlVisitedMailPieces.GetNotification(trackApiResponse.MailPieceId);
            // True when the response has an estimated date of today or later, or no date but at
            // least one window bound. For example, a date of yesterday with no window gives false.
            bool datesDifferent = (trackApiResponse.EstimatedDelivery.Date != null
                                   && trackApiResponse.EstimatedDelivery.Date?.Date >= DateTime.Today.Date)
                                  || (trackApiResponse.EstimatedDelivery.Date == null
                                      && (trackApiResponse.EstimatedDelivery.StartOfEstimatedWindow != null
                                          || trackApiResponse.EstimatedDelivery.EndOfEstimatedWindow != null));

            // Looks up the stored row for the same id; when none exists, existing is null and the
            // match fails.
            var existingEstimatedDeliveryDB = sqlVisitedMailPieces.GetItems().FirstOrDefault(x => x.MailPieceId.Equals(existing?.MailPieceId));
            
            // A stored row with a blobbed estimate is replaced by the current response when the
            // new dates do not qualify.
            if (existingEstimatedDeliveryDB != null && !string.IsNullOrWhiteSpace(existingEstimatedDeliveryDB.EstimatedDeliveryBlobbed) && !datesDifferent)
            {
                sqlVisitedMailPieces.Delete(existingEstimatedDeliveryDB);
                AddNotificationFromTrackingHistory();
            }
            
            // The existing row read earlier is still used here, even if the branch above deleted
            // and re-added it.
            if (existing == null)
            {
                if (datesDifferent)
                {
                    AddNotificationFromTrackingHistory();
                    SetVisited();
                }
            }
            else
            {
                bool existingHasDates = existing.EstimatedDelivery.Date != null || existing.EstimatedDelivery.StartOfEstimatedWindow != null || existing.EstimatedDelivery.EndOfEstimatedWindow != null;
                // A new entry is added when stored dates are missing and the new ones qualify, or
                // when both have dates and the response's last event is later.
                if ((!existingHasDates && datesDifferent)
                    || (existingHasDates && datesDifferent && existing.LastEventDateTime < (trackApiResponse.LastEventDateTime)))
                {
                    AddNotificationFromTrackingHistory();
                }
                SetVisited();
            }

            void SetVisited()
            {
                sqlVisitedMailPieces.SetVisited(trackApiResponse.MailPieceId);
                Notifications = sqlVisitedMailPieces.GetAll();
                LastVisitedNotification = sqlVisitedMailPieces.GetNotification(trackApiResponse.MailPieceId);
            }

            void AddNotificationFromTrackingHistory()
            {
                sqlVisitedMailPieces.Add(new VisitedMailPieces
                {
                    MailPieceId = trackApiResponse.MailPieceId,
                    Alias = trackApiResponse.Alias,
                    StatusCategory = trackApiResponse.StatusCategory,
                    EstimatedDelivery = trackApiResponse.EstimatedDelivery ?? new EstimatedDelivery(),
                    LastEventCode = trackApiResponse.LastEventCode,
                    LastEventDateTime = trackApiResponse.LastEventDateTime,
                    CarrierShortName = trackApiResponse.CarrierShortName,
                    IsTrackingHistoryItem = true
                });
            }
        }
    }
}
