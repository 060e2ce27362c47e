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
            /// The server's code for an item that has no online tracking (for example a first or
            /// second class letter).
            /// </summary>
            public const string NoTrackingAvailable = "E1144";

            public static bool IsNoTrackingAvailable(string tealiumErrorCode)
            {
                return string.Equals(tealiumErrorCode, NoTrackingAvailable, System.StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
