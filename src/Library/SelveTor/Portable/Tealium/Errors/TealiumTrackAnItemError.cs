namespace Library.SelveTor.Portable.Tealium.Errors
{
    /// <summary>
    /// Error codes of the track an item journey.
    /// </summary>
    public static class TealiumTrackAnItemError
    {
        public static class Network
        {
            /// <summary>
            /// The server's codes for an item with no online tracking: a first or second class
            /// item, and an item with no tracking information yet.
            /// </summary>
            public static readonly string[] NoTrackingAvailableCodes = { "E1143", "E1144" };

            public static bool IsNoTrackingAvailable(string tealiumErrorCode)
            {
                return System.Array.Exists(NoTrackingAvailableCodes, x => string.Equals(x, tealiumErrorCode, System.StringComparison.OrdinalIgnoreCase));
            }
        }
    }
}
