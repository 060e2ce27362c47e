namespace Library.SelveTor.Portable.Utils
{
    public static class UnicodeHelper
    {
        /// <summary>
        /// Spaces become non-breaking, so the text wraps only where it has no spaces left.
        /// </summary>
        public static string GetStringWithNonBreakingSpaces(string text)
        {
            return text?.Replace(' ', '\u00A0');
        }
    }
}
