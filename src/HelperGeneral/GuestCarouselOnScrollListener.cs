using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Shared.Models;

namespace SelveTor.Droid.HelperGeneral
{
    /// <summary>
    /// Makes the guest carousel loop like the home one: its list has a copy of the last card in
    /// front and of the first card behind, and reaching a copy jumps to its twin.
    /// </summary>
    public class GuestCarouselOnScrollListener : RecyclerView.OnScrollListener
    {
        private readonly List<OnboardingModel> items;

        public GuestCarouselOnScrollListener(List<OnboardingModel> items)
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
