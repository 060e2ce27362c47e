using Android.App;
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
    /// The only row of a history with nothing in it: a picture and a message the adapter sets.
    /// </summary>
    public class EmptyEpopViewHolder : RecyclerView.ViewHolder
    {
        public ImageView iv_empty { get; }
        public TextviewPrimary tv_message { get; }

        public EmptyEpopViewHolder(View itemView, Activity activity) : base(itemView)
        {
            iv_empty = itemView.FindViewById<ImageView>(Resource.Id.iv_empty);
            tv_message = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_message);
            FontHelper.SetStyle(activity, tv_message, string.Empty, FontSizeType.Font16, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
        }
    }
}
