/*
 * Finds a menu card's views once, so an adapter can style and fill them at bind time. A tap
 * anywhere on the card becomes a call with the card's position. The views are public, writable
 * fields rather than read-only properties.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.CustomWidgets;

namespace SelveTor.Droid.RecycleView.ViewHolder
{
    /// <summary>
    /// A journey menu card: icon on a coloured tile, title and description, under an inner-shadow
    /// frame; a tap reports the card's position.
    /// </summary>
    public class GeneralMenuCardViewHolder : RecyclerView.ViewHolder
    {
        public FrameLayoutInnerShadow fl_innershadow;
        public LinearLayout ll_card;
        public LinearLayout ll_icon;
        public ImageView iv_icon;
        public TextviewPrimary tv_title;
        public TextviewPrimary tv_subtitle;

        public GeneralMenuCardViewHolder(View itemView, Action<int> onClick) : base(itemView)
        {
            fl_innershadow = itemView.FindViewById<FrameLayoutInnerShadow>(Resource.Id.fl_innershadow);
            ll_card = itemView.FindViewById<LinearLayout>(Resource.Id.ll_card);
            ll_icon = itemView.FindViewById<LinearLayout>(Resource.Id.ll_icon);
            iv_icon = itemView.FindViewById<ImageView>(Resource.Id.iv_icon);
            tv_title = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_title);
            tv_subtitle = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_subtitle);
            // The position is read at tap time rather than at creation, so it stays correct after
            // recycling. It can be -1 while the item is being removed, and onClick receives it
            // unfiltered.
            itemView.Click += (s, e) => onClick?.Invoke(BindingAdapterPosition);
        }
    }
}
