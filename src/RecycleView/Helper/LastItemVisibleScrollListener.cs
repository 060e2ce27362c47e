using System;
using AndroidX.RecyclerView.Widget;

namespace SelveTor.Droid.RecycleView.Helper
{
    /// <summary>
    /// Raises LastItemVisible each time the list comes to rest with its last row on screen.
    /// </summary>
    public class LastItemVisibleScrollListener : RecyclerView.OnScrollListener
    {
        public event EventHandler LastItemVisible;

        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            base.OnScrolled(recyclerView, dx, dy);
            if (recyclerView.GetLayoutManager() is LinearLayoutManager layoutManager
                && layoutManager.ItemCount > 0
                && layoutManager.FindLastVisibleItemPosition() == layoutManager.ItemCount - 1)
            {
                LastItemVisible?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
