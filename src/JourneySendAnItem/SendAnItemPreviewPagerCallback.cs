/*
 * Page-change callback that forwards ViewPager2 scroll positions to the preview activity through a
 * weak reference, so the registered callback does not keep the activity alive.
 */
using AndroidX.ViewPager2.Widget;
using System;

namespace SelveTor.Droid.JourneySendAnItem
{
    class SendAnItemPreviewPagerCallback : ViewPager2.OnPageChangeCallback
    {
        private WeakReference<SendAnItemPreviewActivity> _parentReference;

        public SendAnItemPreviewActivity Parent
        {
            get
            {
                if (_parentReference != null && _parentReference.TryGetTarget(out var parent))
                {
                    return parent;
                }

                return null;
            }

            set
            {
                _parentReference = new WeakReference<SendAnItemPreviewActivity>(value);
            }
        }

        public SendAnItemPreviewPagerCallback(SendAnItemPreviewActivity sendAnItemPreviewActivity)
        {
            Parent = sendAnItemPreviewActivity;
        }

        public override void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            base.OnPageScrolled(position, positionOffset, positionOffsetPixels);

            // Called repeatedly during a swipe with the index of the first visible page; once the
            // activity has been collected, Parent is null and the call is skipped.
            Parent?.UpdatePageControl(position);
        }
    }
}
