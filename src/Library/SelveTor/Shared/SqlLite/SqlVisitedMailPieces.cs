using System;
using System.Collections.Generic;
using System.Linq;
using Library.SelveTor.Portable.Models.SqlLite;

namespace Library.SelveTor.Shared.SqlLite
{
    /// <summary>
    /// The stored notifications, one row per item. A row the user deleted is only marked, so the
    /// item does not come back with the next fetch; rows older than DaysKept are removed.
    /// </summary>
    public class SqlVisitedMailPieces : SqlBase<VisitedMailPieces>
    {
        public const int DaysKept = 30;

        private const string TableName = nameof(VisitedMailPieces);

        /// <summary>Adding an item already stored updates it but keeps whether it was seen or deleted.</summary>
        public void Add(VisitedMailPieces item)
        {
            var existing = GetNotification(item.MailPieceId);
            item.Visited = existing?.Visited ?? false;
            item.IsDeleted = existing?.IsDeleted ?? false;
            item.HasPendingItemEventsBeenTriggered = existing?.HasPendingItemEventsBeenTriggered ?? false;
            item.DateAdded = existing?.DateAdded ?? DateTime.Now;
            Save(item);
        }

        public void Delete(VisitedMailPieces item) => Connection.Delete<VisitedMailPieces>(item.MailPieceId);

        public VisitedMailPieces GetNotification(string mailPieceId) => mailPieceId == null ? null : Table.FirstOrDefault(x => x.MailPieceId == mailPieceId);

        /// <summary>Every row, deleted ones too.</summary>
        public List<VisitedMailPieces> GetItems() => Table.ToList();

        /// <summary>The rows not deleted, newest first.</summary>
        public List<VisitedMailPieces> GetAll() => Table.Where(x => !x.IsDeleted).OrderByDescending(x => x.DateAdded).ToList();

        public int GetAmountUnvisited() => Table.Count(x => !x.IsDeleted && !x.Visited);

        public void SetVisited(string mailPieceId) => Connection.Execute($"UPDATE {TableName} SET {nameof(VisitedMailPieces.Visited)} = 1 WHERE {nameof(VisitedMailPieces.MailPieceId)} = ?", mailPieceId);

        public void SetAllVisited() => Connection.Execute($"UPDATE {TableName} SET {nameof(VisitedMailPieces.Visited)} = 1");

        public void SetHasPendingItemsEventsBeenTriggered(string mailPieceId) => Connection.Execute($"UPDATE {TableName} SET {nameof(VisitedMailPieces.HasPendingItemEventsBeenTriggered)} = 1 WHERE {nameof(VisitedMailPieces.MailPieceId)} = ?", mailPieceId);

        public void SoftDelete(string mailPieceId) => Connection.Execute($"UPDATE {TableName} SET {nameof(VisitedMailPieces.IsDeleted)} = 1 WHERE {nameof(VisitedMailPieces.MailPieceId)} = ?", mailPieceId);

        public void RemoveOldItems() => Connection.Execute($"DELETE FROM {TableName} WHERE {nameof(VisitedMailPieces.DateAdded)} < ?", DateTime.Now.AddDays(-DaysKept));

        public void RemoveAll() => DeleteAll();
    }
}
