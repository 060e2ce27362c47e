/*
 * Shows a horizontal onboarding carousel for barcoded stamps, filled from BarcodedStampsDataClass,
 * with a dot page indicator and Next and Get started buttons. PB0OnboardingAdapter supplies one of
 * two page layouts per item. PB0OnboardingCallBack reports pager movement back to the activity,
 * which keeps the indicator and buttons in step. On the last page Next gives way to Get started,
 * which tracks an event, sets Result.Ok for the caller and finishes; Close finishes without a
 * result. The activity's carouselData list is the same instance the adapter holds and the callback
 * reads.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Models;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Activities;
using System.Linq;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyAnonymous;
using SelveTor.Droid.RecycleView.Adapter;

namespace SelveTor.Droid.JourneyPennyBlack
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class PB0OnboardingActivity : BaseActivity
    {
        PageControl pagecontrol;
        ButtonNoBackground btnClose;
        ButtonPrimaryOnDark btnStart;
        ButtonSecondaryOnDark btnNext;
        ViewPager2 viewpager;
        
        /// <summary>
        /// Source of the carousel pages; OnCreate copies its data into carouselData once.
        /// </summary>
        BarcodedStampsDataClass barcodedStampsItemData = new BarcodedStampsDataClass();

        /// <summary>
        /// Public so PB0OnboardingCallBack can compare the selected position with the last index;
        /// the adapter holds this same list instance.
        /// </summary>
        public List<OnboardingModel> carouselData = new List<OnboardingModel>();
        private PB0OnboardingAdapter adapter;
        public override TealiumViewType ViewToTrackOnRender => null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.pb0OnboadringActivity_layout);
            // The status bar is white on this screen; BtnCloseClick turns it red again before
            // finishing.
            StatusBarHelper.SetWhiteStatusBar(this);
            btnClose = FindViewById<ButtonNoBackground>(Resource.Id.btn_close);
            btnClose.Text = StringResource.close;
            btnClose.SetTextColor(ColorHelper.RedHexD40918);
            btnClose.Click += BtnCloseClick;

            // Must be filled before the adapter is created and before Pages is set from its Count,
            // since both read this list.
            carouselData.AddRange(barcodedStampsItemData.data);

            adapter = new PB0OnboardingAdapter(carouselData, this);
            viewpager = FindViewById<ViewPager2>(Resource.Id.pager);
            viewpager.Orientation = ViewPager2.OrientationHorizontal;
            // This callback drives UpdatePageControl while the pager scrolls and the final-page
            // tracking when a page is selected.
            viewpager.RegisterOnPageChangeCallback(new PB0OnboardingCallBack(this));
            viewpager.Adapter = adapter;


            pagecontrol = FindViewById<PageControl>(Resource.Id.pageControl);
            pagecontrol.CurrentPage = 0;
            pagecontrol.Pages = carouselData.Count;
            pagecontrol.PageIndicatorTintColor = ColorHelper.WhiteHexFFFFFF;
            pagecontrol.CurrentPageIndicatorTintColor = ColorHelper.WhiteHexFFFFFF;
            pagecontrol.normal_dot = Resource.Drawable.circle_dot_grey;
            pagecontrol.selected_dot = Resource.Drawable.circle_dot_selected;

            btnNext = FindViewById<ButtonSecondaryOnDark>(Resource.Id.btnNext);
            btnNext.Text = StringResource.next;
            btnNext.Click += NextClick;

            btnStart = FindViewById<ButtonPrimaryOnDark>(Resource.Id.btnStart);
            btnStart.Text = StringResource.get_started;
            // Start stays hidden until UpdatePageButtons reaches the last index.
            btnStart.Visibility = ViewStates.Gone;
            btnStart.Click += StartClick;

        }

        /// <summary>
        /// Called from the pager callback on every scroll event with the index the pager reports,
        /// so the indicator and buttons always show the same index.
        /// </summary>
        internal void UpdatePageControl(int index)
        {
            pagecontrol.CurrentPage = index;
            UpdatePageButtons(index);
        }

        internal void UpdatePageButtons(int index)
        {
            pagecontrol.Visibility = ViewStates.Visible;
            // With three pages ItemCount is 3, so index 2 shows Get started and indexes 0 and 1
            // show Next; if adapter is null the lifted comparison is false and the Next branch
            // runs.
            if (index == adapter?.ItemCount - 1)
            {
                btnNext.Visibility = ViewStates.Gone;
                btnStart.Visibility = ViewStates.Visible;
            }
            else
            {
                btnNext.Visibility = ViewStates.Visible;
                btnStart.Visibility = ViewStates.Gone;
            }
        }

        void BtnCloseClick(object sender, EventArgs e)
        {
            // Restores the red status bar that OnCreate replaced with white; no result is set, so
            // the caller does not treat this as Result.Ok.
            this.Window.SetStatusBarColor(ColorHelper.RedHexD40918);
            Finish();
        }

        void NextClick(object sender, EventArgs e)
        {
            // Moves only while a next page exists: with Pages at 3, CurrentItem 1 moves to 2, but
            // CurrentItem 2 gives 3 <= 2 and stays put; a null pagecontrol makes the comparison
            // false.
            if (viewpager != null && viewpager.CurrentItem + 1 <= pagecontrol?.Pages - 1)
            {
                viewpager.SetCurrentItem(viewpager.CurrentItem + 1, true);
            }
        }

        void StartClick(object sender, EventArgs e)
        {
            TealiumHelper.TrackEvent(this.Application, TealiumViewType.ScanYourBarcodedStampOnboardingFinal.ScanABarcodedStampEvent);

            // Set before finishing so that PB0BarcodedStampActivity's OnActivityResult sees
            // Result.Ok and opens the camera.
            SetResult(Result.Ok);
            // Static flag shared with HelpAndSupportActivity; when set, this screen also starts
            // PB0BarcodedStampActivity with the Help footer before finishing.
            if (HelpAndSupportActivity.NavigatedFromTheHelpPage)
            {
                HelpAndSupportActivity.NavigatedFromTheHelpPage = false; // Reset state
                TransitionHelper.StartActivityClearSingleTop<PB0BarcodedStampActivity>(this, FooterViewType.Help, TransitionAnimationType.None);
            }
            this.Finish();
        }
    }

    /// <summary>
    /// Maps each carousel item to a view type equal to a layout resource id, inflates the matching
    /// holder, and binds the title, message, image and colours from the OnboardingModel.
    /// </summary>
    class PB0OnboardingAdapter : RecyclerView.Adapter
    {
        private PB0OnboardingActivity activity;
        private List<OnboardingModel> carouselData;

        public PB0OnboardingAdapter(List<OnboardingModel> carouselData, PB0OnboardingActivity activity)
        {
            this.carouselData = carouselData;
            this.activity = activity;
        }

        public override int GetItemViewType(int position)
        {
            // The modulo keeps position within the list (position 4 with 3 items gives 1); the
            // range check that follows logs through SentryAnalyticsHelper and falls back to layout
            // one.
            var pos = position % carouselData.Count;
            if (pos < 0 || pos >= carouselData.Count)
            {
                SentryAnalyticsHelper.TrackEvent(GetType(), "'pos' is out of range of 'carouselData' list.", null, true, true, null, null, nameof(GetItemViewType));
                return Resource.Layout.pb0_onboarding_preview_layout_one;
            }

            // The page whose title equals start_by_scanning_your_ gets layout three; every other
            // page gets layout one.
            if (carouselData[pos].Title == StringResource.start_by_scanning_your_)
            {
                return Resource.Layout.pb0_onboarding_preview_layout_three;
            }
            else
            {
                return Resource.Layout.pb0_onboarding_preview_layout_one;
            }
        }

        public override int ItemCount => carouselData.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Any view type other than layout one yields the layout three holder, so these
            // branches must stay matched to the values GetItemViewType returns.
            if (viewType == Resource.Layout.pb0_onboarding_preview_layout_one)
            {
                View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.pb0_onboarding_preview_layout_one, parent, false);
                return new SendAnItemPreviewLayoutOneViewHolder(view);
            }
            else
            {
                View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.pb0_onboarding_preview_layout_three, parent, false);
                return new SendAnItemPreviewLayoutThreeViewHolder(view);
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var pos = position % carouselData.Count;
            var carouselModel = carouselData[pos];

            if (holder is SendAnItemPreviewLayoutOneViewHolder viewHolderOne)
            {
                FontHelper.SetStyle(activity.ApplicationContext, viewHolderOne.Title, carouselModel.Title, FontSizeType.Heading2H2, FontFaceType.Bold, ColorHelper.WhiteHexFFFFFF);
                FontHelper.SetStyle(activity.ApplicationContext, viewHolderOne.Message, carouselModel.Message, FontSizeType.Body1Regular, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);
                viewHolderOne.ImageView.SetImageResource(carouselModel.Image);
                viewHolderOne.LinearLayoutTop.SetBackgroundColor(carouselModel.BackgroundColor);
                viewHolderOne.LinearLayoutBottom.SetBackgroundColor(ColorHelper.RedHexD40918);
            }
            else if (holder is SendAnItemPreviewLayoutThreeViewHolder viewHolderTree)
            {
                FontHelper.SetStyle(activity.ApplicationContext, viewHolderTree.Title, carouselModel.Title, FontSizeType.Heading2H2, FontFaceType.Bold, ColorHelper.WhiteHexFFFFFF);
                FontHelper.SetStyle(activity.ApplicationContext, viewHolderTree.Message, carouselModel.Message, FontSizeType.Body1Regular, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);

                viewHolderTree.ImageView.SetImageResource(carouselModel.Image);
                // Only layout three pages anchor their image to the end with FitEnd; both layouts
                // get a red bottom area.
                viewHolderTree.ImageView.SetScaleType(Android.Widget.ImageView.ScaleType.FitEnd);
                viewHolderTree.LinearLayoutTop.SetBackgroundColor(carouselModel.BackgroundColor);
                viewHolderTree.LinearLayoutBottom.SetBackgroundColor(ColorHelper.RedHexD40918);
            }
        }
    }

    class PB0OnboardingCallBack : ViewPager2.OnPageChangeCallback
    {
        /// <summary>
        /// Held weakly so the callback registered on the pager does not by itself keep the activity
        /// reachable; Parent returns null once the target has been collected.
        /// </summary>
        private WeakReference<PB0OnboardingActivity> _parentReference;
        public PB0OnboardingActivity Parent
        {
            get => _parentReference != null && _parentReference.TryGetTarget(out PB0OnboardingActivity obj) ? obj : null;
            set => _parentReference = new WeakReference<PB0OnboardingActivity>(value);
        }
        public PB0OnboardingCallBack(PB0OnboardingActivity pb0_show_me_how_it_works_previewActivity)
        {
            Parent = pb0_show_me_how_it_works_previewActivity;
        }
        public override void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            base.OnPageScrolled(position, positionOffset, positionOffsetPixels);
            // Updates on every scroll event, not only on selection, so the indicator and buttons
            // follow the position the pager reports while it moves.
            Parent?.UpdatePageControl(position);
        }

        public override void OnPageSelected(int position)
        {
            base.OnPageSelected(position);
            // Tracked once each time the last page is selected.
            if (position >= 0 && position == Parent.carouselData.Count - 1)
            {
                TealiumHelper.TrackView(Parent?.Application, TealiumViewType.ScanYourBarcodedStampOnboardingFinal);
            }
        }
    }
}
