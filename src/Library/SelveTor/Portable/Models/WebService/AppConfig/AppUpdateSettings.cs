namespace Library.SelveTor.Portable.Models.WebService.AppConfig
{
    /// <summary>
    /// When to ask for an update: after WarningDelay days, then every WarningRepeatDelay days for
    /// WarningRepeatCount more times as a flexible prompt, then an immediate one. A new
    /// ConfigVersion shortens a schedule already running.
    /// </summary>
    public class AppUpdateSettings
    {
        public bool UpdateRequired { get; set; }

        public int ConfigVersion { get; set; }

        public int WarningDelay { get; set; }

        public int WarningRepeatCount { get; set; }

        public int WarningRepeatDelay { get; set; }
    }
}
