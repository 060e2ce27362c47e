using System;
using Android.App;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace SelveTor.Droid.RecycleView.ViewHolder
{
    /// <summary>
    /// The row shown while a list loads; tapping it closes the keyboard.
    /// </summary>
    public class LoadingSpinnerViewHolder : RecyclerView.ViewHolder
    {
        public LoadingSpinnerViewHolder(View itemView, EventHandler hideKeyboardHandler, Activity activity) : base(itemView)
        {
            itemView.Click += (sender, e) => hideKeyboardHandler?.Invoke(sender, e);
        }
    }
}
