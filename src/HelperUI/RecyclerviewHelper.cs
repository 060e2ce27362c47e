/*
 * Finds a row's adapter position and smooth-scrolls a vertical list so that a chosen item ends up
 * centred. ScrollToCenter starts a CenterLinearSmoothScroller. When the target view is laid out,
 * the scroller measures its offset from the list centre and moves by that amount with a
 * decelerating animation.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace SelveTor.Droid.HelperUI
{
    internal static class RecyclerviewHelper
    {
        internal class CenterLinearSmoothScroller : LinearSmoothScroller
        {
            readonly LinearLayoutManager _layoutManager;

            public CenterLinearSmoothScroller(Context context, LinearLayoutManager layoutManager) : base(context)
            {
                _layoutManager = layoutManager;
            }

            /// <summary>
            /// Replaces the base class's snapping with a centring scroll. A positive distance means
            /// the item's centre is below the list centre. When the computed time is not positive,
            /// the action is left unchanged.
            /// </summary>
            protected override void OnTargetFound(View targetView, RecyclerView.State state, Action action)
            {
                var distanceToCenter = DistanceToCenter(_layoutManager, targetView, OrientationHelper.CreateVerticalHelper(_layoutManager));
                var time = CalculateTimeForDeceleration(distanceToCenter);
                if (time > 0)
                {
                    action.Update(0, distanceToCenter, time, new Android.Views.Animations.DecelerateInterpolator());
                }
            }

            /// <summary>
            /// Compares the item's centre with the list's centre, using the vertical helper only.
            /// Example: an item starting at 500 with height 200 has its centre at 600; with start
            /// padding 0 and total space 800 the list centre is 400, so the list scrolls 200.
            /// Without padding clipping, half of End is used as the centre.
            /// </summary>
            int DistanceToCenter(LinearLayoutManager layoutManager, View targetView, OrientationHelper helper)
            {
                int downStartDistance = helper.GetDecoratedStart(targetView) + (helper.GetDecoratedMeasurement(targetView) / 2);
                int startAfterPadding;
                if (layoutManager.ClipToPadding)
                {
                    startAfterPadding = helper.StartAfterPadding + (helper.TotalSpace / 2);
                }
                else
                {
                    startAfterPadding = helper.End / 2;
                }
                return downStartDistance - startAfterPadding;
            }

        }

        /// <summary>
        /// Returns null when the view is not a direct child of a RecyclerView. Otherwise the
        /// RecyclerView's own result is returned, which can be -1 when the view has no position.
        /// </summary>
        public static int? GetAdapterPosition(this View inflatedView)
        {
            if (inflatedView?.Parent is RecyclerView parentRecycler)
            {
                return parentRecycler.GetChildAdapterPosition(inflatedView);
            }
            return null;
        }

        /// <summary>
        /// Does nothing when layoutManager is null, and the list must use that same manager for the
        /// scroll to take effect.
        /// </summary>
        public static void ScrollToCenter(int position, RecyclerView mRecyclerView, LinearLayoutManager layoutManager)
        {
            if (layoutManager != null)
            {
                var smoothScroller = new CenterLinearSmoothScroller(mRecyclerView.Context, layoutManager);
                if (smoothScroller != null)
                {
                    smoothScroller.TargetPosition = position;
                    layoutManager.StartSmoothScroll(smoothScroller);
                }
            }
        }
    }
}
