/*
 * Gives the onboarding pages to the ViewPager2. It chooses one of three layouts from each page's
 * title, inflates the matching view holder and binds the title and message as legacy HTML, along
 * with the image and background colours. Positions are wrapped modulo the list count, and
 * out-of-range indexes are reported to Sentry. The list is the activity's own instance. The static
 * tealiumViewTypes array is indexed by pager position in OnboardingPagerCallback.
 */
using System.Collections.Generic;
using Android.Text;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Models;
using Library.SelveTor.Shared.LorviTra;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.RecycleView.Adapter;
using Page = SelveTor.Droid.RecycleView.Adapter.Page;
using StringComparison = System.StringComparison;

namespace SelveTor.Droid.JourneyOnboarding;

class OnboardingAdapter : RecyclerView.Adapter
{
    /// <summary>
    /// Used only for its ApplicationContext when styling text.
    /// </summary>
    OnboardingActivity activity;
    List<OnboardingModel> carouselData;

    //This is the Tealium Tracking tags in page order.
    public static TealiumViewType[] tealiumViewTypes =
    [
        TealiumViewType.Onboarding_1,
        TealiumViewType.Onboarding_2,
        LorviTraGeneralSettingsManager.Instance.ShowDeliveryPreferencesMenuOption ? TealiumViewType.Onboarding_3_Delivery_Preferences : TealiumViewType.Onboarding_3,
        TealiumViewType.Onboarding_4
    ];

    public OnboardingAdapter(List<OnboardingModel> carouselData, OnboardingActivity activity)
    {
        this.carouselData = carouselData;
        this.activity = activity;
    }

    public override int GetItemViewType(int position)
    {
        // If the list is empty, integer modulo by zero throws. A negative position gives a
        // negative remainder in C#, which the range check below catches.
        var index = position % carouselData.Count;
        if (index < 0 || index >= carouselData.Count)
        {
            SentryAnalyticsHelper.TrackEvent(GetType(), "'pos' is out of range of 'carouselData' list.");
            return Page.screen_1;
        }

        // Title to layout: personalised tracking maps to screen_1, arrange a collection to
        // screen_3, delivery preferences to screen_2, and any other title to screen_1.
        return carouselData[index].Title == StringResource.personalised_tracking
            ? Page.screen_1
            : carouselData[index].Title == StringResource.arrange_a_collection_from_
                ? Page.screen_3
                : (carouselData[index].Title == StringResource.and_it_doesnt_end_there
                    ? Page.screen_1
                    : (carouselData[index].Title == StringResource.tell_us_your_delivery_preferences ? Page.screen_2 : Page.screen_1));
    }

    public override int ItemCount => carouselData.Count;

