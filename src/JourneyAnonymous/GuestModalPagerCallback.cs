/*
 * Forwards ViewPager2 scroll progress to an IGuestModalPagerCallback, which in GuestModalActivity
 * updates the dots and buttons.
 */
using AndroidX.ViewPager2.Widget;
using SelveTor.Droid.Interface;

namespace SelveTor.Droid.JourneyAnonymous
{
	internal class GuestModalPagerCallback : ViewPager2.OnPageChangeCallback
	{
		private readonly IGuestModalPagerCallback iGuestModalPagerCallback;

		public GuestModalPagerCallback(IGuestModalPagerCallback iGuestModalPagerCallback)
		{
			this.iGuestModalPagerCallback = iGuestModalPagerCallback;
		}

		public override void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
		{
			base.OnPageScrolled(position, positionOffset, positionOffsetPixels);
			// This runs on every scroll frame, and position is the first visible page. While
			// dragging from page 1 toward 2, the dot stays on 1 until page 2 settles.
			iGuestModalPagerCallback?.UpdatePageControl(position);
		}

		public override void OnPageSelected(int position)
		{
			base.OnPageSelected(position);
		}
	}
}
