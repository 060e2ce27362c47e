/*
 * Holds the views of one home menu card, looked up once when the row's view is created so an
 * adapter can fill them on each bind without repeated searches. The class has no behaviour of its
 * own. Every property is read-only and set only in the constructor, so a recycled holder always
 * points at the same views, and the adapter decides what they show.
 */
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.CustomWidgets;

namespace SelveTor.Droid.RecycleView.ViewHolder
{
    /// <summary>
    /// A card of the home menus: icon, title, description, the count of new items and an arrow.
    /// </summary>
    public class MainMenuCardViewHolder : RecyclerView.ViewHolder
    {
        public CardView Card { get; }
        public FrameLayoutInnerShadow fl_innershadow { get; }
        public LinearLayout card_container { get; }
        public ImageView CardIcon { get; }
        public TextView Title { get; }
        public TextView Description { get; }
        public LinearLayout ll_notification { get; }
        public TextView NotificationCount { get; }
        public LinearLayout Arrow { get; }
        public ImageView SmallBlackArrow { get; }

        public MainMenuCardViewHolder(View itemView) : base(itemView)
        {
            // FindViewById returns null for an id that is not in the inflated layout, so each
            // property depends on the row layout containing these ids.
            Card = itemView.FindViewById<CardView>(Resource.Id.card_view);
            fl_innershadow = itemView.FindViewById<FrameLayoutInnerShadow>(Resource.Id.fl_innershadow);
            card_container = itemView.FindViewById<LinearLayout>(Resource.Id.card_container);
            CardIcon = itemView.FindViewById<ImageView>(Resource.Id.iv_card_icon);
            Title = itemView.FindViewById<TextView>(Resource.Id.tv_card_title);
            Description = itemView.FindViewById<TextView>(Resource.Id.tv_card_description);
            ll_notification = itemView.FindViewById<LinearLayout>(Resource.Id.ll_notification);
            NotificationCount = itemView.FindViewById<TextView>(Resource.Id.tv_notification_count);
            Arrow = itemView.FindViewById<LinearLayout>(Resource.Id.arrow);
            SmallBlackArrow = itemView.FindViewById<ImageView>(Resource.Id.iv_small_black_arrow);
        }
    }
}
