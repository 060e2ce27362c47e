/*
 * Fetches tracking events for one tracking number with a single GET request and returns the parsed
 * model, or null when the call fails. The headers come from three keychain entries: one gives the
 * Origin, one the client id header, and one the authorization scheme and token. The request is
 * cancelled after 25 seconds. Timeouts and other exceptions are reported to Sentry instead of
 * thrown, so callers must handle a null result.
 */
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network;
using Library.SelveTor.Portable.Network.ApiUrls;
using Library.SelveTor.Portable.Network.HelperNetwork;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Encryption;
using SelveTor.Droid.HelperGeneral;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace SelveTor.Droid.JourneyAnonymous
{
	public class TrackItemService
	{
		public async Task<TrackingEventsApiModel> TrackAsync(string trackingNumber)
		{
			TrackingEventsApiModel response = null;

			var httpClient = HttpClientHelper.Instance;

			string url = TrackingUrl.GetProtectedTrackingEvents(trackingNumber);


			var keyChainHelper = new KeyChainHelper();
			var baseURL = keyChainHelper.GetKeyChainValue("consumermobile.selvetor.com").Value;
			var trackingClientId = keyChainHelper.GetKeyChainValue("Tracking ClientId").Key;
			var requestBearer = keyChainHelper.GetKeyChainValue("Bearer");

			HttpRequestMessage requestMessage = new HttpRequestMessage
			{
				Method = HttpMethod.Get,
				RequestUri = new Uri(url)
			};
			requestMessage.Headers.Add("Accept", "application/json");
			requestMessage.Headers.Add("x-ibm-client-id", trackingClientId);
			requestMessage.Headers.Add("Origin", baseURL);
			// The Bearer entry's Value is used as the scheme and its Key as the parameter.
			requestMessage.Headers.Authorization = new AuthenticationHeaderValue(requestBearer.Value, requestBearer.Key);

		   CancellationTokenSource cancellationToken = new CancellationTokenSource(TimeSpan.FromSeconds(25));


			try
			{
				var httpResponse = await httpClient.SendAsync(requestMessage, cancellationToken.Token);
				// A non-success status returns null without any report.
				if (httpResponse.IsSuccessStatusCode)
				{
					response = JsonHelper.Deserialize<TrackingEventsApiModel>(await httpResponse.Content.ReadAsStringAsync());
				}
			}
			catch (OperationCanceledException)
			{
				// IsCancellationRequested is true when the 25-second token fired, which separates
				// timeouts from cancellations raised elsewhere.
				SentryAnalyticsHelper.TrackEvent(cancellationToken.IsCancellationRequested ? "Cancelled from Timeout" : "OperationCanceledException - Something went Wrong Timeout");
			}
			catch (Exception e)
			{
				// Connection failures and other errors are logged with different labels, and the
				// method then falls through to return null.
				SentryAnalyticsHelper.TrackEvent(NetworkRequestHelper.NetworkNoConnectionError(e) ? "Network Connection Error" : "Exception - Network Connection Error");
			}

			return response;
		}
	}
}
