/*
 * Keeps three small tables over SqlBase's shared connection: numbers with no online tracking, the
 * guest's current tracking number, and the guest's daily tracking count. No-tracking rows are
 * returned to the list as MailPieces flagged IsSqlItem. Each insert renews a row's expiry, and
 * expired rows are purged only when RemoveExpiredItems runs. Each guest table holds a single row
 * with Id 1, and every write replaces it whole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Library.SelveTor.Portable.Models.SqlLite;
using Library.SelveTor.Portable.Models.WebService;

namespace Library.SelveTor.Shared.SqlLite
{
    /// <summary>
    /// Numbers tracked without online tracking, shown first in the list for 30 days. They come
    /// back as mail pieces marked IsSqlItem, with the server's error code.
    /// </summary>
    public class SqlNoTrackingAvailable : SqlBase<NoTrackingAvailableModel>
    {
        public const int DaysKept = 30;

        /// <summary>
        /// SqlId carries the row's Id, so a list item can later be removed with Delete(int).
        /// </summary>
        private static MailPieces ToMailPieces(NoTrackingAvailableModel row) => new MailPieces
        {
            MailPieceId = row.MailPieceId,
            Alias = row.Alias,
            Error = new MailPieceError { ErrorCode = row.ErrorCode },
            IsSqlItem = true,
            SqlId = row.Id
        };

        private NoTrackingAvailableModel Find(string mailPieceId) => Table.FirstOrDefault(x => x.MailPieceId == mailPieceId);

        public void RemoveExpiredItems()
        {
            // ExpiryDate is set DaysKept days after the last insert, so a row stored at noon on
            // the 1st is deleted by the first call after noon on the 31st.
            Connection.Execute($"DELETE FROM {nameof(NoTrackingAvailableModel)} WHERE {nameof(NoTrackingAvailableModel.ExpiryDate)} < ?", DateTime.Now);
        }

        /// <summary>A number already stored keeps its alias and starts its 30 days again.</summary>
        public void InsertEntry(string mailPieceId, string errorCode)
        {
            if (string.IsNullOrWhiteSpace(mailPieceId))
            {
                return;
            }
            var row = Find(mailPieceId) ?? new NoTrackingAvailableModel { MailPieceId = mailPieceId };
            row.ErrorCode = errorCode;
            row.ExpiryDate = DateTime.Now.AddDays(DaysKept);
            // A row that was not found still has Id 0 and is inserted; a found row is updated in
            // place, which keeps its Alias.
            if (row.Id == 0)
            {
                Connection.Insert(row);
            }
            else
            {
                Connection.Update(row);
            }
        }

        /// <summary>Most recently stored first.</summary>
        public List<MailPieces> GetMailPiecesList() => Table.OrderByDescending(x => x.ExpiryDate).ToList().Select(ToMailPieces).ToList();

        public MailPieces GetMailPiecesByReference(string mailPieceId)
        {
            // A null id skips the query and returns null.
            var row = mailPieceId == null ? null : Find(mailPieceId);
            return row == null ? null : ToMailPieces(row);
        }

        public void Delete(int id) => Connection.Delete<NoTrackingAvailableModel>(id);

        public void DeleteIfExists(string mailPieceId)
        {
            // Deletes by tracking number; nothing happens when no row matches.
            Connection.Execute($"DELETE FROM {nameof(NoTrackingAvailableModel)} WHERE {nameof(NoTrackingAvailableModel.MailPieceId)} = ?", mailPieceId);
        }

        public void UpdateAlias(MailPieces mailPieces)
        {
            Connection.Execute($"UPDATE {nameof(NoTrackingAvailableModel)} SET {nameof(NoTrackingAvailableModel.Alias)} = ? WHERE {nameof(NoTrackingAvailableModel.MailPieceId)} = ?", mailPieces.Alias, mailPieces.MailPieceId);
        }
    }

    public class SqlAnonTrackingNumber : SqlBase<AnonTrackingNumberModel>
    {
        public AnonTrackingNumberModel Get() => Table.FirstOrDefault(x => x.Id == 1);

        /// <summary>
        /// Save replaces row 1, so only one guest number is kept at a time.
        /// </summary>
        public void Set(string mailPieceId, DateTime tokenExpirationTime) => Save(new AnonTrackingNumberModel { Id = 1, Value = mailPieceId, TokenExpirationTime = tokenExpirationTime });

        public void Remove() => DeleteAll();
    }

    /// <summary>
    /// Guests may track TotalPerDay items a day; the count starts again each day.
    /// </summary>
    public class SqlAnonTrackingCount : SqlBase<AnonTrackingCountModel>
    {
        public const int TotalPerDay = 5;

        /// <summary>Null when the guest has tracked nothing today.</summary>
        public int? GetTodayCount()
        {
            var row = Table.FirstOrDefault(x => x.Id == 1);
            // A row from an earlier day counts as none, so the count starts again without any
            // delete.
            return row != null && row.Day == DateTime.Today ? row.Count : null;
        }

        /// <summary>
        /// Replaces the single row: if 2 items were tracked today the count becomes 3; a row left
        /// from yesterday gives 1.
        /// </summary>
        public void IncreaseCountByOne() => Save(new AnonTrackingCountModel { Id = 1, Day = DateTime.Today, Count = (GetTodayCount() ?? 0) + 1 });
    }
}
