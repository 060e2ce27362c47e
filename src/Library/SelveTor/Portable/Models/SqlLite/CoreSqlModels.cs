using System;
using SQLite;

namespace Library.SelveTor.Portable.Models.SqlLite
{
    /// <summary>
    /// A value the registration journey keeps until it expires.
    /// </summary>
    public class RegistrationDataModel
    {
        [PrimaryKey]
        public string Key { get; set; }

        public string Value { get; set; }

        public DateTime ExpiryDate { get; set; }
    }

    /// <summary>
    /// What the user did with a service message.
    /// </summary>
    public class InformationMessageDisplayedModel
    {
        [PrimaryKey]
        public int ServiceMessageId { get; set; }

        public bool Dismissed { get; set; }

        public bool DoNotShowAgain { get; set; }

        public bool IsRead { get; set; }
    }

    /// <summary>
    /// How many redeliveries a guest booked on a day.
    /// </summary>
    public class AnonRedeliveryCounterModel
    {
        [PrimaryKey]
        public int Id { get; set; }

        public DateTime Day { get; set; }

        public int UsedCount { get; set; }
    }

    /// <summary>
    /// The schedule of the "please update" warning; one row, Id 1.
    /// </summary>
    public class AppUpdatesSettingsModel
    {
        [PrimaryKey]
        public int Id { get; set; }

        public int ConfigVesion { get; set; }

        public DateTime WarningDate { get; set; }

        public int WarningRepeatDelay { get; set; }

        public int WarningRepeatCount { get; set; }
    }

    /// <summary>
    /// A single stored date of the app review prompt; which one depends on the table.
    /// </summary>
    public class AppReviewDateModel
    {
        [PrimaryKey]
        public int Id { get; set; }

        public DateTime Value { get; set; }
    }

    public class AppReviewFirstLaunchDateModel : AppReviewDateModel
    {
    }

    public class AppReviewedDateModel : AppReviewDateModel
    {
    }

    public class AppReviewMinWaitDateModel : AppReviewDateModel
    {
    }

    /// <summary>
    /// How many journeys ("stories") the user has completed, for the app review prompt.
    /// </summary>
    public class StoryCompletionModel
    {
        [PrimaryKey]
        public int Id { get; set; }

        public int Count { get; set; }
    }

    /// <summary>
    /// Failed logins of an email address, and until when it is locked.
    /// </summary>
    public class LoginAttemptModel
    {
        [PrimaryKey]
        public string Email { get; set; }

        public int FailedAttempts { get; set; }

        public DateTime? LockedUntil { get; set; }
    }
}
