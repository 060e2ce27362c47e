/*
 * Shows one location from the officeIntentString extra, and falls back to an empty OfficeLocation
 * when deserialising yields null, so the page still builds. Its texts come from
 * ServicesNearYouHelper and ServicesNearYouAdapter and are applied through Text, which hides any
 * view whose text is empty. Postbox types switch the wording from opening times to collection
 * times. cameHereFromHomeScreen picks the toolbar title, the footer, the analytics view and
 * whether the customer service point link shows. openCSPPopupFirstTime opens that sheet straight
 * away.
 */
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.RecycleView.Adapter;

namespace SelveTor.Droid.JourneyServicesNearYou
{
    /// <summary>
    /// One location (extra officeIntentString, JSON): its address, distance, whether it is open
    /// or still collecting, its week of opening or collection times, and directions to it. The
    /// user's customer service point (cameHereFromHomeScreen) links to the sheet explaining it,
    /// which openCSPPopupFirstTime opens at once.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class ServicesNearYouResultActivity : BaseActivity
    {
        private OfficeLocation office;
        private bool cameHereFromHomeScreen;

        /// <summary>
        /// Depends on cameHereFromHomeScreen, which OnCreate sets from the intent.
        /// </summary>
        public override TealiumViewType ViewToTrackOnRender => cameHereFromHomeScreen ? TealiumViewType.CustomerServicePoint : TealiumViewType.ServicesNearYouPostOfficePopup;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_services_near_you_result);
            office = JsonHelper.Deserialize<OfficeLocation>(Intent.GetStringExtra("officeIntentString")) ?? new OfficeLocation();
            cameHereFromHomeScreen = Intent.GetBooleanExtra("cameHereFromHomeScreen", false);
            bool openCSPPopup = Intent.GetBooleanExtra("openCSPPopupFirstTime", false);
            // The flag is removed after reading, so a later read of the same intent does not open
            // the sheet again.
            IntentHelper.ClearKey(Intent, "openCSPPopupFirstTime");
            new CustomToolbar(this, cameHereFromHomeScreen ? StringResource.your_customer_service_point : StringResource.find_services_near_you);
            footer = new Footer(this, cameHereFromHomeScreen ? FooterViewType.Home : FooterViewType.Find);

            var icon = ServicesNearYouAdapter.GetImageResource(office.Type);
            var iv_icon = FindViewById<ImageView>(Resource.Id.iv_icon);
            iv_icon.Visibility = icon.HasValue ? ViewStates.Visible : ViewStates.Gone;
            if (icon.HasValue)
            {
                iv_icon.SetImageResource(icon.Value);
            }
            var opening = ServicesNearYouHelper.GetOpeningMessageAndTime(office);
            // Any of three postbox types counts as a postbox. Postboxes get the collection-times
            // heading and, on days without times, the no-collection text.
            bool postbox = ServicesNearYouHelper.IsPostbox(office.Type) || ServicesNearYouHelper.IsPostboxPriority(office.Type) || ServicesNearYouHelper.IsParcelPostbox(office.Type);
            // Gives one line per day in the form "day: times". A day with null times reads no
            // collection today for a postbox and closed for anything else.
            string week = string.Join("\n", ServicesNearYouHelper.GetWeekTimes(office).Select(x => x.day + ": " + (x.times ?? (postbox ? StringResource.no_collection_today : StringResource.closed))));
            Text(Resource.Id.tv_name, office.OfficeDetails?.Name, FontSizeType.Font16, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            Text(Resource.Id.tv_address, ServicesNearYouHelper.GetAddress(office, "\n"), FontSizeType.Font14, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            // The distance shows only when it is greater than zero. Missing location details give
            // a null comparison, which is false, so the view is hidden.
            Text(Resource.Id.tv_distance, office.LocationDetails?.Distance > 0 ? ServicesNearYouHelper.GetDistanceFormatted(office.LocationDetails.Distance) : null, FontSizeType.Font14, FontFaceType.Regular, ColorHelper.RMGreyHex333333);
            Text(Resource.Id.tv_opening, opening.message, FontSizeType.Font14, FontFaceType.Medium, ServicesNearYouAdapter.GetOpeningColor(opening.locationType));
            Text(Resource.Id.tv_time, opening.time, FontSizeType.Font14, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            Text(Resource.Id.tv_covid_message, opening.CollectionTimeCovidMessage, FontSizeType.Font14, FontFaceType.Regular, ColorHelper.RMGreyHex333333);
            Text(Resource.Id.tv_times_title, postbox ? StringResource.collection_times : StringResource.opening_times, FontSizeType.Font16, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            Text(Resource.Id.tv_times, week, FontSizeType.Font14, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

            var button_directions = FindViewById<ButtonPrimary>(Resource.Id.button_directions);
            button_directions.Text = StringResource.get_directions;
            // The button is hidden when there are no location details, so its click handler never
            // reads null coordinates.
            button_directions.Visibility = office.LocationDetails != null ? ViewStates.Visible : ViewStates.Gone;
            button_directions.Click += (s, e) => MapDirectionsHelper.OpenMapDirections(this, office.LocationDetails.Latitude, office.LocationDetails.Longitude);

            var tv_csp_link = FindViewById<TextviewPrimary>(Resource.Id.tv_csp_link);
            // The link text is set only when the page is opened from the home screen. Otherwise
            // Text hides the view, and its click handler is still attached.
            Text(Resource.Id.tv_csp_link, cameHereFromHomeScreen ? StringResource.what_is_your_customer_service_point : null, FontSizeType.Font14, FontFaceType.Medium, ColorHelper.RedHexD40918);
            tv_csp_link.Click += (s, e) => ShowCustomerServicePointSheet();
            if (openCSPPopup)
            {
                ShowCustomerServicePointSheet();
            }
        }

        private void ShowCustomerServicePointSheet()
        {
            TealiumHelper.TrackEvent(Application, TealiumViewType.CustomerServicePoint.CustomerServicePointEvent);
            // The sheet receives this page's location.
            new BottomSheetCSPUpdateAddressFragment { office = office }.Show(SupportFragmentManager, nameof(BottomSheetCSPUpdateAddressFragment));
        }

        /// <summary>Empty text hides the view.</summary>
        private void Text(int id, string text, FontSizeType size, FontFaceType face, Android.Graphics.Color color)
        {
            // Visibility follows the text, and then the style and text are applied.
            var textView = FindViewById<TextviewPrimary>(id);
            textView.Visibility = string.IsNullOrEmpty(text) ? ViewStates.Gone : ViewStates.Visible;
            FontHelper.SetStyle(this, textView, text ?? string.Empty, size, face, color);
        }
    }
}
