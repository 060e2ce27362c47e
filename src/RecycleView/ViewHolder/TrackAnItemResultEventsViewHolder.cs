/*
 * Holds one event row of a tracking timeline. The constructor looks up its views by resource ID
 * into read-only properties for the adapter to fill, and sends taps on the row's root layout to a
 * handler passed in by the adapter.
 */
using System;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.CustomWidgets;

namespace SelveTor.Droid.RecycleView.ViewHolder
{
    /// <summary>
    /// One event of a tracking result on the timeline; tapping it opens its details.
    /// </summary>
    public class TrackAnItemResultEventsViewHolder : RecyclerView.ViewHolder
    {
        public LinearLayout ll_root { get; }
        public LinearLayout linear_layout_right { get; }
        public LinearLayout ll_secondarylabels { get; }
        public ImageView iv_down_arrow { get; }
        public ImageView iv_status_image { get; }
        public TextviewPrimary tv_event_name { get; }
        public TextviewPrimary tv_event_date_time { get; }
        public TextviewPrimary tv_location { get; }
        public View top_line { get; }
        public View bottom_line { get; }
        public View divider_line { get; }

        public TrackAnItemResultEventsViewHolder(View itemView, EventHandler hideKeyboardHandler, Activity activity) : base(itemView)
        {
            ll_root = itemView.FindViewById<LinearLayout>(Resource.Id.ll_root);
            linear_layout_right = itemView.FindViewById<LinearLayout>(Resource.Id.linear_layout_right);
            ll_secondarylabels = itemView.FindViewById<LinearLayout>(Resource.Id.ll_secondarylabels);
            iv_down_arrow = itemView.FindViewById<ImageView>(Resource.Id.iv_down_arrow);
            iv_status_image = itemView.FindViewById<ImageView>(Resource.Id.iv_status_image);
            tv_event_name = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_event_name);
            tv_event_date_time = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_event_date_time);
            tv_location = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_location);
            // The three lines are plain View and take only visibility or layout changes; a
            // recycled holder keeps whatever visibility the previous bind left on them.
            top_line = itemView.FindViewById(Resource.Id.top_line);
            bottom_line = itemView.FindViewById(Resource.Id.bottom_line);
            divider_line = itemView.FindViewById(Resource.Id.divider_line);
            // The handler is captured once here; the null-conditional call turns taps into no-ops
            // when the handler is null rather than throwing, and sender is the root layout.
            ll_root.Click += (sender, e) => hideKeyboardHandler?.Invoke(sender, e);
        }
    }
}
