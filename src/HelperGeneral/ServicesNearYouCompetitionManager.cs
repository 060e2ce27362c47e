using System.Linq;
using Library.SelveTor.Shared.AppUpdate;

namespace SelveTor.Droid.HelperGeneral
{
    /// <summary>
    /// The pin of the competition's map points ("MP" locations) while a competition runs.
    /// </summary>
    public static class ServicesNearYouCompetitionManager
    {
        /// <summary>
        /// The drawable name "map_pin_" + the competition's title in lower case, letters and digits
        /// kept and the rest turned into '_' ("Winter Trail" → map_pin_winter_trail); empty when no
        /// competition is active.
        /// </summary>
        public static string CurrentCompetitionMapImage
        {
            get
            {
                string title = RmHostedAppConfigManager.Instance?.CompetitionTitle;
                return string.IsNullOrWhiteSpace(title) ? string.Empty
                    : "map_pin_" + new string(title.Trim().ToLowerInvariant().Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
            }
        }
    }
}
