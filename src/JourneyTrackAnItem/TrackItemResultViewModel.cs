using AndroidX.Lifecycle;

namespace SelveTor.Droid.JourneyTrackAnItem
{
    /// <summary>
    /// State of the tracking result screen shared with its sheets and the printable card.
    /// </summary>
    public class TrackItemResultViewModel : ViewModel
    {
        public DownloadInfo DownloadInfo { get; set; }
    }
}
