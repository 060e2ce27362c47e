/*
 * Pairs a postcode with a services-near-you filter model, as a plain holder of both values.
 */
using Library.SelveTor.Portable.Models.ServicesNearYou;

namespace SelveTor.Droid.JourneyServicesNearYou
{
    public class FilterModel
    {
        public string PostCode {get; set;}
        public ServicesNearYouFilterModel filter {get; set;}

        public FilterModel()
        {
        }
    }
}
