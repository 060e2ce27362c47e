/*
 * Shows a three-slide introduction to proof of posting in a horizontal ViewPager2, with a dot
 * indicator and Close, Next and Get started buttons. ProofOfPostagePreviewAdapter supplies the
 * slides from a fixed list and also holds one analytics view type per slide. Page changes reach
 * the activity through the registered pager callback and UpdatePageControl, which moves the
 * indicator and swaps Next for Get started on the last slide. Get started opens the proof of
 * posting landing page only when the help-page flag is set, clearing that flag first, and closes
 * the guide on both paths.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Models;
using SelveTor.Droid.Activities;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.RecycleView.Adapter;

namespace SelveTor.Droid.JourneyMyHistory
{
    /// <summary>
    /// How proof of posting works, in three slides (from Help). Get started opens proof of posting
    /// when the user came from the help page.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class ProofOfPostagePreviewActivity : BaseActivity
    {
        /// <summary>
        /// Assigned in OnCreate; UpdatePageControl reads pagecontrol, adapter, btnNext and
        /// btnStart, so it relies on OnCreate having run.
        /// </summary>
        private PageControl pagecontrol;
        private ButtonSecondaryOnDark btnNext;
        private ButtonPrimaryOnDark btnStart;
        private ViewPager2 viewpager;
        private ProofOfPostagePreviewAdapter adapter;

        /// <summary>
        /// Each slide is tracked when the pager callback reports it selected.
        /// </summary>
        public override TealiumViewType ViewToTrackOnRender => null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Reuses the track-an-item preview layout, so every FindViewById below looks up its id
            // in that layout.
            SetContentView(Resource.Layout.ActivityPreviewTrackAnItem);

            var btnClose = FindViewById<ButtonNoBackground>(Resource.Id.buttonClose);
            btnClose.Text = StringResource.close;
            btnClose.SetTextColor(ColorHelper.RedHexD40918);
            btnClose.Click += (s, e) => Finish();

            // The adapter is created first so that ItemCount is available to the page indicator
            // and to the Next guard below.
            adapter = new ProofOfPostagePreviewAdapter(this);
            viewpager = FindViewById<ViewPager2>(Resource.Id.viewpager);
            viewpager.Orientation = ViewPager2.OrientationHorizontal;
            // Registering this callback is how swipes and Next presses reach this activity as page
            // changes.
            viewpager.RegisterOnPageChangeCallback(new ProofOfPostagePreviewPagerCallback(this));
            viewpager.Adapter = adapter;

            pagecontrol = FindViewById<PageControl>(Resource.Id.pagecontrol);
            // The dots start on the first slide and number ItemCount, three with the current slide
            // list. Both tints are white, so selected and unselected dots differ only by the two
            // drawables set below.
            pagecontrol.CurrentPage = 0;
            pagecontrol.Pages = adapter.ItemCount;
            pagecontrol.PageIndicatorTintColor = ColorHelper.WhiteHexFFFFFF;
            pagecontrol.CurrentPageIndicatorTintColor = ColorHelper.WhiteHexFFFFFF;
            pagecontrol.normal_dot = Resource.Drawable.iconcirclewhitefaded;
            pagecontrol.selected_dot = Resource.Drawable.iconcirclewhite;

            btnNext = FindViewById<ButtonSecondaryOnDark>(Resource.Id.buttonNext);
            btnNext.Text = StringResource.next;
            btnNext.Click += (s, e) =>
            {
                // From index 1 of 3 the pager moves to 2 with animation; at index 2 the test 2 < 2
                // fails and the press does nothing.
                if (viewpager.CurrentItem < adapter.ItemCount - 1)
                {
                    viewpager.SetCurrentItem(viewpager.CurrentItem + 1, true);
                }
            };

            btnStart = FindViewById<ButtonPrimaryOnDark>(Resource.Id.buttonGetStarted);
            btnStart.Text = StringResource.get_started;
            // Stays hidden until UpdatePageControl reports the last slide.
            btnStart.Visibility = ViewStates.Gone;
            btnStart.Click += StartClick;
        }

        /// <summary>
        /// The indicator follows the pager; the last slide swaps Next for Get started.
        /// </summary>
        internal void UpdatePageControl(int index)
        {
            pagecontrol.CurrentPage = index;
            // With three slides, index 2 makes last true, so Next is hidden and Get started shown;
            // indexes 0 and 1 give the reverse.
            bool last = index == adapter.ItemCount - 1;
            btnNext.Visibility = last ? ViewStates.Gone : ViewStates.Visible;
            btnStart.Visibility = last ? ViewStates.Visible : ViewStates.Gone;
        }

        private void StartClick(object sender, EventArgs e)
        {
            if (HelpAndSupportActivity.NavigatedFromTheHelpPage)
            {
                // The flag is cleared before the landing page opens, so a later visit that did not
                // start from help only closes the guide.
                HelpAndSupportActivity.NavigatedFromTheHelpPage = false;
                TransitionHelper.StartActivity<ProofOfPostageLandingPageActivity>(this, thisViewType);
            }
            // Runs on both paths, so the guide finishes whether or not the landing page was
            // opened.
            Finish();
        }
    }

    /// <summary>
    /// The slides of the proof-of-posting guide; tealiumViewTypes names each slide for analytics.
    /// </summary>
    internal class ProofOfPostagePreviewAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// One view type per slide, in the same order as slides; being static, it can be read
        /// without an adapter instance.
        /// </summary>
        public static readonly TealiumViewType[] tealiumViewTypes =
        {
            TealiumViewType.ProofOfPostingPreviewPageOne, TealiumViewType.ProofOfPostingPreviewPageTwo, TealiumViewType.ProofOfPostingPreviewPageThree
        };

        private readonly Activity activity;
        /// <summary>
        /// Fixed content; ItemCount, and through it the page indicator and the last-slide test,
        /// derive from these three entries.
        /// </summary>
        private readonly List<OnboardingModel> slides = new List<OnboardingModel>
        {
            new OnboardingModel { Title = StringResource.proof_of_posting_for_your_items, Message = StringResource.get_a_free_certificate_of_posting_, Image = Resource.Drawable.icon_proofofpost },
            new OnboardingModel { Title = StringResource.all_your_certificates_in_one_place, Message = StringResource.your_certificates_are_kept_, Image = Resource.Drawable.posting_now },
            new OnboardingModel { Title = StringResource.track_what_you_have_sent, Message = StringResource.open_a_certificate_to_see_, Image = Resource.Drawable.permanent_post_office }
        };

        public ProofOfPostagePreviewAdapter(Activity activity)
        {
            this.activity = activity;
        }

        public override int ItemCount => slides.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Every slide uses the same view holder and layout, so viewType is ignored and the
            // type test in OnBindViewHolder always matches.
            return new TrackAnItemPreviewLayoutOneViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.PreviewTrackAnItemLayoutOne, parent, false));
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is TrackAnItemPreviewLayoutOneViewHolder slide)
            {
                var item = slides[position];
                // The activity is kept only to style these texts; both colour bands are set again
                // on every bind because recycled views may be reused.
                FontHelper.SetStyle(activity, slide.Title, item.Title, FontSizeType.Medium, FontFaceType.MediumItalic, ColorHelper.WarmRedHexB70D12);
                FontHelper.SetStyle(activity, slide.Message, item.Message, FontSizeType.Small, FontFaceType.Regular, ColorHelper.WhiteHexFFFFFF);
                slide.ImageView.SetImageResource(item.Image);
                slide.LinearLayoutTop.SetBackgroundColor(ColorHelper.TintOrangeHexFFBD80);
                slide.LinearLayoutBottom.SetBackgroundColor(ColorHelper.RedHexD40918);
            }
        }
    }
}
