using Library.SelveTor.Portable.SharedResources;

namespace Library.SelveTor.Shared.GreenCredentials
{
    public static class GreenCredentialsHelper
    {
        /// <summary>The text of the sustainability banner of the tracked items screen.</summary>
        public static string GetMessage() => StringResource.we_have_by_far_the_lowest_reported_carbon_footprint_;
    }
}
