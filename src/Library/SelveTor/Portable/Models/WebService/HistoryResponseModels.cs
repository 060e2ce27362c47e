using System;
using System.Collections.Generic;

namespace Library.SelveTor.Portable.Models.WebService
{
    public class RefundReasonsResponseModel
    {
        public List<RefundReason> RefundReasons { get; set; }
    }

    public class RefundReason
    {
        public string Reason { get; set; }
        public string Code { get; set; }
    }

    /// <summary>
    /// A proof-of-posting certificate (PDF) for one posted item.
    /// </summary>
    public class EpopModel
    {
        public string ReferenceNumber { get; set; }
        public byte[] PdfBytes { get; set; }
    }

    /// <summary>
    /// The labels (one PDF) of the shipments asked for.
    /// </summary>
    public class SendAnItemShipmentLabelModel
    {
        public byte[] Label { get; set; }
    }

    public class SendAnItemShipmentQRCodeModel
    {
        public List<ShipmentQRCode> QRCodes { get; set; }
    }

    /// <summary>
    /// The code shown at a counter instead of a printed label: a PNG image in base 64.
    /// </summary>
    public class ShipmentQRCode
    {
        public string ShipmentIdentifier { get; set; }
        public string QRCode { get; set; }
    }

    /// <summary>
    /// An item the user posted, as the proof-of-posting history lists it.
    /// </summary>
    public class ProofsOfPostageHistoryEntryModel
    {
        public string MailPieceId { get; set; }
        public string Label2DBarcode { get; set; }
        public string ServiceName { get; set; }
        public DateTime PostedOn { get; set; }
    }
}
