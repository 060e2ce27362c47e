using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Models.WebService;

namespace SelveTor.Droid.HelperGeneral
{
    /// <summary>
    /// Makes the promotions sheet loop: its list has a copy of the last promotion in front and of
    /// the first behind, and reaching a copy jumps to its twin.
    /// </summary>
    public class PromotionsOnScrollListener : RecyclerView.OnScrollListener
    {
        private readonly List<Promotion> items;

        public PromotionsOnScrollListener(List<Promotion> items)
        {
            this.items = items;
        }

        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            base.OnScrolled(recyclerView, dx, dy);
            var layoutManager = recyclerView.GetLayoutManager() as LinearLayoutManager;
            if (layoutManager?.FindFirstVisibleItemPosition() == items.Count - 1 && dx > 0)
            {
                recyclerView.ScrollToPosition(1);
            }
            else if (layoutManager?.FindLastVisibleItemPosition() == 0 && dx < 0)
            {
                recyclerView.ScrollToPosition(items.Count - 2);
            }
        }
    }
}
