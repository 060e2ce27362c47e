namespace Library.SelveTor.Portable.Utils
{
    /// <summary>
    /// Limits the app shares with the service.
    /// </summary>
    public static class AppConstants
    {
        /// <summary>Characters of a safe place's own description ("other").</summary>
        public const int InflightAdditionalDetailsTextCharacterLimit = 35;

        /// <summary>Characters of the instructions for where to leave an item.</summary>
        public const int InflightInstructionsPlacementCharacterLimit = 90;
    }
}
