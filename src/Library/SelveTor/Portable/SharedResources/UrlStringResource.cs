/*
 * Builds the address of each web page the app opens by passing a relative path to BaseUrl.Page,
 * with one read-only static property per page. The properties are expression-bodied, so every read
 * calls BaseUrl.Page again and nothing is stored here.
 */
using Library.SelveTor.Portable.Network.ApiUrls;

namespace Library.SelveTor.Portable.SharedResources
{
    /// <summary>
    /// Pages of the app's own web site that the app opens; all hang off the one base address.
    /// </summary>
    public static class UrlStringResource
    {
        public static string acessibility => BaseUrl.Page("accessibility");
        public static string app_download => BaseUrl.Page("app/download");
        public static string app_feedback => BaseUrl.Page("feedback/app");
        /// <summary>
        /// The paths have no leading slash; how they are joined to the base address is decided by
        /// BaseUrl.Page.
        /// </summary>
        public static string barcoded_stamps_feedback => BaseUrl.Page("feedback/barcoded-stamps");
        public static string app_privacy_policy => BaseUrl.Page("legal/privacy");
        public static string app_terms_of_use => BaseUrl.Page("legal/terms-of-use");
        public static string bring_right_id => BaseUrl.Page("help/acceptable-id");
        public static string cancel_collection_charge => BaseUrl.Page("help/cancel-collection-charge");
        public static string contact_us => BaseUrl.Page("help/contact-us");
        public static string cookie_policy => BaseUrl.Page("legal/cookies");
        public static string delivery_feedback => BaseUrl.Page("feedback/delivery");
        /// <summary>
        /// The four FAQ pages share the help/faq/ prefix and differ only in the final segment.
        /// </summary>
        public static string faq_I_need_help_with_my_redelivery => BaseUrl.Page("help/faq/redelivery");
        public static string faq_hmpo_ukvi_support => BaseUrl.Page("help/faq/hmpo-ukvi-support");
        public static string faq_how_do_I_submit_a_claim => BaseUrl.Page("help/faq/submit-a-claim");
        public static string faq_my_item_hasn_t_arrived_yet => BaseUrl.Page("help/faq/item-not-arrived");
        public static string find_out_more_about_dog_awareness => BaseUrl.Page("help/dog-awareness");
        public static string forgot_password => BaseUrl.Page("account/forgot-password");
        public static string having_trouble => BaseUrl.Page("help/verify-email");
        public static string latest_service_updates => BaseUrl.Page("service-updates");
        public static string marketing_preferences => BaseUrl.Page("account/marketing-preferences");
        /// <summary>
        /// This is the bare account path; forgot_password and marketing_preferences extend it with
        /// one more segment.
        /// </summary>
        public static string my_account => BaseUrl.Page("account");
        /// <summary>
        /// This is the only path here that ends with a slash, and it is passed to BaseUrl.Page
        /// exactly as written.
        /// </summary>
        public static string parcel_force_track => BaseUrl.Page("parcelforce/track/");
        public static string return_an_item => BaseUrl.Page("returns");
        public static string safeplace => BaseUrl.Page("help/safeplace");
        /// <summary>
        /// Differs from selvetor_redirection only by the leading personal/ segment.
        /// </summary>
        public static string selvetor_personal_redirection => BaseUrl.Page("personal/redirection");
        public static string selvetor_redirection => BaseUrl.Page("redirection");
        public static string tracking_survey => BaseUrl.Page("feedback/tracking");
    }
}
