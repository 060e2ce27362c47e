/*
 * Keeps the views of one saved receipt and applies fixed text styles to its name and date once, at
 * creation. The two root layouts are exposed for the tap that opens the receipt, since this class
 * attaches no handler itself.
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
    /// A saved paper receipt: its name and the date it was added; a tap opens it.
    /// </summary>
    public class PostageReceiptsViewHolder : RecyclerView.ViewHolder
    {
        public LinearLayout LinearLayoutRoot { get; }
        public LinearLayout LinearLayoutPaperReceiptsResultsRoot { get; }
        public TextviewPrimary TextviewName { get; }
        public TextviewPrimary TextviewDateAdded { get; }

        public PostageReceiptsViewHolder(View itemView) : base(itemView)
        {
            LinearLayoutRoot = itemView.FindViewById<LinearLayout>(Resource.Id.ll_postage_receipt_root);
            LinearLayoutPaperReceiptsResultsRoot = itemView.FindViewById<LinearLayout>(Resource.Id.ll_paper_receipts_results_root);
            TextviewName = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_receipt_name);
            TextviewDateAdded = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_receipt_date_added);
            // Name 16 medium dark, date 14 regular grey. These styles are never applied again on
            // bind, so they last across recycling.
            FontHelper.SetStyle(itemView.Context, TextviewName, string.Empty, FontSizeType.Font16, FontFaceType.Medium, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(itemView.Context, TextviewDateAdded, string.Empty, FontSizeType.Font14, FontFaceType.Regular, ColorHelper.RMGreyHex404044);
        }
    }
}
