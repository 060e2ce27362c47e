/*
 * Keeps the views of one nearby location so an adapter can fill icon, name, address, opening text,
 * time and distance on each bind without searching again. No handler is attached here; any tap on
 * ll_row is wired outside this class. Every property is set once and never reassigned, so a
 * recycled holder always points at the same views.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.CustomWidgets;

namespace SelveTor.Droid.RecycleView.ViewHolder
{
    /// <summary>
    /// A location of the services near you list: icon, name, address, opening message, time and
    /// distance.
    /// </summary>
    public class ServicesNearYouViewHolder : RecyclerView.ViewHolder
    {
        public LinearLayout ll_row { get; }
        public ImageView iv_icon { get; }
        public TextviewPrimary tv_name { get; }
        public TextviewPrimary tv_address { get; }
        public TextviewPrimary tv_opening { get; }
        public TextviewPrimary tv_time { get; }
        public TextviewPrimary tv_distance { get; }

        public ServicesNearYouViewHolder(View itemView) : base(itemView)
        {
            // A missing id gives null, so the row layout must contain all seven.
            ll_row = itemView.FindViewById<LinearLayout>(Resource.Id.ll_row);
            iv_icon = itemView.FindViewById<ImageView>(Resource.Id.iv_icon);
            tv_name = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_name);
            tv_address = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_address);
            tv_opening = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_opening);
            tv_time = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_time);
            tv_distance = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_distance);
        }
    }
}
