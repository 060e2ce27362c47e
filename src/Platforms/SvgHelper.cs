using System;

namespace SelveTor.Droid.Platforms
{
    public static class SvgHelper
    {
        /// <summary>
        /// True when the text is SVG markup (optionally after an XML declaration) rather than
        /// encoded image data.
        /// </summary>
        public static bool IsSvgXml(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return false;

            var trimmed = text.TrimStart();
            return trimmed.StartsWith("<svg", StringComparison.OrdinalIgnoreCase)
                || (trimmed.StartsWith("<?xml", StringComparison.OrdinalIgnoreCase) && trimmed.Contains("<svg", StringComparison.OrdinalIgnoreCase));
        }
    }
}
