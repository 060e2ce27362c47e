using System;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using SelveTor.Droid.Base;
using SelveTor.Droid.JourneyPennyBlack;

namespace SelveTor.Droid.ConnectionManager
{
    /// <summary>
    /// Requests of the barcoded stamps journey, for the stamp in PBBaseActivity.barcodeParser. A
    /// guest's request waits for a barcoded stamps guest token when the stored one is missing or
    /// expired; signed-in users go with the barcoded stamps client id.
    /// </summary>
    public class PennyBlackConnectionManager : AnonConnectionManager
    {
        private readonly string pennyBlackClientId;

        public PennyBlackConnectionManager(BaseActivity activity) : base(activity)
        {
            pennyBlackClientId = PennyBlackManager.Instance.GetKeyChainHelper().GetKeyChainValue("PennyBlackEDM").Key;
        }

        public Task StartMediaSearch()
        {
            string barcode = PBBaseActivity.barcodeParser?.Barcode;
            return RunAsync(() => new HttpClientRequestPennyBlackMediaSearch(activity as INetworkAndHttpClient<PennyBlackMediaSearchModel>, GetHelperModel()).StartMediaSearch(barcode));
        }

        public Task StartMedias(string search)
        {
            return RunAsync(() => new HttpClientRequestPennyBlackMedias(activity as INetworkAndHttpClient<PennyBlackMediasModel>, GetHelperModel()).StartMedias(search));
        }

        /// <summary>Puts the chosen video on the scanned stamp.</summary>
        public Task StartAddMedia(string mediaId)
        {
            string barcode = PBBaseActivity.barcodeParser?.Barcode;
            return RunAsync(() => new HttpClientRequestPennyBlackMediaSearch(activity as INetworkAndHttpClient<PennyBlackMediaSearchModel>, GetHelperModel()).StartAddMedia(barcode, mediaId));
        }

        private Task RunAsync(Func<Task> request) => RunAsync(AnonTokenType.Penny_Black, request);

        private HttpHelperModel GetHelperModel() => CreateHelperModel(pennyBlackClientId, AnonTokenType.Penny_Black);
    }
}
