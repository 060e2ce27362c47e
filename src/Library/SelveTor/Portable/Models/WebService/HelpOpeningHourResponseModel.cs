using System.Collections.Generic;

namespace Library.SelveTor.Portable.Models.WebService
{
    /// <summary>
    /// Opening hours of customer service: the normal week and any holiday periods. Times are
    /// "HH:mm", dates "yyyy-MM-dd".
    /// </summary>
    public class HelpOpeningHourResponseModel
    {
        public HelpNormalHours NormalHours { get; set; }

        public List<HelpHolidayPeriod> HolidayPeriods { get; set; }
    }

    public class HelpNormalHours
    {
        public HelpOpeningTimes Weekday { get; set; }

        public HelpOpeningTimes Saturday { get; set; }

        public HelpOpeningTimes Sunday { get; set; }
    }

    public class HelpOpeningTimes
    {
        public string From { get; set; }

        public string To { get; set; }
    }

    /// <summary>
    /// Holiday hours apply from StartDate to EndDate; the link to them shows from
    /// DisplayStartDate to DisplayEndDate.
    /// </summary>
    public class HelpHolidayPeriod
    {
        public string Title { get; set; }

        public string DisplayStartDate { get; set; }

        public string DisplayEndDate { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public List<HelpHolidayDay> Days { get; set; }
    }

    /// <summary>
    /// A holiday day: Status "Closed", or open From/To.
    /// </summary>
    public class HelpHolidayDay : HelpOpeningTimes
    {
        public string Day { get; set; }

        public string Status { get; set; }
    }
}
