/*
 * Builds a bottom sheet with a title, a message and a close button. The text comes from the
 * hosting activity when it implements IBottomSheetDialogContent and has set BottomSheetInfoData.
 * Otherwise each field falls back separately to the first or second class item strings.
 */
using Android.OS;
using Android.Views;
using Google.Android.Material.BottomSheet;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.JourneyTrackAnItem
{
    /// <summary>
    /// Sheet with more information about an item's service: what the host screen provides
    /// (IBottomSheetDialogContent), else why a first or second class item has no tracking.
    /// </summary>
    public class DeliveryInfoFragment : BottomSheetDialogFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_delivery_info, container, false);
            // The cast yields null for any other host, and content is null until the host sets it;
            // both cases lead to the fallback texts. A non-null content with a null Title still
            // falls back for the title alone.
            var content = (Activity as IBottomSheetDialogContent)?.BottomSheetInfoData;
            FontHelper.SetStyle(view.Context, view.FindViewById<TextviewPrimary>(Resource.Id.tv_title), content?.Title ?? StringResource.first_or_second_class_item, FontSizeType.Large_Twenty_Four, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(view.Context, view.FindViewById<TextviewPrimary>(Resource.Id.tv_message), content?.Message ?? StringResource.this_is_a_first_or_second_class_, FontSizeType.Regular_Sixteen, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            var close = view.FindViewById<ButtonNoBackground>(Resource.Id.btn_close);
            close.Text = StringResource.close;
            close.Click += (sender, e) => Dismiss();
            return view;
        }
    }
}
