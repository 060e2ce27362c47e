/*
 * Keeps the views of one delivery preference row and reports taps as the row's adapter position,
 * but only when given a handler.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.CustomWidgets;

namespace SelveTor.Droid.RecycleView.ViewHolder
{
    /// <summary>
    /// A delivery preference row; rows that cannot be chosen are made without onClick.
    /// </summary>
    public class MyAccountDeliveryPreferencesViewHolder : RecyclerView.ViewHolder
    {
        public ImageView iv_delivery_preference { get; }
        public ImageView iv_arrow { get; }
        public TextviewPrimary tv_delivery_preference_title { get; }
        public TextviewPrimary tv_delivery_preference_description { get; }

        public MyAccountDeliveryPreferencesViewHolder(View itemView, Action<int> onClick) : base(itemView)
        {
            iv_delivery_preference = itemView.FindViewById<ImageView>(Resource.Id.iv_delivery_preference);
            iv_arrow = itemView.FindViewById<ImageView>(Resource.Id.iv_arrow);
            tv_delivery_preference_title = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_delivery_preference_title);
            tv_delivery_preference_description = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_delivery_preference_description);
            // Checked once, at creation: a holder built without onClick never gets a tap handler,
            // whatever item it shows after recycling.
            if (onClick != null)
            {
                // Read at tap time, not at creation, so the position matches the item bound now.
                // It is -1 if the holder is detached.
                itemView.Click += (sender, e) => onClick(BindingAdapterPosition);
            }
        }
    }
}
