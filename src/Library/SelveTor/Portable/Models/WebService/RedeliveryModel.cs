using System.Collections.Generic;
using System.Linq;
using Library.SelveTor.Portable.Enums;

namespace Library.SelveTor.Portable.Models.WebService
{
    /// <summary>
    /// The redelivery being booked, filled in step by step by the booking screens (card, address,
    /// item, date, where, check) and cleared once it is confirmed or abandoned.
    /// </summary>
    public class RedeliveryModel
    {
        private static RedeliveryModel instance;

        public static RedeliveryModel Instance => instance ??= new RedeliveryModel();

        public static void ClearInstance() => instance = null;

        public string Name { get; set; }

        /// <summary>The date on the card as the date list shows it, e.g. "14 May 2025".</summary>
        public string DateOnCardKeyValue { get; set; }

        public string ItemNumber { get; set; }

        public string AddressFlatName { get; set; }
        public string AddressPropertyName { get; set; }
        public string AddressPropertyNumber { get; set; }
        public string AddressStreet { get; set; }
        public string AddressTown { get; set; }
        public string AddressCounty { get; set; }
        public string AddressPostcode { get; set; }

        /// <summary>The chosen date as the date screen shows it, e.g. "Friday 16 May 2025".</summary>
        public string DisplayWhenToDeliverDate { get; set; }

        public RedeliveryWhereType RedeliveryWhereType { get; set; }

        /// <summary>The address the item goes to, one line: original, nearby or Post Office.</summary>
        public string RedeliveryAddress { get; set; }

        public string NearbyAddressPostcode { get; set; }

        /// <summary>Item type codes as the service knows them ("Letter", "Parcel", ...).</summary>
        public List<string> ItemTypeNameList { get; set; } = new List<string>();

        public List<string> ItemTypeNameListDisplay { get; set; } = new List<string>();

        public string NumberOfItems { get; set; }
        public string EmailAddress { get; set; }
        public string CaseReference { get; set; }

        public string POName { get; set; }
        public string POAddressLine1 { get; set; }
        public string POAddressLine2 { get; set; }
        public string POAddressLine3 { get; set; }
        public string POAddressTown { get; set; }
        public string POAddressPostcode { get; set; }

        /// <summary>Miles from the original address.</summary>
        public double? PODistance { get; set; }

        private static string Join(string separator, params string[] parts) => string.Join(separator, parts.Where(x => !string.IsNullOrWhiteSpace(x)).Select(x => x.Trim()));

        private string OriginalFirstLine() => Join(" ", AddressPropertyNumber, AddressStreet);

        public string GetOriginalAddressDisplay() => Join(", ", AddressFlatName, AddressPropertyName, OriginalFirstLine(), AddressTown, AddressCounty, AddressPostcode);

        public string GetOriginalAddressDisplayNewLines() => Join("\n", AddressFlatName, AddressPropertyName, OriginalFirstLine(), AddressTown, AddressCounty, AddressPostcode);

        public string GetPostOfficeAddressDisplay() => Join(", ", POName, POAddressLine1, POAddressLine2, POAddressLine3, POAddressTown, POAddressPostcode);

        public string GetRedeliveryAddressDisplay()
        {
            switch (RedeliveryWhereType)
            {
                case RedeliveryWhereType.DeliverToPostOffice:
                    return GetPostOfficeAddressDisplay();
                case RedeliveryWhereType.DeliverNeighbour:
                    return RedeliveryAddress;
                default:
                    return GetOriginalAddressDisplay();
            }
        }

        /// <summary>
        /// Keeps only the details of the option chosen: a Post Office already chosen is forgotten
        /// when another option is taken, and the original address is the address for that option.
        /// </summary>
        public void SetWhereToSelection()
        {
            if (RedeliveryWhereType != RedeliveryWhereType.DeliverToPostOffice)
            {
                POName = POAddressLine1 = POAddressLine2 = POAddressLine3 = POAddressTown = POAddressPostcode = null;
                PODistance = null;
            }
            if (RedeliveryWhereType != RedeliveryWhereType.DeliverNeighbour)
            {
                NearbyAddressPostcode = null;
            }
            if (RedeliveryWhereType == RedeliveryWhereType.None || RedeliveryWhereType == RedeliveryWhereType.OriginalAddress)
            {
                RedeliveryWhereType = RedeliveryWhereType.OriginalAddress;
                RedeliveryAddress = GetOriginalAddressDisplay();
            }
        }
    }
}
