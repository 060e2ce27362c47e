using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace SelveTor.Droid.RecycleView.ViewHolder
{
    /// <summary>
    /// An empty row shown while a list has not loaded yet.
    /// </summary>
    public class BlankViewHolder : RecyclerView.ViewHolder
    {
        public BlankViewHolder(View itemView) : base(itemView)
        {
        }
    }
}
