/*
 * Forwards ViewPager2 movement: scroll positions go to the dialog's page dots, and each selected
 * page is recorded as a swipe event with its index.
 */
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Widget;

namespace SelveTor.Droid.Dialogs
{
    internal class QRCodePagerCallback : ViewPager2.OnPageChangeCallback
    {
        private readonly QRCodeCarouselDialog qRCodeCarouselDialog;

        public QRCodePagerCallback(QRCodeCarouselDialog qRCodeCarouselDialog)
        {
            this.qRCodeCarouselDialog = qRCodeCarouselDialog;
        }

        /// <summary>
        /// During a drag the position is the first page on screen, so the dots follow the pager as
        /// it moves and not only after it settles.
        /// </summary>
        public override void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            base.OnPageScrolled(position, positionOffset, positionOffsetPixels);
            qRCodeCarouselDialog?.UpdatePageControl(position);
        }

        /// <summary>
        /// The cast expects the application context to be App; the event carries the newly selected
        /// index.
        /// </summary>
        public override void OnPageSelected(int position)
        {
            (Android.App.Application.Context as App).TrackEvent(Library.SelveTor.Portable.Tealium.TealiumViewType.PurchaseHistoryViewQrCodeDialog.CarouselSwipeEvent(position));
        }
    }
}
