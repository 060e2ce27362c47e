using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.ApiUrls;

namespace Library.SelveTor.Portable.Network.HttpClientRequest
{
    /// <summary>
    /// Checks a stamp's barcode. A stamp that cannot be read, is not recognised or was used
    /// already comes back as a failure with E0V2, E0V3 or E0V4.
    /// </summary>
    public class HttpClientRequestStampValidate : HttpClientRequestBase<StampValidateResponseApiModel>
    {
        public HttpClientRequestStampValidate(INetworkAndHttpClient<StampValidateResponseApiModel> caller, HttpHelperModel helperModel) : base(caller, helperModel)
        {
        }

        public Task StartRequestStampValidate(string barcode)
        {
            return SendAsync(HttpMethod.Get, StampsUrl.GetStampValidateUrl(barcode, HelperModel?.ProtectedJourney == true));
        }
    }
}
