using System;
using SQLite;

namespace Library.SelveTor.Portable.Models.SqlLite
{
    /// <summary>
    /// A number the user tracked that has no online tracking (yet), kept so it stays in the list.
    /// </summary>
    public class NoTrackingAvailableModel
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Indexed]
        public string MailPieceId { get; set; }

        public string ErrorCode { get; set; }

        public string Alias { get; set; }

        public DateTime ExpiryDate { get; set; }
    }

    /// <summary>
    /// The number a guest tracked last, re-tracked for the account when the guest logs in while
    /// the guest token is still valid.
    /// </summary>
    public class AnonTrackingNumberModel
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string Value { get; set; }

        public DateTime TokenExpirationTime { get; set; }
    }

    /// <summary>
    /// How many items a guest tracked on a day.
    /// </summary>
    public class AnonTrackingCountModel
    {
        [PrimaryKey]
        public int Id { get; set; }

        public DateTime Day { get; set; }

        public int Count { get; set; }
    }
}