    /// <summary>
    /// Any viewType other than screen_1 or screen_2 falls through to layout three.
    /// </summary>
    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        if (viewType == Page.screen_1)
        {
            return new GuestModalCarouselLayoutOneViewHolder(LayoutInflater.From(parent?.Context)?.Inflate(Resource.Layout.onboarding_pager_layout_one, parent, false));
        }
        else if (viewType == Page.screen_2)
        {
            return new GuestModalCarouselLayoutTwoViewHolder(LayoutInflater.From(parent?.Context)?.Inflate(Resource.Layout.onboarding_pager_layout_two, parent, false));
        }
        return new GuestModalCarouselLayoutThreeViewHolder(LayoutInflater.From(parent?.Context)?.Inflate(Resource.Layout.onboarding_pager_layout_three, parent, false));
    }

    public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
    {
        var index = position % carouselData.Count;
        if (index < 0 || index >= carouselData.Count)
        {
            SentryAnalyticsHelper.TrackEvent(GetType(), "'pos' is out of range of 'carouselData' list.");
            return;
        }

        var model = carouselData[index];
        // The title is rewritten on the shared model in place, compared without regard to case.
        // The change persists in the activity's list, so later binds no longer match this branch.
        if (model.Title.Equals(StringResource.find_local_selvetor_, StringComparison.OrdinalIgnoreCase))
        {
            model.Title = StringResource.find_local_selvetor_services;
        }

        // Code for Screen 1
        if (holder is GuestModalCarouselLayoutOneViewHolder viewHolderOne)
        {
            FontHelper.SetStyle(activity.ApplicationContext, viewHolderOne.Title, model.Title, Library.SelveTor.Portable.Enums.FontSizeType.ScreenHeadingSmall, Library.SelveTor.Portable.Enums.FontFaceType.Medium, ColorHelper.WhiteHexFFFFFF);
            // SetStyle is given the raw text first. TextFormatted then replaces it with the
            // HTML-parsed version so the markup renders rather than showing as tags.
            viewHolderOne.Title.TextFormatted = Android.Text.Html.FromHtml(model.Title, FromHtmlOptions.ModeLegacy);
            FontHelper.SetStyle(activity.ApplicationContext, viewHolderOne.Message, model.Message, Library.SelveTor.Portable.Enums.FontSizeType.Secondary, Library.SelveTor.Portable.Enums.FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);
            viewHolderOne.Message.TextFormatted = Android.Text.Html.FromHtml(model.Message, FromHtmlOptions.ModeLegacy);
            // FitEnd scales the image to fit and aligns it to the bottom end. Layout two does not
            // set a scale type and keeps the one from its layout.
            viewHolderOne.ImageView.SetImageResource(model.ImageLarge);
            viewHolderOne.ImageView.SetScaleType(Android.Widget.ImageView.ScaleType.FitEnd);
            // The top colour comes from each model; the bottom is always red.
            viewHolderOne.LinearLayoutTop.SetBackgroundColor(model.BackgroundColor);
            viewHolderOne.LinearLayoutBottom.SetBackgroundColor(ColorHelper.RedHexD40918);
        }
        // Code for Screen 2 [Delivery Preferences]
        else if (holder is GuestModalCarouselLayoutTwoViewHolder viewHolderTwo)
        {
            FontHelper.SetStyle(activity.ApplicationContext, viewHolderTwo.Title, model.Title, Library.SelveTor.Portable.Enums.FontSizeType.ScreenHeadingSmall, Library.SelveTor.Portable.Enums.FontFaceType.Medium, ColorHelper.WhiteHexFFFFFF);
            viewHolderTwo.Title.TextFormatted = Android.Text.Html.FromHtml(model.Title, FromHtmlOptions.ModeLegacy);
            FontHelper.SetStyle(activity.ApplicationContext, viewHolderTwo.Message, model.Message, Library.SelveTor.Portable.Enums.FontSizeType.Secondary, Library.SelveTor.Portable.Enums.FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);
            viewHolderTwo.Message.TextFormatted = Android.Text.Html.FromHtml(model.Message, FromHtmlOptions.ModeLegacy);
            viewHolderTwo.ImageView.SetImageResource(model.ImageLarge);
            viewHolderTwo.LinearLayoutTop.SetBackgroundColor(model.BackgroundColor);
            viewHolderTwo.LinearLayoutBottom.SetBackgroundColor(ColorHelper.RedHexD40918);
        }
        // Code for Screen 3 [Arranging a collection.]
        else if (holder is GuestModalCarouselLayoutThreeViewHolder viewHolderThree)
        {
            FontHelper.SetStyle(activity.ApplicationContext, viewHolderThree.Title, model.Title, Library.SelveTor.Portable.Enums.FontSizeType.ScreenHeadingSmall, Library.SelveTor.Portable.Enums.FontFaceType.Medium, ColorHelper.WhiteHexFFFFFF);
            viewHolderThree.Title.TextFormatted = Android.Text.Html.FromHtml(model.Title, FromHtmlOptions.ModeLegacy);
            FontHelper.SetStyle(activity.ApplicationContext, viewHolderThree.Message, model.Message, Library.SelveTor.Portable.Enums.FontSizeType.Secondary, Library.SelveTor.Portable.Enums.FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);
            viewHolderThree.Message.TextFormatted = Android.Text.Html.FromHtml(model.Message, FromHtmlOptions.ModeLegacy);
            viewHolderThree.ImageView.SetImageResource(model.ImageLarge);
            viewHolderThree.ImageView.SetScaleType(Android.Widget.ImageView.ScaleType.FitEnd);
            viewHolderThree.LinearLayoutTop.SetBackgroundColor(model.BackgroundColor);
            viewHolderThree.LinearLayoutBottom.SetBackgroundColor(ColorHelper.RedHexD40918);
        }
    }
}
