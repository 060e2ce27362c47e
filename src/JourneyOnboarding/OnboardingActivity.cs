/*
 * Shows a swipeable onboarding carousel in a ViewPager2, with a dot indicator and Next, Continue
 * and "don't show again" controls. The page list comes from OnboardingDataClass; the delivery
 * preferences page is dropped when that settings option is off, and the same list is given to
 * OnboardingAdapter. OnboardingPagerCallback calls UpdatePageControl as pages scroll, and on the
 * last page that method swaps Next for Continue and the "don't show again" link. Close, Continue
 * and the link each finish the activity after sending an analytics event or saving the preference.
 * OnResume rewinds to the first page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using AndroidX.ViewPager2.Widget;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.LorviTra;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Activities;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyAnonymous;
using Color = Android.Graphics.Color;

namespace SelveTor.Droid.JourneyOnboarding;

[Activity(ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/StatusBarTranslucentTheme")]
public class OnboardingActivity : ConsentManagerActivity
{
    private ButtonNoBackground btn_close;
    private PageControl pagecontrol;
    private ViewPager2 viewpager;
    private ButtonPrimaryOnDark btn_continue;
    private ButtonSecondaryOnDark btn_next;
    private TextviewPrimary tv_link_continue_dont_show;

    /// <summary>
    /// carouselData holds every page. carouselDataModel is the filtered list that the adapter
    /// shares and whose count sets the number of dots.
    /// </summary>
    OnboardingDataClass carouselData = new OnboardingDataClass();
    List<Library.SelveTor.Shared.Models.OnboardingModel> carouselDataModel = new List<Library.SelveTor.Shared.Models.OnboardingModel>();

    /// <summary>
    /// No view type is given here; page views are reported per page by
    /// OnboardingPagerCallback.OnPageSelected.
    /// </summary>
    public override TealiumViewType ViewToTrackOnRender => null;

    protected override bool CanCheckForUpdates => false;

    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        SetContentView(Resource.Layout.onboarding_activity);

        {
            btn_close = FindViewById<ButtonNoBackground>(Resource.Id.btn_close);
            FontHelper.SetStyle(this, btn_close, StringResource.close, Library.SelveTor.Portable.Enums.FontSizeType.PrimaryText, Library.SelveTor.Portable.Enums.FontFaceType.Regular, ColorHelper.RedHexD40918);
            btn_close.Click += CloseClick;
        }

        viewpager = FindViewById<ViewPager2>(Resource.Id.viewpager);
        viewpager.Orientation = ViewPager2.OrientationHorizontal;
        viewpager.RegisterOnPageChangeCallback(new OnboardingPagerCallback(this));
        // Filtering compares titles exactly, so only pages whose title equals the delivery
        // preferences string are removed. For example, four source pages become three when the
        // option is off.
        if (LorviTraGeneralSettingsManager.Instance.ShowDeliveryPreferencesMenuOption)
        {
            carouselDataModel.AddRange(carouselData.data);
        }
        else
        {
            carouselDataModel.AddRange(carouselData.data.Where(x => x.Title != StringResource.tell_us_your_delivery_preferences));
        }

        var adapter = new OnboardingAdapter(carouselDataModel, this);
        viewpager.Adapter = adapter;

        pagecontrol = FindViewById<PageControl>(Resource.Id.pagecontrol);
        pagecontrol.CurrentPage = 0;
        // Pages must equal the list count, because UpdatePageControl and NextClick use Pages - 1
        // as the index of the last page.
        pagecontrol.Pages = carouselDataModel.Count;
        pagecontrol.PageIndicatorTintColor = ColorHelper.WhiteHexFFFFFF;
        pagecontrol.CurrentPageIndicatorTintColor = ColorHelper.WhiteHexFFFFFF;
        pagecontrol.normal_dot = Resource.Drawable.onboarding_spot_off;
        pagecontrol.selected_dot = Resource.Drawable.onboarding_spot_on;

        btn_continue = FindViewById<ButtonPrimaryOnDark>(Resource.Id.btn_continue);
        btn_continue.Text = StringResource.continue_;
        // Hidden at first; UpdatePageControl makes it visible only on the last page.
        btn_continue.Visibility = Android.Views.ViewStates.Gone;
        btn_continue.Click += ContinueClick;

        btn_next = FindViewById<ButtonSecondaryOnDark>(Resource.Id.btn_next);
        btn_next.Text =StringResource.next;
        btn_next.Click += NextClick;

        tv_link_continue_dont_show = FindViewById<TextviewPrimary>(Resource.Id.tv_link_continue_dont_show);
        tv_link_continue_dont_show.SetTextLink(StringResource.continue_and_dont_show_again, ColorHelper.WhiteHexFFFFFF, ColorHelper.WhiteHexFFFFFF, ContinueDontShowAgain);
    }

    protected override void OnResume()
    {
        base.OnResume();

        // The jump is not animated. UpdatePageControl is called directly so the buttons match page
        // 0 straight away, without waiting for a scroll callback.
        if (viewpager != null && viewpager.CurrentItem != 0)
        {
            viewpager?.SetCurrentItem(0, false);
            UpdatePageControl(0);
        }
    }

    protected override void OnDestroy()
    {
         base.OnDestroy();
         {
             if (btn_close != null)
             {
                 btn_close.Click -= CloseClick;
             }
             if (btn_continue != null)
             {
                 btn_continue.Click -= ContinueClick;
             }
             if (btn_next != null)
             {
                 btn_next.Click -= NextClick;
             }
         }
    }

    /// <summary>
    /// Receives the position from OnPageScrolled. With four pages, index 3 shows Continue and the
    /// link and hides Next, while indexes 0 to 2 do the reverse.
    /// </summary>
    internal void UpdatePageControl(int index)
    {
        pagecontrol.CurrentPage = index;

        // Turn off buttons on page.
        if (index == pagecontrol.Pages - 1)
        {
            btn_continue.Visibility = Android.Views.ViewStates.Visible;
            tv_link_continue_dont_show.Visibility = Android.Views.ViewStates.Visible;
            btn_next.Visibility = Android.Views.ViewStates.Gone;
        }
        else
        {
            btn_continue.Visibility = Android.Views.ViewStates.Gone;
            tv_link_continue_dont_show.Visibility = Android.Views.ViewStates.Gone;
            btn_next.Visibility = Android.Views.ViewStates.Visible;
        }
    }

    /// <summary>
    /// Back sends the whole task to the background instead of finishing, so the carousel is still
    /// there when the app returns.
    /// </summary>
    public override void OnBackClicked()
    {
        TealiumHelper.TrackBackButton();
        MoveTaskToBack(true);
    }

    /// <summary>
    /// Close events exist only for pages 0, 1 and 2. On any later page nothing is tracked, but the
    /// activity still finishes.
    /// </summary>
    private void CloseClick(object sender, EventArgs e)
    {
        //Track Events
        if (pagecontrol.CurrentPage == 0)
        {
            TealiumHelper.TrackEvent(Application, TealiumViewType.Onboarding_1.CloseEvent);
        }
        else if (pagecontrol.CurrentPage == 1)
        {
            TealiumHelper.TrackEvent(Application, TealiumViewType.Onboarding_2.CloseEvent);
        }
        else if (pagecontrol.CurrentPage == 2)
        {
            TealiumHelper.TrackEvent(Application, TealiumViewType.Onboarding_3.CloseEvent);
        }

        //Close Activity.
        TransitionHelper.Finish(this, TransitionAnimationType.None);
    }

    private void ContinueClick(object sender, EventArgs e)
    {
        TealiumHelper.TrackEvent(Application, TealiumViewType.Onboarding_4.GetStartedEvent);

        //Close Activity.
        TransitionHelper.Finish(this, TransitionAnimationType.None);
    }

    /// <summary>
    /// Page 1 sends Onboarding_1's NextEvent and page 2 sends Onboarding_2's; all other pages send
    /// no event.
    /// </summary>
    private void NextClick(object sender, EventArgs e)
    {
        // Track Events
        if (pagecontrol.CurrentPage == 1)
        {
            TealiumHelper.TrackEvent(Application, TealiumViewType.Onboarding_1.NextEvent);
        }
        else if (pagecontrol.CurrentPage == 2)
        {
            TealiumHelper.TrackEvent(Application, TealiumViewType.Onboarding_2.NextEvent);
        }

        //Move to next screen.
        if (viewpager != null)
        {
            // Advances only while a next page exists. With four pages, on item 3 the check is 4 <=
            // 3, which is false, so nothing moves. If pagecontrol is null, the lifted comparison
            // is false.
            if (viewpager.CurrentItem + 1 <= pagecontrol?.Pages - 1)
            {
                viewpager.SetCurrentItem(viewpager.CurrentItem + 1, true);
            }
        }
    }

    private void ContinueDontShowAgain()
    {
        // The preference is saved before finishing, so it is stored even though the activity
        // closes at once.
        PreferencesHelper.SetOnboardingDontShowAgain();

        //Close Activity.
        TransitionHelper.Finish(this, TransitionAnimationType.None);
    }
}
