using System;
using System.Threading.Tasks;
using Library.SelveTor.Portable.Models.SqlLite;

namespace Library.SelveTor.Shared.SqlLite
{
    /// <summary>
    /// Guests may check TotalUsagesPerDay stamps a day; the count starts again each day.
    /// </summary>
    public class SqlAnonStampValidateCounter : SqlBase<AnonStampValidateCounterModel>
    {
        public const int TotalUsagesPerDay = 5;

        private AnonStampValidateCounterModel Today()
        {
            var row = Table.FirstOrDefault(x => x.Id == 1);
            return row != null && row.Day == DateTime.Today ? row : new AnonStampValidateCounterModel { Id = 1, Day = DateTime.Today };
        }

        public int GetRemainingUsages() => Math.Max(TotalUsagesPerDay - Today().UsedCount, 0);

        public void DecreaseUsageCounter()
        {
            var row = Today();
            row.UsedCount++;
            Save(row);
        }
    }

    /// <summary>
    /// The stamp videos a guest watched, by day: a guest may watch DailyViewLimit a day. Reached
    /// through the awaited Instance; each call is a short local query, done when it returns.
    /// </summary>
    public class AnonArStampCountDatabase : SqlBase<AnonArStampCountModel>
    {
        public const int DailyViewLimit = 10;

        /// <summary>A fresh handle each time, so the table exists in the current device's database.</summary>
        public static Task<AnonArStampCountDatabase> Instance => Task.FromResult(new AnonArStampCountDatabase());

        private AnonArStampCountModel Get(DateTime day) => Table.FirstOrDefault(x => x.Day == day) ?? new AnonArStampCountModel { Day = day };

        /// <summary>Counts one view on the day of the given time (the guest token's expiry, or now).</summary>
        public Task IncreaseCountByOneAsync(DateTime time)
        {
            var row = Get(time.Date);
            row.Count++;
            Save(row);
            return Task.CompletedTask;
        }

        /// <summary>Today's views, or null when there were none.</summary>
        public Task<int?> GetTodayCountAsync() => Task.FromResult(Table.FirstOrDefault(x => x.Day == DateTime.Today)?.Count);

        /// <summary>The server refused the guest's token: today's views count as used up.</summary>
        public Task ExpireTokenAsync()
        {
            var row = Get(DateTime.Today);
            row.Count = Math.Max(row.Count, DailyViewLimit);
            Save(row);
            return Task.CompletedTask;
        }
    }
}
