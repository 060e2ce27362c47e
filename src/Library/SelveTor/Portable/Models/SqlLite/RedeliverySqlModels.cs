using System;
using SQLite;

namespace Library.SelveTor.Portable.Models.SqlLite
{
    /// <summary>
    /// A redelivery booked on this device, kept for the redelivery history screen.
    /// </summary>
    public class RedeliveryHistoryModel
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string CaseReference { get; set; }

        /// <summary>The redelivery date as it was shown when booked.</summary>
        public string RedeliveryDate { get; set; }

        public string Address { get; set; }

        public string ItemNumber { get; set; }

        public string Email { get; set; }

        /// <summary>The option as it was shown: original address, a nearby address or Post Office.</summary>
        public string DeliveryOption { get; set; }

        public DateTime BookedOn { get; set; }
    }
}
