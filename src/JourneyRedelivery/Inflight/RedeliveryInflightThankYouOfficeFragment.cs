/*
 * Rebuilds the office from the JSON stored in the arguments and shows it on the shared thank-you
 * layout: the title, a multi-line address made from the non-blank office fields, and a distance
 * line when location details exist.
 */
using System.Linq;
using Android.OS;
using Android.Views;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.JourneyRedelivery.Inflight
{
    /// <summary>
    /// The thank-you screen's part for collecting from an office: its title, the office's name and
    /// address, and how far it is.
    /// </summary>
    public class RedeliveryInflightThankYouOfficeFragment : AndroidX.Fragment.App.Fragment
    {
        public const string KeyTitle = "key_title";

        /// <summary>The office as JSON (OfficeLocation).</summary>
        public const string KeyOffice = "key_office";

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_redelivery_inflight_thank_you, container, false);
            // The office and its details are read through null-conditional access, so a null
            // result here leaves the address text empty instead of failing.
            var office = JsonHelper.Deserialize<OfficeLocation>(Arguments?.GetString(KeyOffice));
            var details = office?.OfficeDetails;
            // Each non-blank field goes on its own line. For example, a name, first line, town and
            // postcode with blank second and third lines give four lines.
            string address = string.Join("\n", new[] { details?.Name, details?.Address1, details?.Address2, details?.Address3, details?.Town, details?.Postcode }.Where(x => !string.IsNullOrWhiteSpace(x)));
            FontHelper.SetStyle(view.Context, view.FindViewById<TextviewPrimary>(Resource.Id.tv_thank_you_title), Arguments?.GetString(KeyTitle), FontSizeType.Medium, FontFaceType.Regular, ColorHelper.RMGreyHex404044);
            FontHelper.SetStyle(view.Context, view.FindViewById<TextviewPrimary>(Resource.Id.tv_thank_you_value), address, FontSizeType.Large, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            var distance = view.FindViewById<TextviewPrimary>(Resource.Id.tv_thank_you_address);
            // The distance view is made visible only when location details are present; otherwise
            // it keeps whatever visibility the layout gives it.
            if (office?.LocationDetails != null)
            {
                distance.Visibility = ViewStates.Visible;
                // The raw distance from the location details is formatted by RedeliveryHelper
                // before it is shown.
                FontHelper.SetStyle(view.Context, distance, RedeliveryHelper.GetDistanceFormatted(office.LocationDetails.Distance), FontSizeType.Medium, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            }
            return view;
        }
    }
}
