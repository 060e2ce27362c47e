using System.Linq;
using System.Text.RegularExpressions;
using Library.SelveTor.Portable.Utils.PennyBlack;

namespace Library.SelveTor.Portable.Utils.Barcode
{
    public static class BarcodeHelper
    {
        /// <summary>
        /// The data of a label's 2D barcode: its fields (split by control characters such as the
        /// group separator) trimmed and joined with '|'; null when there is no barcode.
        /// </summary>
        public static string GetDataFrom2DBarcode(string label2DBarcode)
        {
            if (string.IsNullOrWhiteSpace(label2DBarcode))
            {
                return null;
            }
            var fields = new string(label2DBarcode.Select(c => char.IsControl(c) ? '\u001d' : c).ToArray()).Split('\u001d');
            return string.Join("|", fields.Select(x => x.Trim()).Where(x => x.Length > 0));
        }

        /// <summary>
        /// True when the whole text is a tracked item's number as its 1D barcode carries it: two
        /// letters, nine digits, two letters (AB123456785GB), with nothing before or after.
        /// </summary>
        public static bool IsValid1DBarcode(string barcode)
        {
            return barcode != null && Regex.IsMatch(barcode.Trim(), "^[A-Za-z]{2}[0-9]{9}[A-Za-z]{2}$");
        }

        /// <summary>
        /// True when the scanned text has the layout of a stamp's 2D barcode (any information type),
        /// so it is worth sending to the stamp check.
        /// </summary>
        public static bool IsStampFormatValid(string barcode)
        {
            return PBBarcodeHelper.GetDataFromBarcode(barcode) != null;
        }
    }
}
