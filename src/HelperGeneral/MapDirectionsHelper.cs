using Android.App;
using Android.Content;
using Android.Net;
using Library.SelveTor.Portable.Enums;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperUI;
using System;

namespace SelveTor.Droid.HelperGeneral
{
    class MapDirectionsHelper
    {
        public static void OpenMapDirections(Activity activity, double lat, double lng)
        {

            // Coordinates are rounded to 6 decimals, about 0.1 m, to keep the query short.
            // Example: 51.50735089 becomes 51.507351. ToString uses the current culture, so a
            // comma decimal separator would clash with the comma between the two values.
            lat = Math.Round(lat, 6);
            lng = Math.Round(lng, 6);

            var uri = Android.Net.Uri.Parse("http://maps.google.com/maps?daddr=" + lat.ToString() + "," + lng.ToString());
            //https://developer.android.com/guide/components/intents-common#Maps
            TransitionHelper.StartActivity(activity, new Intent(Intent.ActionView, uri), FooterViewType.Track);
        }

        public static void OpenMapDirections(Activity activity, string address)
        {
            // The address is concatenated without encoding, so characters such as & or # in it
            // change the query.
            var uri = Android.Net.Uri.Parse("http://maps.google.com/maps?daddr=" + address);
            //https://developer.android.com/guide/components/intents-common#Maps
            TransitionHelper.StartActivity(activity, new Intent(Intent.ActionView, uri), FooterViewType.Track);
        }
    }
}
