/*
 * Makes a horizontal advert carousel wrap around by jumping the RecyclerView to the other end when
 * the user scrolls past either end.
 */
using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Models.WebService.AppConfig;

namespace SelveTor.Droid.HelperGeneral
{
    public class CarouselOnScrollListener: RecyclerView.OnScrollListener
    {
        private List<Advert> items;

        public CarouselOnScrollListener(List<Advert> items)
        {
            this.items = items;
        }

        /// <summary>
        /// With 5 items, scrolling right (dx &gt; 0) while item 4 is the first visible jumps to
        /// item 1. Scrolling left while item 0 is the last visible jumps to item 3. With a layout
        /// manager that is not a LinearLayoutManager, both positions are null and nothing happens.
        /// </summary>
        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            base.OnScrolled(recyclerView, dx, dy);

            LinearLayoutManager? layoutManager = recyclerView.GetLayoutManager() as LinearLayoutManager;
            int? currentPosition = layoutManager?.FindFirstVisibleItemPosition();
            int? lastPosition = layoutManager?.FindLastVisibleItemPosition();

            if (currentPosition == items.Count - 1 && dx > 0)
            {
                recyclerView?.ScrollToPosition(1);
            }
            else if (lastPosition == 0 && dx < 0)
            {
                recyclerView?.ScrollToPosition(items.Count - 2);
            }
        }
    }
}
