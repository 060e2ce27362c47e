/*
 * Holds the views of one selectable video card as public fields, not properties, so code holding
 * the holder can replace them as well as read them. The radio row and the thumbnail frame are
 * separate views, so taps on each have to be wired outside this class. Nothing here listens for
 * input or keeps which video is chosen.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.CustomWidgets;

namespace SelveTor.Droid.RecycleView.ViewHolder
{
    /// <summary>
    /// A video a sender can choose: a radio row with its title, and its thumbnail with a play
    /// icon.
    /// </summary>
    public class PB2AddAVideoViewHolder : RecyclerView.ViewHolder
    {
        public LinearLayout ll_card;
        public LinearLayout ll_inner_card;
        public LinearLayout ll_add_video_radio_select;
        public RadioButton rb_add_a_video;
        public FrameLayout fl_play_thumbnail_select;
        public ImageView iv_thumbnail;
        public ImageView iv_play;
        public TextviewPrimary tv_video_description;

        public PB2AddAVideoViewHolder(View itemView) : base(itemView)
        {
            ll_card = itemView.FindViewById<LinearLayout>(Resource.Id.ll_card);
            ll_inner_card = itemView.FindViewById<LinearLayout>(Resource.Id.ll_inner_card);
            ll_add_video_radio_select = itemView.FindViewById<LinearLayout>(Resource.Id.ll_add_video_radio_select);
            // The radio button keeps its checked state when the holder is recycled, so the adapter
            // must set it for every item bound.
            rb_add_a_video = itemView.FindViewById<RadioButton>(Resource.Id.rb_add_a_video);
            fl_play_thumbnail_select = itemView.FindViewById<FrameLayout>(Resource.Id.fl_play_thumbnail_select);
            iv_thumbnail = itemView.FindViewById<ImageView>(Resource.Id.iv_thumbnail);
            iv_play = itemView.FindViewById<ImageView>(Resource.Id.iv_play);
            tv_video_description = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_video_description);
        }
    }
}
