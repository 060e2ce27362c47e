namespace Library.SelveTor.Portable.Utils
{
    /// <summary>
    /// Codes of the tracking API the app acts on.
    /// </summary>
    public static class TrackingApiEventCodes
    {
        /// <summary>Products with delivery confirmation but no tracking on the way (Signed For).</summary>
        public static readonly string[] untrackedItemProductId = { "SF1", "SF2" };

        /// <summary>Delivered, left in a safe place, delivered to a neighbour, collected.</summary>
        public static readonly string[] deliveredEventCodes = { "EVKSP", "EVKLS", "EVKNB", "EVOCO" };

        public static readonly string[] feeToPayEventCodes = { "EVIAF" };

        /// <summary>Error of an item sent first or second class, which has no tracking.</summary>
        public const string firstOrSecondClassErrorCode = "E1143";

        /// <summary>Footer warning: the caller must verify the postcode to see proof of delivery.</summary>
        public const string postcodeVerificationRequiredCode = "W1001";
    }
}
