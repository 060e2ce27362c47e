using System.Collections.Generic;

namespace Library.SelveTor.Portable.Models.WebService
{
    /// <summary>
    /// The dates a redelivery can be booked for, each Id "dd/MM/yyyy".
    /// </summary>
    public class RedeliveryDatesModel
    {
        public List<RedeliveryDate> RedeliveryDates { get; set; } = new List<RedeliveryDate>();
    }

    public class RedeliveryDate
    {
        public string Id { get; set; }
    }

    /// <summary>
    /// A redelivery booking as sent to the service; the answer is the same booking with its
    /// CaseReference.
    /// </summary>
    public class RedeliveryScheduleRequestModel
    {
        public string NameOnCard { get; set; }

        /// <summary>"dd/MM/yyyy".</summary>
        public string DateOnCard { get; set; }

        public string ItemNumber { get; set; }
        public List<string> ItemTypes { get; set; }
        public string NumberOfItems { get; set; }
        public string FlatName { get; set; }
        public string PropertyName { get; set; }
        public string PropertyNumber { get; set; }
        public string Street { get; set; }
        public string Town { get; set; }
        public string County { get; set; }
        public string Postcode { get; set; }

        /// <summary>"dd/MM/yyyy".</summary>
        public string RedeliveryDate { get; set; }

        /// <summary>OriginalAddress, NearbyAddress or PostOffice.</summary>
        public string DeliveryOption { get; set; }

        public string DeliveryAddress { get; set; }
        public string DeliveryPostcode { get; set; }
        public string EmailAddress { get; set; }
        public string CaseReference { get; set; }
    }
}
