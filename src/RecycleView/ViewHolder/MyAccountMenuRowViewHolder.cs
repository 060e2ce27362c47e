using System;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.CustomWidgets;

namespace SelveTor.Droid.RecycleView.ViewHolder
{
    /// <summary>
    /// A row of the account menu: icon, title and arrow; a tap passes the row's position to onClick.
    /// </summary>
    public class MyAccountMenuRowViewHolder : RecyclerView.ViewHolder
    {
        public TextviewPrimary Title { get; }
        public ImageView imageArrow { get; }
        public ImageView imageIcon { get; }

        public MyAccountMenuRowViewHolder(View itemView, Action<int> onClick) : base(itemView)
        {
            Title = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_menu_title);
            imageArrow = itemView.FindViewById<ImageView>(Resource.Id.iv_menu_arrow);
            imageIcon = itemView.FindViewById<ImageView>(Resource.Id.iv_menu_icon);
            itemView.Click += (sender, e) => onClick?.Invoke(BindingAdapterPosition);
        }
    }
}
