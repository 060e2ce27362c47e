using System;
using SQLite;

namespace Library.SelveTor.Portable.Models.SqlLite
{
    /// <summary>
    /// How many stamps a guest checked on a day.
    /// </summary>
    public class AnonStampValidateCounterModel
    {
        [PrimaryKey]
        public int Id { get; set; }

        public DateTime Day { get; set; }

        public int UsedCount { get; set; }
    }

    /// <summary>
    /// How many stamp videos (AR and barcoded) a guest watched on a day.
    /// </summary>
    public class AnonArStampCountModel
    {
        [PrimaryKey]
        public DateTime Day { get; set; }

        public int Count { get; set; }
    }
}
