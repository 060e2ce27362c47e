/*
 * Connects ViewPager2 page events to the onboarding screen. Scrolling updates the dots and buttons
 * through UpdatePageControl, and selecting a page reports a page view using the adapter's static
 * tag array.
 */
using AndroidX.ViewPager2.Widget;
using Library.SelveTor.Shared.Tealium;

namespace SelveTor.Droid.JourneyOnboarding;

internal class OnboardingPagerCallback : ViewPager2.OnPageChangeCallback
{
    private readonly OnboardingActivity onboardingActivity;

    public OnboardingPagerCallback(OnboardingActivity onboardingActivity)
    {
        this.onboardingActivity = onboardingActivity;
    }

    public override void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
    {
        base.OnPageScrolled(position, positionOffset, positionOffsetPixels);
        // This fires repeatedly while dragging and reports the leftmost visible page. For example,
        // dragging from page 2 to page 3 keeps reporting 2 until page 3 settles.
        onboardingActivity?.UpdatePageControl(position);
    }

    public override void OnPageSelected(int position)
    {
        base.OnPageSelected(position);

        // Positions beyond the four-entry tag array send no tracking.
        if (position >= 0 && position < OnboardingAdapter.tealiumViewTypes.Length)
        {
            TealiumHelper.TrackView(onboardingActivity.Application, OnboardingAdapter.tealiumViewTypes[position]);
        }
    }
}
