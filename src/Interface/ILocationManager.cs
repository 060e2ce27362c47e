/*
 * Declares internal callbacks for a location update, a start, and a denial that carries an Intent,
 * a title and a message.
 */
using Android.Content;
using Android.Locations;

namespace SelveTor.Droid.Interface
{
    interface ILocationManager
    {
        void LocationUpdated(Location location);
        void LocationStarted();
        void LocationDenied(Intent resolveIntent, string title, string message);
    }
}
