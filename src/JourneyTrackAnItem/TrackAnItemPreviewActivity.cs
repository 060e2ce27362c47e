/*
 * Shows a horizontal, swipeable carousel of preview pages taken from TrackAnItemDataClass, with a
 * dot indicator and Close, Next and Get Started buttons. The activity fills the carouselData list
 * and hands that same list to TrackAnItemPreviewAdapter. The adapter picks a layout for each page
 * by comparing its title with string resources, then binds the text, image and colours.
 * TrackAnItemPreviewPagerCallback reports each scroll position back to the activity. The activity
 * then moves the indicator and, on the last page, swaps the Next button for Get Started.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Widget;
using Java.IO;
using Library.SelveTor.Portable;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Interface;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Tealium.Types;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Models;
using SelveTor.Droid.Activities;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.RecycleView.Adapter;

namespace SelveTor.Droid.JourneyTrackAnItem
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    internal class TrackAnItemPreviewActivity : BaseActivity
    {
        private PageControl pagecontrol;
        private ButtonNoBackground btnClose;
        private ButtonPrimaryOnDark btnStart;
        private ButtonSecondaryOnDark btnNext;
        private ViewPager2 viewpager;
        private TrackAnItemPreviewAdapter adapter;
        private TrackAnItemDataClass trackData;

        /// <summary>
        /// Returns null, so this screen supplies no Tealium view type to track when it renders.
        /// </summary>
        public override TealiumViewType? ViewToTrackOnRender => null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.ActivityPreviewTrackAnItem);

            // A new instance is created on each OnCreate, and its data list is the only source of
            // the carousel pages.
            trackData = new TrackAnItemDataClass();

            btnClose = FindViewById<ButtonNoBackground>(Resource.Id.buttonClose);
            btnClose.Text = StringResource.close;
            btnClose.SetTextColor(ColorHelper.RedHexD40918);
            btnClose.Click += BtnCloseClick;

            // The list must be filled before the adapter is built, because the adapter keeps this
            // same list reference rather than a copy of it.
            carouselData.AddRange(trackData.data);

            adapter = new TrackAnItemPreviewAdapter(carouselData, this);
            viewpager = FindViewById<ViewPager2>(Resource.Id.viewpager);
            viewpager.Orientation = ViewPager2.OrientationHorizontal;
            // The callback holds the activity only through a weak reference, and it drives
            // UpdatePageControl whenever the pager scrolls.
            viewpager.RegisterOnPageChangeCallback(new TrackAnItemPreviewPagerCallback(this));
            viewpager.Adapter = adapter;

            pagecontrol = FindViewById<PageControl>(Resource.Id.pagecontrol);
            pagecontrol.CurrentPage = 0;
            // NextClick reads Pages to find the last index, so it must match the number of
            // carousel items.
            pagecontrol.Pages = carouselData.Count;
            pagecontrol.PageIndicatorTintColor = ColorHelper.WhiteHexFFFFFF;
            pagecontrol.CurrentPageIndicatorTintColor = ColorHelper.WhiteHexFFFFFF;
            pagecontrol.normal_dot = Resource.Drawable.iconcirclewhitefaded;
            pagecontrol.selected_dot = Resource.Drawable.iconcirclewhite;


            btnNext = FindViewById<ButtonSecondaryOnDark>(Resource.Id.buttonNext);
            btnNext.Text = StringResource.next;
            btnNext.Click += NextClick;

            btnStart = FindViewById<ButtonPrimaryOnDark>(Resource.Id.buttonGetStarted);
            btnStart.Text = StringResource.get_started;
            // Starts hidden; UpdatePageButtons shows it only when the last page is reached.
            btnStart.Visibility = ViewStates.Gone;
            btnStart.Click += StartClick;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Each handler is detached under a null check, so this still works when a field was
            // never assigned.
            if (btnClose != null)
            {
                btnClose.Click -= BtnCloseClick;
            }
            if (btnNext != null)
            {
                btnNext.Click -= NextClick;
            }
            if (btnStart != null)
            {
                btnStart.Click -= StartClick;
            }
        }

        /// <summary>
        /// The field initializer runs before OnCreate, so the list already exists when
        /// trackData.data is appended to it.
        /// </summary>
        private List<OnboardingModel> carouselData = new List<OnboardingModel>();

        /// <summary>
        /// Called from the pager callback on every scroll frame, so the indicator and the buttons
        /// follow the page being scrolled.
        /// </summary>
        internal void UpdatePageControl(int index)
        {
            pagecontrol.CurrentPage = index;
            UpdatePageButtons(index);
        }

        internal void UpdatePageButtons(int index)
        {
            pagecontrol.Visibility = ViewStates.Visible;
            // ItemCount - 1 becomes a nullable int; if adapter is null the comparison is false and
            // Next stays visible. Example: with 4 pages, index 3 shows Get Started and hides Next.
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

        private void BtnCloseClick(object sender, EventArgs e)
        {
            Finish();
        }

        private void NextClick(object sender, EventArgs e)
        {
            if (viewpager != null)
            {
                // Prevents moving past the last page. Example: Pages 4 and CurrentItem 3 gives 4
                // <= 3, which is false, so nothing happens. A null pagecontrol also makes the
                // comparison false.
                if (viewpager.CurrentItem + 1 <= pagecontrol?.Pages - 1)
                {
                    // Smooth scrolling fires OnPageScrolled, which updates the indicator and the
                    // buttons; this method does not update them itself.
                    viewpager.SetCurrentItem(viewpager.CurrentItem + 1, true);
                }
            }
        }

        private void StartClick(object sender, EventArgs e)
        {
            // The static flag is cleared before navigating, so a later Get Started from another
            // entry point only finishes this screen. Finish runs in both cases.
            if (HelpAndSupportActivity.NavigatedFromTheHelpPage)
            {
                HelpAndSupportActivity.NavigatedFromTheHelpPage = false;
                TransitionHelper.StartActivityClearSingleTop<TrackAnItemActivity>(this, FooterViewType.Journey, TransitionAnimationType.None);
            }
            Finish();
        }

    }

    internal class TrackAnItemPreviewAdapter : RecyclerView.Adapter
    {

        private TrackAnItemPreviewActivity activity;
        private List<OnboardingModel> carouselData;
        /// <summary>
        /// The marker text inside a message that is passed, together with a drawable, to
        /// ReplaceTagWithImageInText.
        /// </summary>
        private const string imageTag = "iTag";

        public TrackAnItemPreviewAdapter(List<OnboardingModel> carouselData, TrackAnItemPreviewActivity activity)
        {
            this.carouselData = carouselData;
            this.activity = activity;
        }


        public override int GetItemViewType(int position)
        {
            // The view type is a layout resource id. The modulo keeps in range any position below
            // Count. For example, position 5 with 4 items maps to 1. An empty list throws
            // DivideByZeroException here, so Count must be nonzero.
            int actualPosition = position % carouselData.Count;
            // C# remainder keeps the sign of the dividend, so only a negative position reaches
            // this branch. It logs a non-fatal event and falls back to the send-an-item layout.
            if (actualPosition < 0 || actualPosition >= carouselData.Count)
            {
                SentryAnalyticsHelper.TrackEvent(GetType(), "'pos' is out of range of 'carouselData' list.", isNonFatal: true, isCrash: true, category: "GetItemViewType");
                return Resource.Layout.PreviewSendAnItemLayoutThree; // Fallback to a default layout type
            }

            // The layout is chosen by exact title match: two titles map to layout one, one title
            // maps to layout three, and every other title maps to layout four.
            if (carouselData[actualPosition].Title == StringResource.stay_up_to_date_with_all_ || carouselData[actualPosition].Title == StringResource.scan_labels_and_)
            {
                return Resource.Layout.PreviewTrackAnItemLayoutOne;
            }
            if (carouselData[actualPosition].Title == StringResource.well_tell_you_if_an_)
            {
                return Resource.Layout.PreviewTrackAnItemLayoutThree;
            }
            return Resource.Layout.PreviewTrackAnItemLayoutFour;
        }

        /// <summary>
        /// Equals the list size, so the modulo in GetItemViewType and OnBindViewHolder leaves
        /// positions unchanged in practice.
        /// </summary>
        public override int ItemCount => carouselData.Count;

        /// <summary>
        /// viewType is the layout id returned by GetItemViewType. Any id that is not matched gets
        /// the SendAnItemPreviewLayoutThreeViewHolder, matching the fallback there.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == Resource.Layout.PreviewTrackAnItemLayoutOne)
            {
                return new TrackAnItemPreviewLayoutOneViewHolder(LayoutInflater.From(parent?.Context)?.Inflate(Resource.Layout.PreviewTrackAnItemLayoutOne, parent, false));
            }
            else if (viewType == Resource.Layout.PreviewTrackAnItemLayoutThree)
            {
                return new TrackAnItemPreviewLayoutThreeViewHolder(LayoutInflater.From(parent?.Context)?.Inflate(Resource.Layout.PreviewTrackAnItemLayoutThree, parent, false));
            }
            else if (viewType == Resource.Layout.PreviewTrackAnItemLayoutFour)
            {
                return new TrackAnItemPreviewLayoutFourViewHolder(LayoutInflater.From(parent?.Context)?.Inflate(Resource.Layout.PreviewTrackAnItemLayoutFour, parent, false));
            }
            else
            {
                return new SendAnItemPreviewLayoutThreeViewHolder(LayoutInflater.From(parent?.Context)?.Inflate(Resource.Layout.PreviewSendAnItemLayoutThree, parent, false));
            }
        }



        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            int actualPosition = position % carouselData.Count;
            OnboardingModel item = carouselData[actualPosition];
            // Fallback holder: it gets the same title and message styling, the fitted image and
            // the same background colours as the other layouts.
            if (holder is SendAnItemPreviewLayoutThreeViewHolder gestureBestPracticesViewHolder)
            {
                FontHelper.SetStyle(activity?.ApplicationContext, gestureBestPracticesViewHolder.Title, item.Title, FontSizeType.Medium, FontFaceType.MediumItalic, ColorHelper.WarmRedHexB70D12);
                FontHelper.SetStyle(activity?.ApplicationContext, gestureBestPracticesViewHolder.Message, item.Message, FontSizeType.Small, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);
                // Replaces the plain text set by FontHelper with HTML-formatted text, using legacy
                // parsing mode.
                gestureBestPracticesViewHolder.Message.TextFormatted = Html.FromHtml(item.Message, FromHtmlOptions.ModeLegacy);
                gestureBestPracticesViewHolder.ImageView.SetImageResource(item.Image);
                gestureBestPracticesViewHolder.ImageView.SetScaleType(ImageView.ScaleType.FitEnd);
                gestureBestPracticesViewHolder.LinearLayoutTop.SetBackgroundColor(item.BackgroundColor);
                gestureBestPracticesViewHolder.LinearLayoutBottom.SetBackgroundColor(ColorHelper.RedHexD40918);

            }
            else if (holder is TrackAnItemPreviewLayoutOneViewHolder layoutOneViewHolder)
            {
                // Title and message are styled first; later lines may then replace the message
                // content with formatted text.
                FontHelper.SetStyle(activity?.ApplicationContext, layoutOneViewHolder.Title, item.Title, FontSizeType.Medium, FontFaceType.MediumItalic, ColorHelper.WarmRedHexB70D12);
                FontHelper.SetStyle(activity?.ApplicationContext, layoutOneViewHolder.Message, item.Message, FontSizeType.Small, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);
                layoutOneViewHolder.Message.TextFormatted = Html.FromHtml(item.Message, FromHtmlOptions.ModeLegacy);
                layoutOneViewHolder.ImageView.SetImageResource(item.Image);
                layoutOneViewHolder.ImageView.SetScaleType(ImageView.ScaleType.FitEnd);
                layoutOneViewHolder.LinearLayoutTop.SetBackgroundColor(item.BackgroundColor);
                layoutOneViewHolder.LinearLayoutBottom.SetBackgroundColor(ColorHelper.RedHexD40918);
                if (item.Title == StringResource.scan_labels_and_)
                {
                    // Passes the message, imageTag and the scan icon drawable to
                    // ReplaceTagWithImageInText, which may replace the HTML text set above.
                    layoutOneViewHolder.Message.ReplaceTagWithImageInText(item.Message, imageTag, Resource.Drawable.scanicon);
                }
                else if (item.Title == StringResource.well_tell_you_if_an_)
                {
                    layoutOneViewHolder.Message.ReplaceTagWithImageInText(item.Message, imageTag, Resource.Drawable.filterbutton);
                }
                else if (item.Title == StringResource.not_going_to_be_in_change_)
                {
                    // Built from the raw message, so any HTML formatting set above is lost once
                    // this span is applied.
                    SpannableString spannableString = new SpannableString(item.Message);

                    // Contains plus both null-or-empty checks ensure IndexOf finds a match, so the
                    // span end never exceeds the message length.
                    if (!string.IsNullOrEmpty(item.Message) && !string.IsNullOrEmpty(item.BoldMessage) && item.Message.Contains(item.BoldMessage))
                    {
                        int startIndex = item.Message.IndexOf(item.BoldMessage, StringComparison.Ordinal);

                        // A BoldMessage found at index 0 fails startIndex > 0, so it keeps its
                        // normal size and the earlier message text stays.
                        if (startIndex > 0 && startIndex < item.Message.Length)
                        {
                            // Shrinks the BoldMessage part to 80% size. Example: message "Call us
                            // now" with BoldMessage "now" gives startIndex 8 and a span from 8 to
                            // 11. ExclusiveExclusive keeps text inserted at either edge out of the
                            // span.
                            spannableString.SetSpan(new RelativeSizeSpan(0.8f), startIndex, startIndex + item.BoldMessage.Length, SpanTypes.ExclusiveExclusive);
                            layoutOneViewHolder.Message.TextFormatted = spannableString;
                        }
                    }
                }
            }
            else if (holder is TrackAnItemPreviewLayoutThreeViewHolder layoutThreeViewHolder)
            {
                FontHelper.SetStyle(activity?.ApplicationContext, layoutThreeViewHolder.Title, item.Title, FontSizeType.Medium, FontFaceType.MediumItalic, ColorHelper.WarmRedHexB70D12);
                FontHelper.SetStyle(activity?.ApplicationContext, layoutThreeViewHolder.Message, item.Message, FontSizeType.Small, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);
                // Set as plain text, unlike layout one, which parses the message as HTML.
                layoutThreeViewHolder.Message.Text = item.Message;
                layoutThreeViewHolder.ImageView.SetImageResource(item.Image);
                layoutThreeViewHolder.ImageView.SetScaleType(ImageView.ScaleType.FitEnd);
                layoutThreeViewHolder.LinearLayoutTop.SetBackgroundColor(item.BackgroundColor);
                layoutThreeViewHolder.LinearLayoutBottom.SetBackgroundColor(ColorHelper.RedHexD40918);
                if (item.Title == StringResource.well_tell_you_if_an_)
                {
                    // The filter button drawable goes into the message through the imageTag
                    // marker, using the same helper as layout one.
                    layoutThreeViewHolder.Message.ReplaceTagWithImageInText(item.Message, imageTag, Resource.Drawable.filterbutton);
                }
            }
            else if (holder is TrackAnItemPreviewLayoutFourViewHolder layoutFourViewHolder)
            {
                FontHelper.SetStyle(activity?.ApplicationContext, layoutFourViewHolder.Title, item.Title, FontSizeType.Medium, FontFaceType.MediumItalic, ColorHelper.WarmRedHexB70D12);
                FontHelper.SetStyle(activity?.ApplicationContext, layoutFourViewHolder.Message, item.Message, FontSizeType.Small, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);
                layoutFourViewHolder.Message.Text = item.Message;
                layoutFourViewHolder.ImageView.SetImageResource(item.Image);
                layoutFourViewHolder.ImageView.SetScaleType(ImageView.ScaleType.FitEnd);
                layoutFourViewHolder.LinearLayoutTop.SetBackgroundColor(item.BackgroundColor);
                layoutFourViewHolder.LinearLayoutBottom.SetBackgroundColor(ColorHelper.RedHexD40918);
                if (item.Title == StringResource.not_going_to_be_in_change_)
                {
                    // Same size reduction as in layout one: BoldMessage is shrunk to 80% only when
                    // it occurs after the first character.
                    SpannableString spannableString = new SpannableString(item.Message);

                    if (!string.IsNullOrEmpty(item.Message) && !string.IsNullOrEmpty(item.BoldMessage) && item.Message.Contains(item.BoldMessage))
                    {

                        int startIndex = item.Message.IndexOf(item.BoldMessage, StringComparison.Ordinal);

                        if (startIndex > 0 && startIndex < item.Message.Length)
                        {
                            spannableString.SetSpan(new RelativeSizeSpan(0.8f), startIndex, startIndex + item.BoldMessage.Length, SpanTypes.ExclusiveExclusive);
                            // The span-formatted text replaces the plain Text set above only when
                            // a span was actually applied.
                            layoutFourViewHolder.Message.TextFormatted = spannableString;
                        }

                    }
                }
            }


        }
    }

    internal class TrackAnItemPreviewPagerCallback : ViewPager2.OnPageChangeCallback
    {
        /// <summary>
        /// A weak reference, so the pager callback does not keep a finished activity alive.
        /// </summary>
        private WeakReference<TrackAnItemPreviewActivity> _parentReference;

        public TrackAnItemPreviewActivity Parent
        {
            get
            {
                TrackAnItemPreviewActivity parent;
                // Returns null once the activity has been collected, so callers must use
                // null-conditional access.
                if (_parentReference != null && _parentReference.TryGetTarget(out parent))
                    return parent;
                return null;
            }
            set
            {
                _parentReference = new WeakReference<TrackAnItemPreviewActivity>(value);
            }
        }

        public TrackAnItemPreviewPagerCallback(TrackAnItemPreviewActivity TrackAnItemPreviewActivity)
        {
            Parent = TrackAnItemPreviewActivity;
        }

        public override void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            base.OnPageScrolled(position, positionOffset, positionOffsetPixels);
            // position is the page at the left edge of the viewport. While swiping forward it
            // stays on the current page until the next page settles, and only then does the
            // indicator advance.
            Parent?.UpdatePageControl(position);
        }
    }
}
