/*
 * Forwards ViewPager2's selected page position to a supplied action, letting a caller follow the
 * carousel's current card.
 */
using System;
using AndroidX.ViewPager2.Widget;

namespace SelveTor.Droid.HelperGeneral
{
    /// <summary>
    /// Reports the carousel page that became current.
    /// </summary>
    public class CarouselOnCardPositionChangeCallback : ViewPager2.OnPageChangeCallback
    {
        private readonly Action<int> positionChanged;

        public CarouselOnCardPositionChangeCallback(Action<int> positionChanged)
        {
            this.positionChanged = positionChanged;
        }

        public override void OnPageSelected(int position)
        {
            base.OnPageSelected(position);
            // A null action is allowed; the position is then dropped.
            positionChanged?.Invoke(position);
        }
    }
}
