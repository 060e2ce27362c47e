/*
 * Stores booked redeliveries in a local SQLite table over SqlBase's shared connection. Each row
 * gets its booking time when it is inserted, rows are read back newest first, and they can be
 * removed one by id or all at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Library.SelveTor.Portable.Models.SqlLite;

namespace Library.SelveTor.Shared.SqlLite
{
    /// <summary>
    /// Redeliveries booked on this device, most recent first.
    /// </summary>
    public class SqlRedeliveryHistory : SqlBase<RedeliveryHistoryModel>
    {
        /// <summary>
        /// Loads every row, then sorts in memory; Id breaks ties when two bookings share a
        /// BookedOn.
        /// </summary>
        public List<RedeliveryHistoryModel> GetItemsOrdered(Context context) => Table.ToList().OrderByDescending(x => x.BookedOn).ThenByDescending(x => x.Id).ToList();

        public void InsertEntry(Context context, string caseReference, string redeliveryDate, string address, string itemNumber, string email, string deliveryOption)
        {
            Connection.Insert(new RedeliveryHistoryModel
            {
                CaseReference = caseReference,
                RedeliveryDate = redeliveryDate,
                Address = address,
                ItemNumber = itemNumber,
                Email = email,
                DeliveryOption = deliveryOption,
                BookedOn = DateTime.Now
            });
        }

        public void DeleteSqlLiteItem(int id) => Connection.Delete<RedeliveryHistoryModel>(id);

        /// <summary>
        /// new hides the protected base method and makes clearing the table public.
        /// </summary>
        public new void DeleteAll() => base.DeleteAll();
    }
}
