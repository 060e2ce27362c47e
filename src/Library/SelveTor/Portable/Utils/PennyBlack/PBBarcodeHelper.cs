using System.Linq;
using System.Text.RegularExpressions;

namespace Library.SelveTor.Portable.Utils.PennyBlack
{
    /// <summary>
    /// Reads stamps' 2D barcodes: "JGB", a two-digit information type, a three-character product
    /// and a twelve-character item id, in upper case; spaces and separators are ignored and data
    /// after the item id is not part of the code ("JGB 62 1ST 000000000101").
    /// <list type="bullet">
    /// <item>Barcoded (video) stamps have information type 62, or 63 for the newer EIB barcode.</item>
    /// <item>Service stamps (Special Delivery, Tracked) have the products SD1, SD2, TR1, TR2.</item>
    /// </list>
    /// </summary>
    public static class PBBarcodeHelper
    {
        public const string BarcodedStampInformationTypeId = "62";
        public const string NewEIBInformationTypeId = "63";

        private static readonly Regex StampBarcode = new("^JGB([0-9]{2})([A-Z0-9]{3})([A-Z0-9]{12})");
        private static readonly string[] ServiceProductCodes = { "SD1", "SD2", "TR1", "TR2" };

        /// <summary>The stamp's data, or null when the text is not a stamp's barcode.</summary>
        public static PBBarcodeParser GetDataFromBarcode(string barcode)
        {
            var match = StampBarcode.Match(TrackingHelper.RemoveInvalidCharactersFromReferenceNumber(barcode));
            if (!match.Success)
            {
                return null;
            }
            return new PBBarcodeParser
            {
                Barcode = match.Value,
                InformationTypeId = match.Groups[1].Value,
                ProductCode = match.Groups[2].Value,
                UniqueItemId = match.Groups[3].Value
            };
        }

        public static bool IsPennyBlackStamp(PBBarcodeParser parser)
        {
            return parser?.InformationTypeId == BarcodedStampInformationTypeId || parser?.InformationTypeId == NewEIBInformationTypeId;
        }

        public static bool IsAnyServiceStamp(PBBarcodeParser parser)
        {
            return IsPennyBlackStamp(parser) && ServiceProductCodes.Contains(parser.ProductCode);
        }
    }
}
