using System.Collections.Generic;
using Android.App;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Models;
using Library.SelveTor.Shared.Tealium;

namespace SelveTor.Droid.HelperGeneral
{
    /// <summary>
    /// The guest modal's pages do not loop; each swipe that settles on a page is tracked with the
    /// page's title and index.
    /// </summary>
    public class GuestModalCarouselOnScrollListener : RecyclerView.OnScrollListener
    {
        private readonly List<OnboardingModel> items;

        public GuestModalCarouselOnScrollListener(List<OnboardingModel> items)
        {
            this.items = items;
        }

        public override void OnScrollStateChanged(RecyclerView recyclerView, int newState)
        {
            base.OnScrollStateChanged(recyclerView, newState);
            int position = (recyclerView.GetLayoutManager() as LinearLayoutManager)?.FindFirstVisibleItemPosition() ?? -1;
            if (newState == RecyclerView.ScrollStateIdle && position >= 0 && position < items.Count)
            {
                TealiumHelper.TrackEvent(Application.Context as Application, TealiumViewType.Home.CarouselSwipeEvent(items[position].Title ?? string.Empty, $"_{position}"));
            }
        }
    }
}
