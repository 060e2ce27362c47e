using System;
using Android.Views;

namespace SelveTor.Droid.RecycleView.ViewHolder
{
    /// <summary>
    /// A carousel card that reports a tap with its position in the adapter.
    /// </summary>
    public class CarouselViewHolder : CardViewHolder
    {
        public CarouselViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            itemView.Click += (s, e) => listener?.Invoke(BindingAdapterPosition);
        }
    }
}
