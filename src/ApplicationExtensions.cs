/*
 * Extension methods on Application that pass the application and a view, event or network error
 * straight to TealiumHelper. They let code holding an Application record analytics without calling
 * TealiumHelper itself.
 */
using Android.App;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Tealium;

namespace SelveTor.Droid
{
    /// <summary>
    /// Analytics recorded through the application object.
    /// </summary>
    public static class ApplicationExtensions
    {
        public static void TrackView(this Application application, TealiumViewType view) => TealiumHelper.TrackView(application, view);

        public static void TrackEvent(this Application application, TealiumEventType tealiumEvent) => TealiumHelper.TrackEvent(application, tealiumEvent);

        public static void TrackError(this Application application, NetworkError error) => TealiumHelper.TrackError(application, error);
    }
}
