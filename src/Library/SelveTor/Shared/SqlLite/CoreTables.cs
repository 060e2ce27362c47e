/*
 * Small SQLite stores built on SqlBase, each over one model table, for registration data,
 * information messages, guest redelivery counts, app update and review settings, story progress
 * and failed logins. Two of them keep a single row under Id 1, and others find rows by a message
 * id or a normalised email. Raw SQL takes its table and column names from nameof, so renaming a
 * model class or property changes the SQL with it.
 */
using System;
using Library.SelveTor.Portable.Models.SqlLite;

namespace Library.SelveTor.Shared.SqlLite
{
    public class SqlRegistration : SqlBase<RegistrationDataModel>
    {
        public void RemoveExpiredData()
        {
            // DateTime.Now is bound to the ? parameter, so rows whose ExpiryDate is earlier than
            // this moment are deleted and a row expiring exactly now is kept.
            Connection.Execute($"DELETE FROM {nameof(RegistrationDataModel)} WHERE {nameof(RegistrationDataModel.ExpiryDate)} < ?", DateTime.Now);
        }

        public void RemoveAllData() => DeleteAll();
    }

    public class SqlInformationMessagesAlreadyDisplayed : SqlBase<InformationMessageDisplayedModel>
    {
        private InformationMessageDisplayedModel Get(int id) => Table.FirstOrDefault(x => x.ServiceMessageId == id);

        /// <summary>
        /// A message is shown unless the user asked not to see it again.
        /// </summary>
        public bool MessageToBeShown(int serviceMessageId) => Get(serviceMessageId)?.DoNotShowAgain != true;

        public bool CheckIfMessageIsRead(int serviceMessageId) => Get(serviceMessageId)?.IsRead == true;

        /// <summary>
        /// Records what happened to the message; flags already set stay set.
        /// </summary>
        public void InsertUpdateEntry(int serviceMessageId, bool dismissed = false, bool doNotShowAgain = false, bool isRead = false)
        {
            var row = Get(serviceMessageId) ?? new InformationMessageDisplayedModel { ServiceMessageId = serviceMessageId };
            // Flags are OR-ed in, so a row whose DoNotShowAgain is already true keeps it when
            // called with false. No flag can be cleared through this method.
            row.Dismissed |= dismissed;
            row.DoNotShowAgain |= doNotShowAgain;
            row.IsRead |= isRead;
            Save(row);
        }
    }

    /// <summary>
    /// Guests may book TotalUsagesPerToken redeliveries a day; the count starts again each day.
    /// </summary>
    public class SqlAnonRedeliveryCounter : SqlBase<AnonRedeliveryCounterModel>
    {
        public const int TotalUsagesPerToken = 5;
        public const int UsagesLeftForDisplayWarning = 2;

        private AnonRedeliveryCounterModel Today()
        {
            // A row from an earlier day is ignored and a new zero-count row for today is returned,
            // which reaches the table only when saved. For example, with 4 used yesterday, today's
            // first DecreaseUsageCounter gives a count of 1 and returns 4.
            var row = Table.FirstOrDefault(x => x.Id == 1);
            return row != null && row.Day == DateTime.Today ? row : new AnonRedeliveryCounterModel { Id = 1, Day = DateTime.Today };
        }

        /// <summary>
        /// The result is clamped at zero, so a count above TotalUsagesPerToken, which repeated
        /// decreases can produce, still reports 0 instead of a negative number.
        /// </summary>
        public int GetRemainingUsages() => Math.Max(TotalUsagesPerToken - Today().UsedCount, 0);

        public int DecreaseUsageCounter()
        {
            var row = Today();
            row.UsedCount++;
            Save(row);
            return GetRemainingUsages();
        }

        public void SetNoRemainingUsages()
        {
            var row = Today();
            row.UsedCount = TotalUsagesPerToken;
            Save(row);
        }
    }

    public class SqlAppUpdatesSettings : SqlBase<AppUpdatesSettingsModel>
    {
        public AppUpdatesSettingsModel Get() => Table.FirstOrDefault();

        public void Add(AppUpdatesSettingsModel model) => Save(model);

        public void Delete() => DeleteAll();
    }

    public class SqlAppReviewLaunchDate : SqlSingleDate<AppReviewFirstLaunchDateModel>
    {
    }

    public class SqlAppReviewedDate : SqlSingleDate<AppReviewedDateModel>
    {
    }

    /// <summary>
    /// The date before which the review prompt does not open again.
    /// </summary>
    public class SqlAppReviewDays : SqlSingleDate<AppReviewMinWaitDateModel>
    {
    }

    public class SqlStoryCompletion : SqlBase<StoryCompletionModel>
    {
        public int? GetRecord() => Table.FirstOrDefault(x => x.Id == 1)?.Count;

        public void Set(int count) => Save(new StoryCompletionModel { Id = 1, Count = count });
    }

    /// <summary>
    /// Failed logins per email address: after MaxAttempts the address is locked for the rest of
    /// the day.
    /// </summary>
    public class SqlLoginAttempt : SqlBase<LoginAttemptModel>
    {
        public const int MaxAttempts = 5;

        private static string Key(string email) => (email ?? string.Empty).Trim().ToLowerInvariant();

        private LoginAttemptModel Get(string email)
        {
            string key = Key(email);
            return Table.FirstOrDefault(x => x.Email == key);
        }

        /// <summary>
        /// The lifted comparison gives false when there is no row or no lock time, and the lock
        /// ends as soon as LockedUntil is in the past.
        /// </summary>
        public bool IsAccountLocked(string email) => Get(email)?.LockedUntil > DateTime.Now;

        /// <summary>
        /// "You have 3 attempts remaining.", from the failures recorded so far.
        /// </summary>
        public string GetRemainingAttemptsText(string email)
        {
            // For example, 4 failures give "You have 1 attempt remaining.", while 5 or more give 0
            // with the plural.
            int remaining = Math.Max(MaxAttempts - (Get(email)?.FailedAttempts ?? 0), 0);
            return $"You have {remaining} attempt{(remaining == 1 ? string.Empty : "s")} remaining.";
        }

        public void SetFailedAttempt(string email)
        {
            var row = Get(email) ?? new LoginAttemptModel { Email = Key(email) };
            row.FailedAttempts++;
            // The fifth failure locks the address until the start of tomorrow, and each later
            // failure that day sets the same end again. The count itself is never reset here.
            if (row.FailedAttempts >= MaxAttempts)
            {
                row.LockedUntil = DateTime.Today.AddDays(1);
            }
            Save(row);
        }

        public void SuccessLoginDeleteModel(string email)
        {
            // The normalised address is passed as the primary key, so once the row is gone the
            // next failure counts from one.
            Connection.Delete<LoginAttemptModel>(Key(email));
        }

        public void RemoveAllAccountsWithExpiredLocks()
        {
            // Only rows whose lock has ended are deleted, so rows with failures but no lock keep
            // their count.
            Connection.Execute($"DELETE FROM {nameof(LoginAttemptModel)} WHERE {nameof(LoginAttemptModel.LockedUntil)} IS NOT NULL AND {nameof(LoginAttemptModel.LockedUntil)} <= ?", DateTime.Now);
        }
    }
}
