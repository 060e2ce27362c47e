using Android.App;
using Android.Content;
using Android.Net;
using Library.SelveTor.Portable.Enums;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperUI;
using System;
using System.Globalization;

namespace SelveTor.Droid.HelperGeneral
{
    class MapDirectionsHelper
    {
        public static void OpenMapDirections(Activity activity, double lat, double lng)
        {

            // Coordinates are rounded to 6 decimals, about 0.1 m, to keep the query short.
            // Example: 51.50735089 becomes 51.507351. ToString uses the invariant culture, so the
            // decimal separator never clashes with the comma between the two values.
            lat = Math.Round(lat, 6);
            lng = Math.Round(lng, 6);

            var uri = Android.Net.Uri.Parse("http://maps.google.com/maps?daddr=" + lat.ToString(CultureInfo.InvariantCulture) + "," + lng.ToString(CultureInfo.InvariantCulture));
            //https://developer.android.com/guide/components/intents-common#Maps
            TransitionHelper.StartActivity(activity, new Intent(Intent.ActionView, uri), FooterViewType.Track);
        }

        public static void OpenMapDirections(Activity activity, string address)
        {
            // The address is encoded before it is concatenated, so characters such as & or # in it
            // do not change the query.
            var uri = Android.Net.Uri.Parse("http://maps.google.com/maps?daddr=" + Android.Net.Uri.Encode(address));
            //https://developer.android.com/guide/components/intents-common#Maps
            TransitionHelper.StartActivity(activity, new Intent(Intent.ActionView, uri), FooterViewType.Track);
        }
    }
}
