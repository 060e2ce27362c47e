/*
 * Turns an address search response into display rows. Any null item, or any item missing a
 * required field, is reported to Sentry and skipped. Items whose Type does not contain "Address"
 * become group rows, and the last hyphen segment of their Description is rewritten.
 * HasValidAddressResponse rejects responses whose first item carries a service message instead of
 * an address.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Library.SelveTor.Portable.Models.AddressSearch;
using Library.SelveTor.Portable.Utils;
using System.Linq;

namespace Library.SelveTor.Shared.Registration
{
    public static class AdressSearchResultsHelper
    {
        public static List<AddressListItemModel> CreateListItems(this AddressItemsResponse addressItems)
        {
            var list = new List<AddressListItemModel>();

            if (addressItems == null)
            {
                SentryAnalyticsHelper.TrackEvent(typeof(AdressSearchResultsHelper), "addressItems is null", null, true, false, null, null, "CreateListItems");
                return list;
            }

            // Only the response itself is null-checked, so a null Items collection throws here.
            foreach (var resultItem in addressItems.Items)
            {
                if (resultItem == null)
                {
                    SentryAnalyticsHelper.TrackEvent(typeof(AdressSearchResultsHelper), "resultItem is null", null, true, false, null, null, "CreateListItems");
                    continue;
                }

                // The match is case-sensitive, and a null Type counts as grouped. For example,
                // Type "Container" gives isGrouped true.
                var isGrouped = !(resultItem?.Type ?? string.Empty).Contains("Address");

                if (isGrouped)
                {
                    if (string.IsNullOrEmpty(resultItem.Description))
                    {
                        SentryAnalyticsHelper.TrackEvent(typeof(AdressSearchResultsHelper), "resultItem.Description is null", null, true, false, null, null, "CreateListItems");
                        continue;
                    }

                    try
                    {
                        // The pattern matches only the last hyphen and everything after it. "High
                        // St - 12 Addresses" becomes "High St - Many Addresses", and "A-B-C"
                        // becomes "A-B - Many Addresses". A description with no hyphen is left
                        // unchanged.
                        resultItem.Description = Regex.Replace(resultItem.Description, "-[^-]*(?!.*-)", " - Many Addresses");
                    }
                    catch (Exception Ex)
                    {
                        SentryAnalyticsHelper.TrackException(typeof(AdressSearchResultsHelper), Ex, "CreateListItems");
                        continue;
                    }
                }

                // The Id and Text checks apply to grouped and single items alike. Description is
                // required only for grouped items.
                if (string.IsNullOrEmpty(resultItem.Id))
                {
                    SentryAnalyticsHelper.TrackEvent(typeof(AdressSearchResultsHelper), "resultItem.Id is null", null, true, false, null, null, "CreateListItems");
                    continue;
                }

                if (string.IsNullOrEmpty(resultItem.Text))
                {
                    SentryAnalyticsHelper.TrackEvent(typeof(AdressSearchResultsHelper), "resultItem.Text is null", null, true, false, null, null, "CreateListItems");
                    continue;
                }

                // The value is Text, a comma, then Description, with no space. "10 High St" and
                // "Town" give "10 High St,Town", and a null Description leaves a trailing comma.
                var listItem = new AddressListItemModel(resultItem?.Id, resultItem?.Text + "," + resultItem?.Description, isGrouped);

                list.Add(listItem);
            }
            return list;
        }

        /// <summary>
        /// The response is usable only when it has items and the first item has a Description
        /// holding neither service message.
        /// </summary>
        public static bool HasValidAddressResponse(this AddressItemsResponse addressItems)
        {
            // Items must not be null. An empty list returns false before any item is touched, and
            // the null check on Description comes first, so the later Contains calls never see
            // null.
            return addressItems.Items.Any() &&
                   addressItems.Items.FirstOrDefault()?.Description != null &&
                   !addressItems.Items.FirstOrDefault().Description.Contains("No response") &&
                   !addressItems.Items.FirstOrDefault().Description.Contains("Text or Container Required");
        }

    }
}
