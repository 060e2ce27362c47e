/*
 * Keeps the views of one service row and styles its title and description once, through the
 * SetStyle extension called on the given Activity. The activity is used only in the constructor;
 * the holder keeps no reference to it afterwards.
 */
using Android.App;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.RecycleView.ViewHolder
{
    /// <summary>
    /// A row of the other services list: a title and a description on a shadowed card.
    /// </summary>
    public class OtherServicesRowViewHolder : RecyclerView.ViewHolder
    {
        public FrameLayoutInnerShadow fl_innershadow { get; }
        /// <summary>
        /// Fully qualified because this file does not import Android.Widget.
        /// </summary>
        public Android.Widget.LinearLayout ll_RowClick { get; }
        public TextviewPrimary serviceTitle { get; }
        public TextviewPrimary serviceDescription { get; }

        public OtherServicesRowViewHolder(View itemView, Activity activity) : base(itemView)
        {
            fl_innershadow = itemView.FindViewById<FrameLayoutInnerShadow>(Resource.Id.fl_innershadow);
            ll_RowClick = itemView.FindViewById<Android.Widget.LinearLayout>(Resource.Id.ll_RowClick);
            serviceTitle = itemView.FindViewById<TextviewPrimary>(Resource.Id.serviceTitle);
            serviceDescription = itemView.FindViewById<TextviewPrimary>(Resource.Id.serviceDescription);
            // Title 16 medium dark, description 14 regular grey; empty text is passed because the
            // bound item supplies the words.
            activity.SetStyle(serviceTitle, string.Empty, FontSizeType.Font16, FontFaceType.Medium, ColorHelper.BlackHex2A2A2D);
            activity.SetStyle(serviceDescription, string.Empty, FontSizeType.Font14, FontFaceType.Regular, ColorHelper.RMGreyHex333333);
        }
    }
}
