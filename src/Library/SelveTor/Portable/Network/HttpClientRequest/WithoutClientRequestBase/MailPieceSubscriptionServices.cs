/*
 * Two services subscribe a user to news about one item and cancel that subscription: the push
 * service addresses the item alone, while the updates service addresses the user as well. Each
 * subscribes with a POST and unsubscribes with a DELETE to the same address, and both parse the
 * answer as MailPieceSubscriptionModel through ServiceBase.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Models.Azure;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Network.ApiUrls;

namespace Library.SelveTor.Portable.Network.HttpClientRequest.WithoutClientRequestBase
{
    /// <summary>Push messages about an item, to the devices of the signed-in user.</summary>
    public class AzureMailPieceService : ServiceBase
    {
        public AzureMailPieceService(HttpClient client, HttpHelperModel helperModel) : base(client, helperModel)
        {
        }

        public Task<ApiResponse<MailPieceSubscriptionModel>> Subscribe(string mailPieceId)
        {
            // No body is sent; the item id in the address is all that identifies the subscription
            // here.
            return SendAsync<MailPieceSubscriptionModel>(HttpMethod.Post, TrackingUrl.GetPushSubscription(mailPieceId));
        }

        public Task<ApiResponse<MailPieceSubscriptionModel>> Unsubscribe(string mailPieceId)
        {
            return SendAsync<MailPieceSubscriptionModel>(HttpMethod.Delete, TrackingUrl.GetPushSubscription(mailPieceId));
        }
    }

    /// <summary>The user's delivery updates (email and text) about an item.</summary>
    public class LorviTraMailPieceService : ServiceBase
    {
        public LorviTraMailPieceService(HttpClient client, HttpHelperModel helperModel) : base(client, helperModel)
        {
        }

        public Task<ApiResponse<MailPieceSubscriptionModel>> Subscribe(string userId, string mailPieceId, string productName)
        {
            // Only subscribing sends productName; unsubscribing needs just the user and the item.
            return SendAsync<MailPieceSubscriptionModel>(HttpMethod.Post, TrackingUrl.GetUpdatesSubscription(userId, mailPieceId), new { ProductName = productName });
        }

        public Task<ApiResponse<MailPieceSubscriptionModel>> Unsubscribe(string userId, string mailPieceId)
        {
            return SendAsync<MailPieceSubscriptionModel>(HttpMethod.Delete, TrackingUrl.GetUpdatesSubscription(userId, mailPieceId));
        }
    }
}
