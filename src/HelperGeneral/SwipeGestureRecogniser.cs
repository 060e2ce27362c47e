/*
 * Receives a GestureDetector's callbacks and forwards them to one ISwipeGestureRecogniser: a
 * lifted single tap becomes OnSingleTapUp, and a fling becomes at most one of the four swipe
 * calls. OnDown claims every gesture so the detector goes on to report the tap or fling.
 */
using System;
using Android.Views;

namespace SelveTor.Droid.HelperGeneral
{
    /// <summary>
    /// Turns gestures into taps and swipes in the four directions; a fling counts as a swipe along
    /// its longer axis once it travels far enough and fast enough.
    /// </summary>
    public class SwipeGestureRecogniser : GestureDetector.SimpleOnGestureListener
    {
        public interface ISwipeGestureRecogniser
        {
            void OnSingleTapUp();
            void OnSwipeUp();
            void OnSwipeDown();
            void OnSwipeLeft();
            void OnSwipeRight();
        }

        /// <summary>
        /// Both limits are compared with absolute values: distance in pixels between the fling's
        /// first and last points, and velocity as the detector reports it, in pixels per second.
        /// </summary>
        private const int SwipeDistanceThreshold = 100;
        private const int SwipeVelocityThreshold = 100;
        private readonly ISwipeGestureRecogniser listener;

        public SwipeGestureRecogniser(ISwipeGestureRecogniser listener)
        {
            this.listener = listener;
        }

        public override bool OnDown(MotionEvent e)
        {
            return true;
        }

        public override bool OnSingleTapUp(MotionEvent e)
        {
            listener?.OnSingleTapUp();
            return true;
        }

        public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            // Without both the first and the last event there is no distance to measure, so the
            // fling is left unhandled.
            if (e1 == null || e2 == null)
                return false;

            float diffX = e2.GetX() - e1.GetX();
            float diffY = e2.GetY() - e1.GetY();

            // The longer axis decides, and an exact diagonal goes to the vertical branch. E.g.
            // diffX = -150, diffY = 40, velocityX = -900: horizontal, past both limits, negative,
            // so OnSwipeLeft.
            if (Math.Abs(diffX) > Math.Abs(diffY))
            {
                // Below 100 on either measure along the chosen axis the fling is not a swipe; the
                // other axis is not tried.
                if (Math.Abs(diffX) < SwipeDistanceThreshold || Math.Abs(velocityX) < SwipeVelocityThreshold)
                    return false;
                if (diffX > 0)
                    listener?.OnSwipeRight();
                else
                    listener?.OnSwipeLeft();
            }
            else
            {
                if (Math.Abs(diffY) < SwipeDistanceThreshold || Math.Abs(velocityY) < SwipeVelocityThreshold)
                    return false;
                // Screen y grows downward, so a positive diffY is a swipe down.
                if (diffY > 0)
                    listener?.OnSwipeDown();
                else
                    listener?.OnSwipeUp();
            }

            // A swipe is reported as handled even with a null listener.
            return true;
        }
    }
}
