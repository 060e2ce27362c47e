/*
 * Collects an abandoned-booking survey answer and posts it with device and page details. A
 * platform subclass supplies the app version, screen size, platform, HTTP client and helper model,
 * last page name and send-item flag through abstract hooks. SubmitOptionAsync gathers these into a
 * request model, passing the raw page name through MapLastPageName so that Android activity names
 * and iOS view-controller names reach the service as one shared dotted page key. The option list
 * and the special ids are fixed in code.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Models.HttpHelper;
using Library.SelveTor.Portable.Models.Survey;
using Library.SelveTor.Portable.Network.HttpClientRequest;

namespace Library.SelveTor.Shared.ConsummerCollectionAbandonSurvey
{
    public class SurveyOption
    {
        public int Id { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// Marks an option whose answer needs extra free text; only the option with id 6 sets it.
        /// </summary>
        public bool RequireText { get; set; }
    };

    public abstract class SurveyManagerBase
    {
        /// <summary>
        /// Changed only through Init, so it stays false until a caller enables the survey.
        /// </summary>
        public bool SurveyEnabled { get; private set; }

        public string QuestionText => "It looks like you've not completed your booking! To help us improve our journey, could you let us know why?";


        public abstract string GetAppVersion();
        public abstract string GetScreenSize();
        public abstract HttpClient GetHttpClient();
        public abstract HttpHelperModel GetHttpHelperModel();
        public abstract string GetPlatform();
        public abstract string GetLastPageName();
        public abstract bool IsFromSendItem();


        public void Init(bool enabled)
        {
            SurveyEnabled = enabled;
        }

        /// <summary>
        /// Calls the abstract hooks anew on each submission, so the page name and flags reflect the
        /// state at the moment of submitting; notes is sent as the free-text answer and may be
        /// null.
        /// </summary>
        public Task SubmitOptionAsync(int optionId, string notes = null)
        {

            var mgr = new HttpClientRequestJourneyAbandonSurvey(GetHttpHelperModel(), GetHttpClient());
            var model = new SurveyRequestModel
            {
                ApplicationVersion = GetAppVersion(),
                DeviceScreenSize = GetScreenSize(),
                PageName = MapLastPageName(GetLastPageName()),
                Platform = GetPlatform(),
                FreeTextAnswer = notes,
                SurveyOptionId = optionId
            };

            return mgr.SubmitSurveyResponseAsync(model);
        }

        public List<SurveyOption> GetOptions()
        {
            // Returns a fresh list on each call, so callers may change it without touching later
            // results.
            return new List<SurveyOption>()
            {
                new SurveyOption(){ Id = 1, Text = "I don't have a label"},
                new SurveyOption(){ Id = 2, Text = "I was just checking the price" },
                new SurveyOption(){ Id = 3, Text = "I don't have a printer" },
                new SurveyOption(){ Id = 4, Text = "It's too confusing" },
                new SurveyOption(){ Id = 5, Text = "I don't have a tracking number" },
                new SurveyOption(){ Id = 6, Text = "Other (please specify)", RequireText= true},
            };
        }


        /// <summary>
        /// special id for declining to give feedback
        /// </summary>
        public int GetDeclinedOptionId()
        {
            // Not among the ids that GetOptions returns, so it cannot clash with a listed choice.
            return 7;
        }

        /// <summary>
        /// special id for other which should have more free text associated
        /// </summary>
        public int GetOtherOptionId()
        {
            // Matches the option in GetOptions whose RequireText is true.
            return 6;
        }

        public string MapLastPageName(string platformPageName)
        {
            var sendItem = "SendItem";
            var bookCollection = "BookCollection";

            string suffix = "";

            // Each pair of case labels gives the Android and iOS names of the same screen the same
            // key.
            switch (platformPageName)
            {
                case "ConsumerCollectionResultActivity":
                case "ConsumerCollection11PaymentResultVC":
                    suffix = $"{bookCollection}.UnsuccessfulPaymentResult";
                    break;
                case "ConsumerCollectionsWeightActivity":
                case "ConsumerCollection2WeightVC":
                    suffix = $"{bookCollection}.EnterReferenceNumber";
                    break;
                case "ConsumerCollectionsItemsSummaryActivity":
                case "ConsumerCollection8SummaryConfirmationVC":
                    suffix = $"{bookCollection}.ItemsSummaryDetails";
                    break;
                case "ConsumerCollectionsDateActivity":
                case "ConsumerCollection5DateVC":
                    suffix = $"{bookCollection}.ChooseDate";
                    break;
                case "ConsumerCollectionsCheckoutActivity":
                case "ConsumerCollection9CheckoutVC":
                    suffix = $"{bookCollection}.CheckoutDetails";
                    break;
                case "ConsumerCollectionsAnimalHazardActivity":
                case "ConsumerCollection7PetVC":
                    suffix = $"{bookCollection}.AnimalHazard";
                    break;
                case "ConsumerCollectionsSafePlaceActivity":
                case "ConsumerCollection6SafeplaceVC":
                    suffix = $"{bookCollection}.ChooseSafePlace";
                    break;
                case "ConsumerCollectionsAddressActivity":
                case "ConsumerCollection4AddressVC":
                    suffix = $"{bookCollection}.EnterAddress";
                    break;
                case "FindPostcodeAddressActivity":
                case "FindPostcodeAddressVC":
                    suffix = $"{bookCollection}.AddressSearch";
                    break;
                case "ConsumerCollectionsSummaryActivity":
                case "ConsumerCollection3SummaryVC":
                    suffix = $"{bookCollection}.BasketSummary";
                    break;
                case "SendAnItemSummaryActivity":
                case "SendAnItemStep8SummaryVC":
                    // Unlike the other keys this one has no BookCollection prefix, so with
                    // IsFromSendItem true it becomes "SendItem.BasketSummary".
                    suffix = "BasketSummary";
                    break;
                case "ConsumerCollectionsWorldPayActivity":
                case "ConsumerCollection10WorldPayVC":
                    suffix = $"{bookCollection}.CheckoutPaymentMethod";
                    break;
                case "PersonalCustomersTermsAndConditionsActivity":
                case "ConsumerCollectionsTermsAndConditionsActivity":
                    suffix = $"{bookCollection}.TermsAndConditionsInfo";
                    break;
                case "ProhibitedActivity":
                    suffix = $"{bookCollection}.ProhibitedItemsInfo";
                    break;

                // An unknown page name leaves the suffix empty, so the result is "" or, from send
                // item, "SendItem.".
                default:
                    break;
            }

            if (IsFromSendItem())
                return $"{sendItem}.{suffix}";
            else
                return suffix;
        }

    }
}
