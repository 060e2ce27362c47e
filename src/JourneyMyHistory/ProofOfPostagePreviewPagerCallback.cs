/*
 * Relays ViewPager2 page events to a proof-of-postage preview activity. Scrolling passes the
 * current position to the activity's page control, and selecting a page records an analytics view
 * named by the adapter's entry for that position. The activity is held weakly, so the callback
 * does not keep it alive.
 */
using System;
using Android.App;
using AndroidX.ViewPager2.Widget;
using Library.SelveTor.Shared.Tealium;

namespace SelveTor.Droid.JourneyMyHistory
{
    internal class ProofOfPostagePreviewPagerCallback : ViewPager2.OnPageChangeCallback
    {
        WeakReference<ProofOfPostagePreviewActivity> _parentReference;
        public ProofOfPostagePreviewActivity Parent
        {
            get
            {
                if (_parentReference != null && _parentReference.TryGetTarget(out ProofOfPostagePreviewActivity _parent))
                {
                    return _parent;
                }
                return null;
            }
            set
            {
                // A null value still creates a reference whose TryGetTarget fails, so Parent then
                // reads as null.
                _parentReference = new WeakReference<ProofOfPostagePreviewActivity>(value);
            }
        }

        public ProofOfPostagePreviewPagerCallback(ProofOfPostagePreviewActivity proofOfPostagePreviewActivity) => Parent = proofOfPostagePreviewActivity;

        public override void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            base.OnPageScrolled(position, positionOffset, positionOffsetPixels);

            // During a drag, position is the leftmost visible page, so swiping from 1 to 2 reports
            // 1 until page 2 settles.
            Parent?.UpdatePageControl(position);
        }

        public override void OnPageSelected(int position)
        {
            base.OnPageSelected(position);
            // Guards the index into tealiumViewTypes, so a position outside the array records no
            // view.
            if (position >= 0 && position < ProofOfPostagePreviewAdapter.tealiumViewTypes.Length)
                TealiumHelper.TrackView(Parent?.Application, ProofOfPostagePreviewAdapter.tealiumViewTypes[position], null);
        }
    }
}
