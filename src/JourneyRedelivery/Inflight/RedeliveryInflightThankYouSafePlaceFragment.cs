/*
 * Shows a safe-place booking on the shared thank-you layout: the title and location always, and
 * the instructions block and address line only when their argument strings are non-blank.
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
    /// The thank-you screen's part for a safe place: where, the instructions given (hidden when
    /// there are none) and the address.
    /// </summary>
    public class RedeliveryInflightThankYouSafePlaceFragment : AndroidX.Fragment.App.Fragment
    {
        public const string KeyTitle = "key_title";
        public const string KeyLocation = "key_location";
        public const string KeyInstructionsTitle = "key_instructions_title";
        public const string KeyInstructionsMessage = "key_instructions_message";
        public const string KeyAddress = "key_address";

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_redelivery_inflight_thank_you, container, false);
            FontHelper.SetStyle(view.Context, view.FindViewById<TextviewPrimary>(Resource.Id.tv_thank_you_title), Arguments?.GetString(KeyTitle), FontSizeType.Medium, FontFaceType.Regular, ColorHelper.RMGreyHex404044);
            FontHelper.SetStyle(view.Context, view.FindViewById<TextviewPrimary>(Resource.Id.tv_thank_you_value), Arguments?.GetString(KeyLocation), FontSizeType.Large, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);

            // The instructions block depends only on the message; a title without a message stays
            // hidden.
            string instructions = Arguments?.GetString(KeyInstructionsMessage);
            if (!string.IsNullOrWhiteSpace(instructions))
            {
                view.FindViewById<View>(Resource.Id.ll_thank_you_instructions).Visibility = ViewStates.Visible;
                FontHelper.SetStyle(view.Context, view.FindViewById<TextviewPrimary>(Resource.Id.tv_thank_you_instructions_title), Arguments?.GetString(KeyInstructionsTitle), FontSizeType.Medium, FontFaceType.Regular, ColorHelper.RMGreyHex404044);
                FontHelper.SetStyle(view.Context, view.FindViewById<TextviewPrimary>(Resource.Id.tv_thank_you_instructions_message), instructions, FontSizeType.Medium, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            }

            // Uses the same address view that the office fragment uses for distance, and keeps it
            // at the layout's visibility when the address is blank.
            string address = Arguments?.GetString(KeyAddress);
            if (!string.IsNullOrWhiteSpace(address))
            {
                var addressView = view.FindViewById<TextviewPrimary>(Resource.Id.tv_thank_you_address);
                addressView.Visibility = ViewStates.Visible;
                FontHelper.SetStyle(view.Context, addressView, address, FontSizeType.Medium, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            }
            return view;
        }
    }
}
