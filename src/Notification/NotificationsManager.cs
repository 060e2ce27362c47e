/*
 * Supplies the notifications base class with this app's pieces through a single shared instance:
 * the app-wide HttpClient, an HTTP helper model built by BaseHelper, and a new KeyChainHelper each
 * time one is asked for.
 */
using System.Net.Http;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Notification;
using SelveTor.Droid.HelperGeneral;

namespace SelveTor.Droid.Notification
{
    /// <summary>
    /// The app's notifications of tracked items, fetched with the signed-in user's login.
    /// </summary>
    public class NotificationsManager : NotificationsManagerBase
    {
        public static NotificationsManager Instance { get; } = new NotificationsManager();

        public override HttpClient GetHttpClient() => HttpClientHelper.Instance;

        public override HttpHelperModel GetHelperModel() => BaseHelper.CreateHttpHelperModel();

        public override KeyChainHelper GetKeyChainHelper() => new KeyChainHelper();
    }
}
