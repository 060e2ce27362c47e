/*
 * Fills the shared thank-you layout's title and value text from the fragment's arguments under
 * KeyTitle and KeyAddress; with no arguments, both texts are passed to FontHelper as null.
 */
using Android.OS;
using Android.Views;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.JourneyRedelivery.Inflight
{
    /// <summary>
    /// The thank-you screen's part for an option delivered to an address: its title and the address.
    /// </summary>
    public class RedeliveryInflightThankYouGeneralFragment : AndroidX.Fragment.App.Fragment
    {
        public const string KeyTitle = "key_title";
        public const string KeyAddress = "key_address";

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view is inflated without attaching it to the container, because the fragment
            // manager adds the view that OnCreateView returns.
            var view = inflater.Inflate(Resource.Layout.fragment_redelivery_inflight_thank_you, container, false);
            FontHelper.SetStyle(view.Context, view.FindViewById<TextviewPrimary>(Resource.Id.tv_thank_you_title), Arguments?.GetString(KeyTitle), FontSizeType.Medium, FontFaceType.Regular, ColorHelper.RMGreyHex404044);
            FontHelper.SetStyle(view.Context, view.FindViewById<TextviewPrimary>(Resource.Id.tv_thank_you_value), Arguments?.GetString(KeyAddress), FontSizeType.Large, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            return view;
        }
    }
}
