/*
 * Holds the tracked-items answer as a list of items, each with its status, last event and an
 * EstimatedDelivery from the web service models.
 */
using System;
using System.Collections.Generic;
using Library.SelveTor.Portable.Models.WebService;

namespace Library.SelveTor.Portable.Models.MyTrackedItems
{
    /// <summary>Items on their way to the signed-in user that senders told us about.</summary>
    public class MyTrackedItemsModel
    {
        /// <summary>
        /// This has no initializer, so it stays null until it is set, and callers that loop over it
        /// should check for null first.
        /// </summary>
        public List<MyTrackedItem> Mailpieces { get; set; }
    }

    public class MyTrackedItem
    {
        public string MailPieceId { get; set; }
        public string Alias { get; set; }
        public string StatusCategory { get; set; }
        public EstimatedDelivery EstimatedDelivery { get; set; }
        public string LastEventCode { get; set; }
        public DateTime? LastEventDateTime { get; set; }
        public string CarrierShortName { get; set; }
        public string PostieAliasName { get; set; }
    }
}
