/*
 * Keeps the views of one past order and gives its five text fields a fixed font size, weight and
 * colour once, at creation, so binding only needs to set text. The styling goes through FontHelper
 * with the row's own context. The buttons, mail icon, arrow and button container are left as they
 * are in the layout for an adapter to fill, show or hide. Because styles are applied only here,
 * any per-item style change made on bind stays on the view when the holder is reused.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.RecycleView.ViewHolder
{
    /// <summary>
    /// An order of the purchase history: date, reference, price, item count and e-mail (the part
    /// that opens the details), and up to four links in two pairs.
    /// </summary>
    public class OrderHistoryViewHolder : RecyclerView.ViewHolder
    {
        public LinearLayout order_history_results { get; }
        public TextviewPrimary TransactionDate { get; }
        public TextviewPrimary ReferenceNumber { get; }
        public TextviewPrimary Total { get; }
        public TextviewPrimary ItemsCount { get; }
        public TextviewPrimary Email { get; }
        public ImageView Mail { get; }
        public ImageView RightArrow { get; }
        /// <summary>
        /// Holds Button1 to Button4, so all four links can be shown or hidden together.
        /// </summary>
        public LinearLayout Ll_buttons_history { get; }
        public TextviewPrimary Button1 { get; }
        public TextviewPrimary Button2 { get; }
        public TextviewPrimary Button3 { get; }
        public TextviewPrimary Button4 { get; }

        public OrderHistoryViewHolder(View itemView) : base(itemView)
        {
            order_history_results = itemView.FindViewById<LinearLayout>(Resource.Id.order_history_results);
            TransactionDate = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_transaction_date);
            ReferenceNumber = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_reference_number);
            Total = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_total);
            ItemsCount = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_items_count);
            Email = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_email);
            Mail = itemView.FindViewById<ImageView>(Resource.Id.iv_mail);
            RightArrow = itemView.FindViewById<ImageView>(Resource.Id.iv_right_arrow);
            Ll_buttons_history = itemView.FindViewById<LinearLayout>(Resource.Id.ll_buttons_history);
            Button1 = itemView.FindViewById<TextviewPrimary>(Resource.Id.button_1);
            Button2 = itemView.FindViewById<TextviewPrimary>(Resource.Id.button_2);
            Button3 = itemView.FindViewById<TextviewPrimary>(Resource.Id.button_3);
            Button4 = itemView.FindViewById<TextviewPrimary>(Resource.Id.button_4);

            // Context of the inflated row, shared by the five SetStyle calls below.
            var context = itemView.Context;
            // Each call passes string.Empty as the text argument, because the bound order supplies
            // the real values later.
            FontHelper.SetStyle(context, TransactionDate, string.Empty, FontSizeType.Font14, FontFaceType.Regular, ColorHelper.RMGreyHex404044);
            // The reference number is the only field set to 16 and bold; the others are 14
            // regular.
            FontHelper.SetStyle(context, ReferenceNumber, string.Empty, FontSizeType.Font16, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(context, Total, string.Empty, FontSizeType.Font14, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(context, ItemsCount, string.Empty, FontSizeType.Font14, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            // The date and the e-mail share the grey colour, while reference, total and item count
            // use the dark colour.
            FontHelper.SetStyle(context, Email, string.Empty, FontSizeType.Font14, FontFaceType.Regular, ColorHelper.RMGreyHex404044);
        }
    }
}
