/*
 * Shows a portrait screen of opening hours, either the regular weekly schedule or the days of one
 * holiday period, by adding text views under the layout's main container at run time. OnCreate
 * reads a holiday flag from the launching intent, makes the close label finish the activity, and
 * caches the container and a padding size. It then adds the title, followed by either the holiday
 * rows or the regular rows. All hours come from the static
 * HelpOpeningHoursHelper.HelpOpeningHourInstance, and when that is null only the title is added.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Library.SelveTor.Portable.Tealium;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using Android.Widget;

namespace SelveTor.Droid.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateVisible)]
    public class HelpOpeningHoursActivity : BaseActivity
    {
        public override TealiumViewType ViewToTrackOnRender => null;

        /// <summary>
        /// Intent extra key that callers set; true selects the holiday view, and when the extra is
        /// absent the field keeps its default of false, so regular hours are shown.
        /// </summary>
        public static string KeyIsHolidayHours = "key_is_holiday_hours";
        private bool isHolidayHours;
        LinearLayout ll_main;
        int padLarge;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.LayoutHelpOpeningHours);


            if (IntentHelper.ContainsKey(Intent, KeyIsHolidayHours))
            {
                isHolidayHours = Intent.GetBooleanExtra(KeyIsHolidayHours, false);
                // Removes the extra once it has been read, so later reads of this Intent no longer
                // find it.
                IntentHelper.ClearKey(Intent, KeyIsHolidayHours);
            }

            TextviewPrimary tv_close = FindViewById<TextviewPrimary>(Resource.Id.tv_close);
            FontHelper.SetStyle(this, tv_close, StringResource.close, FontSizeType.XSmall, FontFaceType.REGULAR, ColorHelper.RedHexD40918);
            tv_close.Click += delegate (object c, System.EventArgs e)
            {
                Finish();
            };

            ll_main = FindViewById<LinearLayout>(Resource.Id.ll_main);
            // The dimension is truncated to an int because it is used for the margins of every
            // generated view.
            padLarge = (int)ResourcesHelper.GetDimension(this, Resource.Dimension.padding_large);

            // The title is added first so it sits above the rows in ll_main; it needs ll_main and
            // padLarge, which are set just above.
            GetTitleText(isHolidayHours);

            if (isHolidayHours)
            {
                GetLayoutForHolidayHours();
            }
            else 
            {
                GetLayoutForRegularHours();
            }
        }

        private void GetLayoutForHolidayHours() 
        {
            if (HelpOpeningHoursHelper.HelpOpeningHourInstance != null) 
            {
                if (HelpOpeningHoursHelper.HelpOpeningHourInstance.HolidayPeriods != null && HelpOpeningHoursHelper.HelpOpeningHourInstance.HolidayPeriods.Count > 0)
                {
                    // Only the first holiday period is shown; any later periods in the list are
                    // ignored.
                    var list = HelpOpeningHoursHelper.GetHolidayPeriodDisplayDates(HelpOpeningHoursHelper.HelpOpeningHourInstance.HolidayPeriods[0]);
                    if (list != null && list.Count > 0) 
                    {
                        for (int i = 0; i < list.Count; i++) 
                        {
                            TextviewPrimary tv = new TextviewPrimary(this);
                            var param = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
                            param.SetMargins(padLarge, 0, 0, 0);
                            tv.LayoutParameters = param;

                            // Reformats the day as day number, short month name and four-digit
                            // year; if the conversion returns empty, the raw Day string is shown
                            // instead.
                            string day = HelpOpeningHoursHelper.ConvertToSpecifiedDateFormat(list[i].Day, "d MMM yyyy");
                            if (string.IsNullOrEmpty(day)) { day = list[i].Day; }
                            string text = "";
                            // The status is compared case-insensitively with the closed resource
                            // text; any other status is shown as a from/to time range.
                            if (string.Equals(list[i].Status, StringResource.closed, StringComparison.OrdinalIgnoreCase))
                            {
                                text = day + ": " + StringResource.closed;
                            }
                            else 
                            {
                                string from = HelpOpeningHoursHelper.ConvertTo12HourTimeFormat(list[i].From);
                                string until = HelpOpeningHoursHelper.ConvertTo12HourTimeFormat(list[i].To);
                                text = day + ": " + from + " to " + until;
                            }
                            // The row for today's date gets the today suffix and a bold face,
                            // while every other row stays regular.
                            if (HelpOpeningHoursHelper.IsTodaysDate(list[i].Day))
                            {
                                text = text + StringResource.today_;
                                tv.Text = text;
                                FontHelper.SetStyle(this, tv, text, FontSizeType.Small, FontFaceType.BOLD, ColorHelper.BlackHex2A2A2D);
                            }
                            else 
                            {
                                FontHelper.SetStyle(this, tv, text, FontSizeType.Small, FontFaceType.REGULAR, ColorHelper.BlackHex2A2A2D);
                            }
                            ll_main.AddView(tv);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the heading view with padLarge above and below, so it is spaced apart from the
        /// rows that follow.
        /// </summary>
        private void GetTitleText(bool isHoliday) 
        {
            TextviewPrimary tv = new TextviewPrimary(this);

            var param = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
            param.SetMargins(0, padLarge, 0, padLarge);

            string title;
            // The holiday title is used only when the holiday flag is set and the first period has
            // a non-empty title; otherwise even the holiday view falls back to the "Regular"
            // prefix.
            if (isHoliday && HelpOpeningHoursHelper.HelpOpeningHourInstance != null && !string.IsNullOrEmpty(HelpOpeningHoursHelper.HelpOpeningHourInstance.HolidayPeriods?.FirstOrDefault()?.Title))
            {
                // The newline is passed as the format argument, so where the resource places it
                // decides any line break in the heading.
                title = HelpOpeningHoursHelper.HelpOpeningHourInstance.HolidayPeriods?.FirstOrDefault()?.Title + " " + string.Format(StringResource.opening_hours, System.Environment.NewLine);
            }
            else 
            {
                title = "Regular " + string.Format(StringResource.opening_hours, System.Environment.NewLine);
            }
            
            FontHelper.SetStyle(this, tv, title, FontSizeType.Medium, FontFaceType.BOLD, ColorHelper.BlackHex2A2A2D);

            tv.LayoutParameters = param;

            ll_main.AddView(tv);
        }

        /// <summary>
        /// Builds one vertical child layout with three fixed rows (weekdays, Saturday, Sunday); its
        /// top margin of padLarge separates it from the title.
        /// </summary>
        private void GetLayoutForRegularHours() 
        {
            if (HelpOpeningHoursHelper.HelpOpeningHourInstance != null && HelpOpeningHoursHelper.HelpOpeningHourInstance.NormalHours != null)
            {
                var normalHours = HelpOpeningHoursHelper.HelpOpeningHourInstance.NormalHours;
                var param = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
                param.SetMargins(0, padLarge, 0, 0);

                LinearLayout llChild = new LinearLayout(this);
                llChild.Orientation = Android.Widget.Orientation.Vertical;
                llChild.LayoutParameters = param;

                TextviewPrimary tv1 = new TextviewPrimary(this);
                // Each row joins a label, the converted From time, " to " and the converted To
                // time, for example "Monday to Friday: " followed by both converted times of
                // normalHours.Weekday.
                string monday = "Monday to Friday: " + HelpOpeningHoursHelper.ConvertTo12HourTimeFormat(normalHours.Weekday.From) + " to " + HelpOpeningHoursHelper.ConvertTo12HourTimeFormat(normalHours.Weekday.To);
                FontHelper.SetStyle(this, tv1, monday, FontSizeType.Small, FontFaceType.REGULAR, ColorHelper.BlackHex2A2A2D);

                TextviewPrimary tv2 = new TextviewPrimary(this);
                string saturday = "Saturday: " + HelpOpeningHoursHelper.ConvertTo12HourTimeFormat(normalHours.Saturday.From) + " to " + HelpOpeningHoursHelper.ConvertTo12HourTimeFormat(normalHours.Saturday.To);
                FontHelper.SetStyle(this, tv2, saturday, FontSizeType.Small, FontFaceType.REGULAR, ColorHelper.BlackHex2A2A2D);

                TextviewPrimary tv3 = new TextviewPrimary(this);
                string sunday = "Sunday: " + HelpOpeningHoursHelper.ConvertTo12HourTimeFormat(normalHours.Sunday.From) + " to " + HelpOpeningHoursHelper.ConvertTo12HourTimeFormat(normalHours.Sunday.To);
                FontHelper.SetStyle(this, tv3, sunday, FontSizeType.Small, FontFaceType.REGULAR, ColorHelper.BlackHex2A2A2D);

                llChild.AddView(tv1);
                llChild.AddView(tv2);
                llChild.AddView(tv3);

                // The rows are attached through the child layout, so all three move together under
                // the title.
                ll_main.AddView(llChild);
            }
        }
    }
}
