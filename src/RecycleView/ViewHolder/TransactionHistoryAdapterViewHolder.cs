/*
 * Holds one card of a transaction history list. The constructor finds its views by resource ID
 * into read-only properties, applies fixed fonts, sizes and colours to most text views through
 * FontHelper, and sends taps on the root layout to the keyboard handler. Styling happens once per
 * holder, so a bind that changes a style leaves that style on the holder for the next card it
 * shows.
 */
using System;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.RecycleView.ViewHolder
{
    /// <summary>
    /// A card of the order details: a shipment, collection or stamp upgrade with its price,
    /// addresses, status lines and links in two columns. A tap on the card closes the keyboard.
    /// </summary>
    public class TransactionHistoryAdapterViewHolder : RecyclerView.ViewHolder
    {
        public LinearLayout ll_root { get; }
        public LinearLayout ll_to { get; }
        public LinearLayout ll_status { get; }
        public LinearLayout ll_collection_status { get; }
        public LinearLayout ll_tracking_number { get; }
        public LinearLayout ll_supplementary_charge { get; }
        /// <summary>
        /// The two button stacks form the card's left and right columns; nothing is added to them
        /// in this constructor.
        /// </summary>
        public LinearLayout ll_buttons_left_stack { get; }
        public LinearLayout ll_buttons_right_stack { get; }
        public TextviewPrimary tv_Title { get; }
        public TextviewPrimary tv_Subtitle { get; }
        public TextviewPrimary tv_Collection_Title { get; }
        public TextviewPrimary tv_price { get; }
        public TextviewPrimary tv_info_1 { get; }
        public TextviewPrimary tv_info_2 { get; }
        public TextviewPrimary tv_info_3 { get; }
        public TextviewPrimary tv_to { get; }
        public TextviewPrimary tv_to_address { get; }
        public TextviewPrimary tv_from_address { get; }
        public TextviewPrimary tv_status { get; }
        public TextviewPrimary tv_collection_status { get; }
        public TextviewPrimary tv_tracking_number { get; }
        public TextviewPrimary tv_supplementary_charge { get; }

        /// <summary>
        /// activity is the context handed to FontHelper for every style call, and
        /// hideKeyboardHandler may be null.
        /// </summary>
        public TransactionHistoryAdapterViewHolder(View itemView, EventHandler hideKeyboardHandler, Activity activity) : base(itemView)
        {
            ll_root = itemView.FindViewById<LinearLayout>(Resource.Id.ll_root);
            ll_to = itemView.FindViewById<LinearLayout>(Resource.Id.ll_to);
            ll_status = itemView.FindViewById<LinearLayout>(Resource.Id.ll_status);
            ll_collection_status = itemView.FindViewById<LinearLayout>(Resource.Id.ll_collection_status);
            ll_tracking_number = itemView.FindViewById<LinearLayout>(Resource.Id.ll_tracking_number);
            ll_supplementary_charge = itemView.FindViewById<LinearLayout>(Resource.Id.ll_supplementary_charge);
            ll_buttons_left_stack = itemView.FindViewById<LinearLayout>(Resource.Id.ll_buttons_left_stack);
            ll_buttons_right_stack = itemView.FindViewById<LinearLayout>(Resource.Id.ll_buttons_right_stack);
            tv_Title = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_Title);
            tv_Subtitle = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_Subtitle);
            tv_Collection_Title = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_Collection_Title);
            tv_price = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_price);
            tv_info_1 = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_info_1);
            tv_info_2 = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_info_2);
            tv_info_3 = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_info_3);
            tv_to = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_to);
            tv_to_address = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_to_address);
            tv_from_address = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_from_address);
            tv_status = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_status);
            tv_collection_status = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_collection_status);
            tv_tracking_number = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_tracking_number);
            tv_supplementary_charge = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_supplementary_charge);

            // Both titles and the price get 16 bold black and the subtitle gets 14 regular grey;
            // only tv_to is given a text of its own, StringResource.to, while the others are
            // passed an empty string.
            FontHelper.SetStyle(activity, tv_Title, string.Empty, FontSizeType.Font16, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(activity, tv_Collection_Title, string.Empty, FontSizeType.Font16, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(activity, tv_Subtitle, string.Empty, FontSizeType.Font14, FontFaceType.Regular, ColorHelper.RMGreyHex404044);
            FontHelper.SetStyle(activity, tv_price, string.Empty, FontSizeType.Font16, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            // tv_to matches the address lines in size, 14, but is bold, which sets the label apart
            // from the address beside it.
            FontHelper.SetStyle(activity, tv_to, StringResource.to, FontSizeType.Font14, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            // The seven detail and address views share one style, 14 regular black; tv_status and
            // tv_collection_status are in no call here and get no style from this constructor.
            foreach (var text in new[] { tv_info_1, tv_info_2, tv_info_3, tv_to_address, tv_from_address, tv_tracking_number, tv_supplementary_charge })
            {
                FontHelper.SetStyle(activity, text, string.Empty, FontSizeType.Font14, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            }

            // Only the root layout carries the click; the handler is captured at construction, and
            // a null handler leaves taps with no effect.
            ll_root.Click += (sender, e) => hideKeyboardHandler?.Invoke(sender, e);
        }
    }
}
