namespace Library.SelveTor.Portable.Utils.PennyBlack
{
    /// <summary>
    /// What a stamp's 2D barcode says, as PBBarcodeHelper.GetDataFromBarcode reads it.
    /// </summary>
    public class PBBarcodeParser
    {
        /// <summary>The stamp's code: "JGB", information type, product and item id, e.g. "JGB621ST000000000101".</summary>
        public string Barcode { get; set; }

        public string InformationTypeId { get; set; }

        public string ProductCode { get; set; }

        public string UniqueItemId { get; set; }

        /// <summary>
        /// The newer EIB information type, printed on stamps sold in bulk (wholesale): a stamp the
        /// search may not know yet still plays its video.
        /// </summary>
        public bool NewEIBBarcodeInformationTypeID => InformationTypeId == PBBarcodeHelper.NewEIBInformationTypeId;
    }
}
