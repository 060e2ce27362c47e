using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.RedeliveryInflight;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;

namespace Library.SelveTor.Portable.Utils
{
    /// <summary>
    /// Rules of booking a redelivery and of changing a delivery in flight: the dates offered, the
    /// options and their names, the booking sent to the service and the error codes that send the
    /// user elsewhere.
    /// </summary>
    public static class RedeliveryHelper
    {
        /// <summary>Post Offices listed at first, and after "view more".</summary>
        public const int InitialPostOfficeOffset = 3;
        public const int MaxPostOfficeOffset = 10;

        /// <summary>The item types, as the service knows them, with the names shown.</summary>
        public static readonly Dictionary<string, string> ItemTypes = new()
        {
            { "Letter", StringResource.letter },
            { "LargeLetter", StringResource.large_letter },
            { "Parcel", StringResource.parcel },
            { "SignedFor", StringResource.signed_for_item },
            { "SpecialDelivery", StringResource.special_delivery_item }
        };

        /// <summary>Items that must be signed for by the addressee cannot go to a neighbour.</summary>
        private static readonly string[] AddresseeOnlyItemTypes = { "SignedFor", "SpecialDelivery" };

        private static readonly CultureInfo English = CultureInfo.GetCultureInfo("en-GB");

        /// <summary>
        /// Today and each of the given number of days before it ("14 May 2025", newest first),
        /// then one entry for anything earlier, which can no longer be redelivered.
        /// </summary>
        public static string[] GetDateListFromTodayPriorToASpecifiedDays(int days)
        {
            var dates = Enumerable.Range(0, days + 1).Select(i => DateTime.Today.AddDays(-i).ToString("d MMMM yyyy", CultureInfo.CurrentCulture)).ToList();
            dates.Add(string.Format(StringResource.earlier_than_, dates[^1]));
            return dates.ToArray();
        }

        public static bool IsDeliverToNeighbourOptionAvailable(List<string> itemTypes)
        {
            return itemTypes == null || !itemTypes.Any(x => AddresseeOnlyItemTypes.Contains(x));
        }

        /// <summary>The first offices of the (sorted) model, at most offset of them.</summary>
        public static List<OfficeLocation> CapOfficeLocationsByOffset(ServicesNearYouModel model, int offset)
        {
            return model?.OfficeLocations?.Take(offset).ToList() ?? new List<OfficeLocation>();
        }

