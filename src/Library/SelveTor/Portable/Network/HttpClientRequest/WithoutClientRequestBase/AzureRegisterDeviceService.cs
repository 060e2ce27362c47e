/*
 * Registers and removes a push installation. Both calls address the same installation path:
 * registering sends a PUT with the registration model as the body, and removing sends a DELETE
 * without a body.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Models.Azure;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Network.ApiUrls;

namespace Library.SelveTor.Portable.Network.HttpClientRequest.WithoutClientRequestBase
{
    /// <summary>
    /// Registers the device for pushes (put again whenever its token changes) and removes it on
    /// log out.
    /// </summary>
    public class AzureRegisterDeviceService : ServiceBase
    {
        public AzureRegisterDeviceService(HttpClient client, HttpHelperModel helperModel) : base(client, helperModel)
        {
        }

        public Task<ApiResponse<object>> RegisterAsync(DeviceRegistrationModel model)
        {
            // The id comes from the model, so a null model throws before any request is made.
            return SendAsync<object>(HttpMethod.Put, Url(model.InstallationId), model);
        }

        public Task<ApiResponse<object>> DeRegisterAsync(string installationId)
        {
            return SendAsync<object>(HttpMethod.Delete, Url(installationId));
        }

        /// <summary>
        /// Escaping keeps the id as one path segment, so 'a/b' becomes a%2Fb. A null id gives the
        /// bare installations path.
        /// </summary>
        private static string Url(string installationId) => BaseUrl.Page("notifications/v1/installations/" + Uri.EscapeDataString(installationId ?? string.Empty));
    }
}
