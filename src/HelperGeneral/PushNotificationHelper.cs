using System;
using Library.SelveTor.Shared.Helper;

namespace SelveTor.Droid.HelperGeneral
{
    /// <summary>
    /// When to ask again for permission to send notifications.
    /// </summary>
    public static class PushNotificationHelper
    {
        /// <summary>
        /// True once the reminder date stored after a refusal (a month ahead) has passed; true when
        /// none is stored.
        /// </summary>
        public static bool ShowNotificationReminderMonthInAdvance()
        {
            return !long.TryParse(PreferencesHelper.GetDeviceNotificationsReminder(), out long ticks)
                || ticks < DateTime.MinValue.Ticks || ticks > DateTime.MaxValue.Ticks || DateTime.Now > new DateTime(ticks);
        }
    }
}