        public static string GetDistanceFormatted(double? miles)
        {
            return miles == null ? string.Empty : string.Format(StringResource.n_miles, miles.Value.ToString("0.0", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The booking as the service takes it: dates as "dd/MM/yyyy", the option chosen and the
        /// address (and postcode) the item goes to.
        /// </summary>
        public static RedeliveryScheduleRequestModel GenerateRedeliveryConfirmationModel(RedeliveryModel model)
        {
            string redeliveryDate = DateTime.TryParseExact(model.DisplayWhenToDeliverDate, "dddd dd MMM yyyy", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime date)
                ? date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)
                : null;
            string dateOnCard = DateTime.TryParse(model.DateOnCardKeyValue, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime cardDate)
                ? cardDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)
                : null;
            var request = new RedeliveryScheduleRequestModel
            {
                NameOnCard = model.Name,
                DateOnCard = dateOnCard,
                ItemNumber = model.ItemNumber,
                ItemTypes = model.ItemTypeNameList,
                NumberOfItems = model.NumberOfItems,
                FlatName = model.AddressFlatName,
                PropertyName = model.AddressPropertyName,
                PropertyNumber = model.AddressPropertyNumber,
                Street = model.AddressStreet,
                Town = model.AddressTown,
                County = model.AddressCounty,
                Postcode = model.AddressPostcode,
                RedeliveryDate = redeliveryDate,
                DeliveryAddress = model.GetRedeliveryAddressDisplay(),
                EmailAddress = model.EmailAddress
            };
            switch (model.RedeliveryWhereType)
            {
                case RedeliveryWhereType.DeliverToPostOffice:
                    request.DeliveryOption = nameof(RedeliveryWhereType.PostOffice);
                    request.DeliveryPostcode = model.POAddressPostcode;
                    break;
                case RedeliveryWhereType.DeliverNeighbour:
                    request.DeliveryOption = nameof(RedeliveryWhereType.NearbyAddress);
                    request.DeliveryPostcode = model.NearbyAddressPostcode;
                    break;
                default:
                    request.DeliveryOption = nameof(RedeliveryWhereType.OriginalAddress);
                    request.DeliveryPostcode = model.AddressPostcode;
                    break;
            }
            return request;
        }

        /// <summary>"Friday 16 May".</summary>
        public static string GetDayOfTheWeekDateInflightRedelivery(DateTime date) => date.ToString("dddd d MMMM", English);

        /// <summary>"16 May".</summary>
        public static string GetDayMonthInflightRedelivery(DateTime date) => date.ToString("d MMMM", English);

        /// <summary>
        /// The days offered, earliest first, keyed by the text shown ("Friday 16 May"); a day listed
        /// twice keeps its first entry.
        /// </summary>
        public static Dictionary<string, InflightDatewiseOptions> GetInflightOptionsDateDictionary(List<InflightDatewiseOptions> datewiseOptions)
        {
            if (datewiseOptions == null)
            {
                return null;
            }
            var dates = new Dictionary<string, InflightDatewiseOptions>();
            foreach (var day in datewiseOptions.Where(x => x != null).OrderBy(x => x.OptDt))
            {
                dates.TryAdd(GetDayOfTheWeekDateInflightRedelivery(day.OptDt), day);
            }
            return dates;
        }

        public static RedeliveryOptionGroupType? GetInflightOptionType(InflightOption option)
        {
            return Enum.TryParse(option?.OptionGroup, true, out RedeliveryOptionGroupType group) ? group : null;
        }

        /// <summary>A day's options belong to the doorstep group when any of them does.</summary>
        public static RedeliveryOptionGroupType? GetInflightOptionType(List<InflightOption> options)
        {
            return options?.Select(GetInflightOptionType).FirstOrDefault(x => x != null);
        }

        private static bool IsOfType(InflightOption option, RedeliveryOptionSuffixType suffix)
        {
            return option?.OptionType?.EndsWith(suffix.ToString(), StringComparison.OrdinalIgnoreCase) == true;
        }

        /// <summary>
        /// The doorstep group offers collection from the Post Office and from the delivery office;
        /// the list shows one collect option, the first of the two.
        /// </summary>
        public static List<InflightOption> RemoveDuplicateCollectYourParcelOption(List<InflightOption> options)
        {
            bool collectListed = false;
            var result = new List<InflightOption>();
            foreach (var option in options ?? new List<InflightOption>())
            {
                bool isCollect = IsOfType(option, RedeliveryOptionSuffixType.postOfficeInflight) || IsOfType(option, RedeliveryOptionSuffixType.deliveryOfficeInflight);
                if (isCollect && collectListed)
                {
                    continue;
                }
                collectListed |= isCollect;
                result.Add(option);
            }
            return result;
        }

        /// <summary>Whether the day offers collection from a delivery office (true) or a Post Office (false).</summary>
        public static bool HasOfficeGroupForChosenDate(bool deliveryOffice, List<InflightOption> options)
        {
            var suffix = deliveryOffice ? RedeliveryOptionSuffixType.deliveryOfficeInflight : RedeliveryOptionSuffixType.postOfficeInflight;
            return options?.Any(x => IsOfType(x, suffix)) == true;
        }

        /// <summary>The explanation shown above an option's form; another address names the postcode area it must be in.</summary>
        public static string GetHelpText(RedeliveryInflightOptionsModel model, RedeliveryOptionSuffixType suffix)
        {
            if (suffix == RedeliveryOptionSuffixType.DeliverToAnotherAddress)
            {
                string postcode = model?.MailPieces?.Details?.OriginalAddress?.Postcode?.Trim() ?? string.Empty;
                string area = postcode.Contains(' ') ? postcode[..postcode.IndexOf(' ')] : postcode;
                return string.Format(StringResource.we_can_deliver_your_item_to_another_address_in_, area);
            }
            return StringResource.we_ll_deliver_your_item_to_your_address_on_the_day_;
        }

        /// <summary>
        /// The email an option's confirmation goes to. A signed-in user's own email is used as it
        /// is (not editable); a guest types one, the item's last notification email being the
        /// one offered.
        /// </summary>
        public static Tuple<bool, string> GetLastOptionEmail(string authEmail, string updatedNotificationEmail, string originalNotificationEmail)
        {
            if (!string.IsNullOrWhiteSpace(authEmail))
            {
                return Tuple.Create(false, authEmail);
            }
            return Tuple.Create(true, !string.IsNullOrWhiteSpace(updatedNotificationEmail) ? updatedNotificationEmail : originalNotificationEmail);
        }

        public static string GetThankYouAddressTitle(string optionType)
        {
            if (optionType?.EndsWith(RedeliveryOptionSuffixType.postOfficeInflight.ToString(), StringComparison.OrdinalIgnoreCase) == true)
            {
                return StringResource.post_office_r;
            }
            if (optionType?.EndsWith(RedeliveryOptionSuffixType.deliveryOfficeInflight.ToString(), StringComparison.OrdinalIgnoreCase) == true)
            {
                return StringResource.delivery_office;
            }
            return StringResource.delivery_address;
        }

        /// <summary>Options request: the item can no longer be changed; its tracking is shown instead.</summary>
        public static List<string> GetErrorsThatRedirectToTrackingResultPage() => new() { "E1601" };

        /// <summary>Options request: no item with that number; the user may track another.</summary>
        public static List<string> GetErrorsThatRedirectToTrackingPageGetRequest() => new() { "E1602" };

        /// <summary>Submit: the item can no longer be changed.</summary>
        public static List<string> GetErrorsThatRedirectToTrackingPagePostRequest() => new() { "E1603" };

        /// <summary>Submit: the option is no longer offered for that day; the user chooses again.</summary>
        public static List<string> GetErrorsThatRedirectToChooseOptionsPostRequest() => new() { "E1604" };
    }
}
