/*
 * Runs a three-page redelivery introduction in a horizontal ViewPager2 whose pages come from the
 * carouselData list, which the activity owns and passes to RedeliveryPreviewAdapter. A
 * RedeliveryPreviewPagerCallback registered on the pager lets page changes reach
 * UpdatePageControl, which moves the dot indicator and swaps Next for Get Started on the last
 * page. The button handlers are named methods, so OnDestroy can detach them, and the adapter is
 * asked there to free what it holds. Get Started goes on to the redelivery menu only when the
 * help-page flag is set.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.ViewPager2.Widget;
using SelveTor.Droid.Activities;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyRedelivery;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Models;

namespace SelveTor.Droid.JourneyMyHistory
{
    /// <summary>
    /// Swipeable guide to redelivery: the card, choosing a day and place, or collecting. Next
    /// shows until the last page, then Get Started replaces it.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class RedeliveryPreviewActivity : BaseActivity
    {
        private PageControl pagecontrol;
        private ButtonNoBackground btnClose;
        private ButtonPrimaryOnDark btnStart;
        private ButtonSecondaryOnDark btnNext;
        private ViewPager2 viewpager;
        private RedeliveryPreviewAdapter adapter;

        /// <summary>
        /// The adapter receives this same list, so the dot count, the last-page test and the Next
        /// guard all agree with the pages shown; only the third page carries Message2.
        /// </summary>
        private readonly List<OnboardingModel> carouselData = new List<OnboardingModel>
        {
            new OnboardingModel
            {
                Title = StringResource.received_a_something_for_you_card,
                Message = StringResource.book_a_redelivery_to_fit_,
                Image = Resource.Drawable.something_for_you_26x3x,
                BackgroundColor = ColorHelper.TintBlueHex72C1E1
            },
            new OnboardingModel
            {
                Title = StringResource.tell_us_when_and_where,
                Message = StringResource.choose_a_day_and_where_we_should_redeliver_it_,
                Image = Resource.Drawable.redelivery_history_26x3x,
                BackgroundColor = ColorHelper.TintGreenHexB2DCB2
            },
            new OnboardingModel
            {
                Title = StringResource.or_you_can_collect,
                Message = StringResource.you_can_collect_your_item_from_,
                Message2 = StringResource.see_accepted_proof_of_id,
                Image = Resource.Drawable.redelivery_successful,
                BackgroundColor = ColorHelper.TintBlueHex72C1E1
            }
        };

        public override TealiumViewType ViewToTrackOnRender => null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_send_an_item_preview);
            btnClose = FindViewById<ButtonNoBackground>(Resource.Id.btn_close);
            btnClose.Text = StringResource.close;
            btnClose.SetTextColor(ColorHelper.RedHexD40918);
            btnClose.Click += BtnCloseClick;

            // The adapter gets carouselData and this activity, and is attached to the pager only
            // after the callback has been registered.
            adapter = new RedeliveryPreviewAdapter(carouselData, this);
            viewpager = FindViewById<ViewPager2>(Resource.Id.viewpager);
            viewpager.Orientation = ViewPager2.OrientationHorizontal;
            viewpager.RegisterOnPageChangeCallback(new RedeliveryPreviewPagerCallback(this));
            viewpager.Adapter = adapter;

            pagecontrol = FindViewById<PageControl>(Resource.Id.pageControl);
            pagecontrol.CurrentPage = 0;
            // The dot count follows carouselData, so adding a page adds a dot. Both tints are
            // white; the dark and red drawables mark the unselected and selected dots.
            pagecontrol.Pages = carouselData.Count;
            pagecontrol.PageIndicatorTintColor = ColorHelper.WhiteHexFFFFFF;
            pagecontrol.CurrentPageIndicatorTintColor = ColorHelper.WhiteHexFFFFFF;
            pagecontrol.normal_dot = Resource.Drawable.Icndotdark;
            pagecontrol.selected_dot = Resource.Drawable.Icndotred;

            btnNext = FindViewById<ButtonSecondaryOnDark>(Resource.Id.btn_next);
            btnNext.Text = StringResource.next;
            btnNext.Click += NextClick;

            btnStart = FindViewById<ButtonPrimaryOnDark>(Resource.Id.btn_start);
            btnStart.Text = StringResource.get_started;
            // Gone at first; UpdatePageControl shows it once the last page is selected.
            btnStart.Visibility = Android.Views.ViewStates.Gone;
            btnStart.Click += StartClick;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Because of the null check, FreeMemoryLeaks is skipped when no adapter was created.
            adapter?.FreeMemoryLeaks();
            // Named handlers, unlike lambdas, can be removed here with -=, which drops the
            // buttons' references to this activity's methods.
            btnClose.Click -= BtnCloseClick;
            btnNext.Click -= NextClick;
            btnStart.Click -= StartClick;
        }

        /// <summary>
        /// Called by the pager callback to keep the dots and buttons in step with the page.
        /// </summary>
        internal void UpdatePageControl(int index)
        {
            pagecontrol.CurrentPage = index;
            // With three pages, index 2 is the last: Next is hidden and Get Started shown, while
            // any earlier index shows only Next.
            bool isLast = index == carouselData.Count - 1;
            btnNext.Visibility = isLast ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;
            btnStart.Visibility = isLast ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
        }

        private void BtnCloseClick(object sender, System.EventArgs e) => Finish();

        private void NextClick(object sender, System.EventArgs e)
        {
            // At index 1 of 3 the pager moves to 2 with animation; at index 2 nothing happens.
            if (viewpager.CurrentItem < carouselData.Count - 1)
            {
                viewpager.SetCurrentItem(viewpager.CurrentItem + 1, true);
            }
        }

        /// <summary>
        /// Opened from the help page, the guide ends on the redelivery menu; the flag is reset so
        /// this happens once.
        /// </summary>
        private void StartClick(object sender, System.EventArgs e)
        {
            if (HelpAndSupportActivity.NavigatedFromTheHelpPage)
            {
                HelpAndSupportActivity.NavigatedFromTheHelpPage = false;
                // Started with the MoreInformation footer type rather than this screen's own view
                // type.
                TransitionHelper.StartActivityClearSingleTop<RedeliveryActivity>(this, FooterViewType.MoreInformation);
            }
            // Called on both paths, so without the flag Get Started simply closes the guide.
            Finish();
        }
    }
}
