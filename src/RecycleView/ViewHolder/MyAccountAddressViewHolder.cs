/*
 * Keeps the seven text views of one saved address and reports taps as an adapter position. The
 * click handler is attached once and reads BindingAdapterPosition only when tapped, so it follows
 * the row after items move.
 */
using System;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.CustomWidgets;

namespace SelveTor.Droid.RecycleView.ViewHolder
{
    /// <summary>
    /// One of the user's addresses; a tap passes the row's position to onClick.
    /// </summary>
    public class MyAccountAddressViewHolder : RecyclerView.ViewHolder
    {
        public TextviewPrimary tv_flat_name { get; }
        public TextviewPrimary tv_street { get; }
        public TextviewPrimary tv_property_name { get; }
        public TextviewPrimary tv_city { get; }
        public TextviewPrimary tv_county { get; }
        public TextviewPrimary tv_country { get; }
        public TextviewPrimary tv_postcode { get; }

        public MyAccountAddressViewHolder(View itemView, Action<int> onClick) : base(itemView)
        {
            tv_flat_name = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_flat_name);
            tv_street = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_street);
            tv_property_name = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_property_name);
            tv_city = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_city);
            tv_county = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_county);
            tv_country = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_country);
            tv_postcode = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_postcode);
            // A null onClick makes taps do nothing. The position passed is -1
            // (RecyclerView.NoPosition) when the holder is no longer bound, and it is passed on
            // unchanged.
            itemView.Click += (sender, e) => onClick?.Invoke(BindingAdapterPosition);
        }
    }
}
