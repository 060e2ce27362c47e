/*
 * Builds the window that Google Maps draws over a tapped marker, taking everything from the
 * ServicesNearYouInfoWindowData stored in the marker's tag. GetInfoWindow inflates a fresh layout
 * on each call and fills each line through Text, which hides lines whose text is empty. It also
 * joins the main texts into one content description for screen readers.
 */
using Android.App;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views;
using Android.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.JourneyServicesNearYou
{
    /// <summary>
    /// The window over a tapped pin: the location's icon, name, opening message in its colour, the
    /// time, the collection note and the distance, from the pin's ServicesNearYouInfoWindowData.
    /// </summary>
    public class ServicesNearYouInforWindow : Java.Lang.Object, GoogleMap.IInfoWindowAdapter
    {
        /// <summary>
        /// Pixels the camera centre moves above a tapped pin, so its window is in view.
        /// </summary>
        public static readonly int DefaultInfoWindowOffset = 250;

        private readonly Activity activity;

        public ServicesNearYouInforWindow(Activity activity)
        {
            this.activity = activity;
        }

        /// <summary>
        /// Null here, together with a null from GetInfoWindow, leaves Maps to draw its default
        /// window.
        /// </summary>
        public View GetInfoContents(Marker marker)
        {
            return null;
        }

        public View GetInfoWindow(Marker marker)
        {
            // Without an activity or with a tag of another type, no custom view is built.
            if (activity == null || marker?.Tag is not ServicesNearYouInfoWindowData data)
            {
                return null;
            }
            var view = activity.LayoutInflater.Inflate(Resource.Layout.services_near_you_info_window, null);
            var icon = view.FindViewById<ImageView>(Resource.Id.iv_info_window_icon);
            icon.Visibility = data.ImageDrawableInt.HasValue ? ViewStates.Visible : ViewStates.Gone;
            if (data.ImageDrawableInt.HasValue)
            {
                icon.SetImageResource(data.ImageDrawableInt.Value);
            }
            Text(view, Resource.Id.tv_info_window_title, data.Title, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            Text(view, Resource.Id.tv_info_window_open, data.OpenTitle, FontFaceType.Medium, data.OpeningColor);
            Text(view, Resource.Id.tv_info_window_time, data.Time, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            Text(view, Resource.Id.tv_info_window_covid_message, data.CollectionTimeCovidMessage, FontFaceType.Regular, ColorHelper.RMGreyHex333333);
            Text(view, Resource.Id.tv_info_window_distance, data.Distance, FontFaceType.Regular, ColorHelper.RMGreyHex333333);
            // string.Join treats null parts as empty, so missing texts leave empty entries between
            // the commas.
            view.ContentDescription = string.Join(", ", data.Title, data.OpenTitle, data.Time, data.Distance);
            return view;
        }

        private void Text(View view, int id, string text, FontFaceType face, Android.Graphics.Color color)
        {
            var textView = view.FindViewById<TextviewPrimary>(id);
            textView.Visibility = string.IsNullOrEmpty(text) ? ViewStates.Gone : ViewStates.Visible;
            // Null becomes an empty string for SetStyle. In that case the view has already been
            // hidden.
            FontHelper.SetStyle(activity, textView, text ?? string.Empty, FontSizeType.Font14, face, color);
        }
    }
}
