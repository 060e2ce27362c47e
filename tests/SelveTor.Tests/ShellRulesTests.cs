/*
 * Unit checks for shell rules: the customer service point's opening status, 12-hour time text, the
 * holiday window, one-time onboarding and guides, service-message selection and read state, and
 * the in-app update prompt schedule. Tests that touch stored settings or SQLite first call
 * UseFreshDevice, which points the device's data directory at a new temporary folder and creates a
 * new Application. Time-based rows either pass an explicit clock or build dates relative to today,
 * so results don't depend on when the tests run. The update test counts prompts through a subclass
 * that records them instead of showing them.
 */
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.ServiceMessages;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Models.WebService.AppConfig;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.AppUpdate;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.SqlLite;
using SelveTor.Droid.HelperGeneral;

namespace SelveTor.Tests
{
    /// <summary>
    /// The rules the shell rests on: opening-hour status, when onboarding and guides show, which
    /// service messages pop up, and the update prompt schedule.
    /// </summary>
    public class ShellRulesTests
    {
        /// <summary>
        /// Hours are 8 to 6 on weekdays and 9 to 1 on Saturday, with none on Sunday. At 17:45 on a
        /// weekday the point closes soon. At 19:00 on Friday, four days after the Monday, it opens
        /// "tomorrow" at 9am. At 13:30 on Saturday, after the 1pm close, it skips the hourless
        /// Sunday and opens Monday at 8am.
        /// </summary>
        [Theory]
        [InlineData("2026-12-14 10:00", StringResource.open_now, "8am - 6pm")]
        [InlineData("2026-12-14 17:45", StringResource.closes_soon, "Closes 6pm")]
        [InlineData("2026-12-14 07:00", StringResource.closed_now, "Opens 8am")]
        [InlineData("2026-12-18 19:00", StringResource.closed_now, "Opens tomorrow 9am")]
        [InlineData("2026-12-19 13:30", StringResource.closed_now, "Opens Monday 8am")]
        public void Service_point_status(string now, string status, string times)
        {
            var weekday = new[] { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday" }
                .Select(d => new CustomerServicePointOpeningHours { Day = d, From = "08:00", To = "18:00" });
            var point = new CustomerServicePointModel
            {
                OpeningHours = weekday.Append(new CustomerServicePointOpeningHours { Day = "Saturday", From = "09:00", To = "13:00" }).ToList()
            };
            // Parsed with the invariant culture so the fixed strings read the same on any machine.
            var result = LocalCustomerServicePointHelper.GetOfficeStatus(point, DateTime.Parse(now, System.Globalization.CultureInfo.InvariantCulture));
            // Status is expected true for open and closes-soon, and false only when closed.
            Assert.Equal((status, times, status != StringResource.closed_now), (result.StatusText, result.StatusTimes, result.Status));
        }

        /// <summary>
        /// Noon becomes 12pm and 00:15 becomes 12:15am, whole hours drop their minutes, and text
        /// that isn't a time gives an empty string.
        /// </summary>
        [Theory]
        [InlineData("08:00", "8am")]
        [InlineData("17:30", "5:30pm")]
        [InlineData("12:00", "12pm")]
        [InlineData("00:15", "12:15am")]
        [InlineData("soon", "")]
        public void Opening_times_in_twelve_hours(string time, string expected) => Assert.Equal(expected, HelpOpeningHoursHelper.ConvertTo12HourTimeFormat(time));

        /// <summary>
        /// Offsets are days from today. A period running from yesterday to two days ahead includes
        /// today, one starting tomorrow hasn't begun, and one that ended yesterday is over.
        /// </summary>
        [Theory]
        [InlineData(-1, 2, true)]
        [InlineData(1, 3, false)]
        [InlineData(-5, -1, false)]
        public void Holiday_season_is_from_its_start_to_its_end(int start, int end, bool expected)
        {
            // Dates are written as yyyy-MM-dd, the same form for start and end.
            string Day(int offset) => DateTime.Today.AddDays(offset).ToString("yyyy-MM-dd");
            // Assigns the helper's static instance, so the check sees only this one period, and
            // the value stays set after the test.
            HelpOpeningHoursHelper.HelpOpeningHourInstance = new HelpOpeningHourResponseModel
            {
                HolidayPeriods = new List<HelpHolidayPeriod> { new HelpHolidayPeriod { Title = "Christmas", StartDate = Day(start), EndDate = Day(end) } }
            };
            Assert.Equal(expected, HelpOpeningHoursHelper.IsCurrentDateWithinHolidaySeason());
        }

        [Theory]
        [InlineData("guest")]
        [InlineData("guide")]
        [InlineData("dont-show-again")]
        public void Onboarding_and_guides_show_once(string which)
        {
            UseFreshDevice();
            var context = Android.App.Application.Context;
            Func<bool> shows = which switch
            {
                "guest" => () => OnboardingHelper.ShouldGuestShow(context),
                "guide" => () => OnboardingHelper.ShouldShowMeHowItWorks(context, ShowMeHowItWorksType.Redelivery),
                _ => () => OnboardingHelper.ShouldShow(context)
            };
            // Setting don't-show-again must suppress onboarding even on its very first check.
            if (which == "dont-show-again")
            {
                PreferencesHelper.SetOnboardingDontShowAgain();
                Assert.False(shows());
                return;
            }
            // The tuple is evaluated left to right. The first check must return true and also
            // record the showing, so the second check returns false.
            Assert.Equal((true, false), (shows(), shows()));
        }

        /// <summary>
        /// Message 2 is today's and hidden from guests, message 1 is two days old, and message 3 is
        /// already read and on the help page. A signed-in user on home gets 2 then 1, newest first,
        /// while a guest gets only 1. The help page gives nothing unless read messages are
        /// included.
        /// </summary>
        [Theory]
        [InlineData(false, InformationMessagePageIds.HomePage, false, new[] { 2, 1 })]
        [InlineData(true, InformationMessagePageIds.HomePage, false, new[] { 1 })]
        [InlineData(false, InformationMessagePageIds.HelpAndSupport, false, new int[0])]
        [InlineData(false, InformationMessagePageIds.HelpAndSupport, true, new[] { 3 })]
        public void Service_messages_for_the_audience_and_page(bool guest, InformationMessagePageIds page, bool includeRead, int[] expected)
        {
            // The cache is stamped with the current time, which is why a refresh must be refused
            // straight after.
            ServiceMessageModel.SetCachedServiceMessages(new List<ServiceMessage>
            {
                new ServiceMessage { ServiceMessageId = 1, StartTime = DateTime.Today.AddDays(-2), MessageUnread = true, PageIds = { InformationMessagePageIds.HomePage } },
                new ServiceMessage { ServiceMessageId = 2, StartTime = DateTime.Today, MessageUnread = true, ShowToGuests = false, PageIds = { InformationMessagePageIds.HomePage } },
                new ServiceMessage { ServiceMessageId = 3, StartTime = DateTime.Today, MessageUnread = false, PageIds = { InformationMessagePageIds.HelpAndSupport } }
            }, DateTime.Now, null);
            Assert.False(ServiceMessageModel.CanRefreshServiceMessages());
            Assert.Equal(expected, ServiceMessageModel.GetCachedServiceMessages(guest, page, includeRead).Select(x => x.ServiceMessageId));
        }

        [Fact]
        public void A_closed_service_message_is_read_and_not_shown_again()
        {
            UseFreshDevice();
            var table = new SqlInformationMessagesAlreadyDisplayed();
            // Marking a message read alone still leaves it to be shown. A later update with
            // dismissed and do-not-show-again keeps it read and stops it showing, and an id never
            // stored reads as unread.
            table.InsertUpdateEntry(7, isRead: true);
            Assert.Equal((true, true), (table.CheckIfMessageIsRead(7), table.MessageToBeShown(7)));
            table.InsertUpdateEntry(7, dismissed: true, doNotShowAgain: true);
            Assert.Equal((true, false, false), (table.CheckIfMessageIsRead(7), table.MessageToBeShown(7), table.CheckIfMessageIsRead(8)));
        }

        /// <summary>
        /// Columns are: update required, initial warning delay, repeat count, the expected prompts
        /// joined by commas, and the repeat count left in storage. Not required shows nothing, and
        /// a delay of 3 shows nothing while keeping 3 left. With two repeats, two runs of flexible
        /// are followed by an immediate one, leaving 1. With zero repeats the first prompt is
        /// already immediate.
        /// </summary>
        [Theory]
        [InlineData(false, 0, 2, "", 0)]
        [InlineData(true, 0, 2, "flexible", 2)]
        [InlineData(true, 0, 2, "flexible,flexible,immediate", 1)]
        [InlineData(true, 3, 2, "", 3)]
        [InlineData(true, 0, 0, "immediate", 1)]
        public void Update_prompts_follow_the_schedule(bool required, int delay, int repeats, string prompts, int countLeft)
        {
            UseFreshDevice();
            var manager = new RecordingUpdateManager();
            var settings = new AppUpdateSettings { UpdateRequired = required, ConfigVersion = 1, WarningDelay = delay, WarningRepeatCount = repeats, WarningRepeatDelay = 0 };
            // Init runs once per expected prompt. An empty string still splits into one entry, so
            // rows expecting no prompt run Init once.
            int runs = prompts.Split(',').Length;
            for (int i = 0; i < runs; i++)
            {
                manager.Init(null, settings);
            }
            Assert.Equal(prompts, string.Join(",", manager.Prompts));
            // Reads the schedule saved in SQLite, treating a missing row as a count of 0.
            Assert.Equal(countLeft, new SqlAppUpdatesSettings().Get()?.WarningRepeatCount ?? 0);
        }

        /// <summary>
        /// Init only runs the update check, and the two prompt hooks record their kind instead of
        /// showing anything. The test therefore sees exactly which prompts the base class chose.
        /// </summary>
        private sealed class RecordingUpdateManager : AppUpdateManagerBase<object>
        {
            public List<string> Prompts { get; } = new List<string>();

            protected override void Init() => CheckUpdate();

            protected override void ShowFlexibleUpdate() => Prompts.Add("flexible");

            protected override void ShowImmediateUpdate() => Prompts.Add("immediate");
        }

        private static void UseFreshDevice()
        {
            // Uses a new folder named with a fresh GUID on every call, so stored data from an
            // earlier test isn't found.
            StandIn.Device.DataDirectory = Path.Combine(Path.GetTempPath(), "shell-tests-" + Guid.NewGuid().ToString("N"));
            _ = new Android.App.Application();
        }
    }
}
