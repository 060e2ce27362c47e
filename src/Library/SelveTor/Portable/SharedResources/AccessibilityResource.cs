/*
 * Holds the screen reader phrases as compile-time string constants, so shared code can refer to
 * each text by a member name instead of repeating the English literal.
 */
namespace Library.SelveTor.Portable.SharedResources
{
    /// <summary>
    /// Texts read out by the screen reader.
    /// </summary>
    public static class AccessibilityResource
    {
        /// <summary>
        /// Because these are const, each value is copied into every calling assembly when that
        /// assembly compiles. A changed phrase only reaches callers that are rebuilt, and the
        /// values can be used where C# requires constants, such as attribute arguments.
        /// </summary>
        public const string button = "Button";
        public const string close = "Close";
        public const string dialog_open = "Dialog open";
        public const string find_services_button = "Find services button";
        public const string help = "Help";
        public const string home_button = "Home button";
        public const string link = "Link";
        public const string more_options_button = "More options button";
        public const string of = "of";
        public const string picker_open = "Picker open";
        public const string post_office_distance = "Post Office distance";
        public const string receipt_name = "Receipt name";
        public const string redelivery_booking_successful = "Redelivery booking successful";
        public const string redelivery_button = "Redelivery button";
        public const string selected = "Selected";
        public const string send_an_item_button = "Send an item button";
        public const string share = "Share";
        public const string stamps_button = "Stamps button";
        public const string track_an_item_button = "Track an item button";
        public const string tracking_name = "Tracking name";
    }
}
