/*
 * Full-screen how-it-works carousel made of a horizontal ViewPager2 fed by
 * SendAnItemPreviewAdapter, a dot PageControl, and Close, Next and Get started buttons. A
 * SendAnItemPreviewPagerCallback reports scroll positions back through UpdatePageControl. That
 * method moves the dot and swaps Next for Get started on the last slide. Close and Get started
 * both finish the activity, and Get started also reopens SendAnItemActivity when the help page
 * flag is set.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using AndroidX.ViewPager2.Widget;
using SelveTor.Droid.Activities;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyAnonymous;
using Library.SelveTor.Portable;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Models;
using Library.SelveTor.Portable.SharedResources;

namespace SelveTor.Droid.JourneySendAnItem
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class SendAnItemPreviewActivity : BaseActivity
    {
        private PageControl pagecontrol;
        private ButtonNoBackground btnClose;
        private ButtonPrimaryOnDark btnStart;
        private ButtonSecondaryOnDark btnNext;
        private ViewPager2 viewpager;
        private SendAnItemPreviewAdapter adapter;

        /// <summary>
        /// Source of the slides; its data entries are copied into carouselData, the list that both
        /// the adapter and the page count read.
        /// </summary>
        private SendAnItemDataClass sendAnItemData = new SendAnItemDataClass();
        private List<OnboardingModel> carouselData = new List<OnboardingModel>();

        public override TealiumViewType ViewToTrackOnRender => null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_send_an_item_preview);
            btnClose = FindViewById<ButtonNoBackground>(Resource.Id.btn_close);
            btnClose.Text = StringResource.close;
            btnClose.SetTextColor(ColorHelper.RedHexD40918);
            btnClose.Click += BtnCloseClick;

            carouselData.AddRange(sendAnItemData.data);
            adapter = new SendAnItemPreviewAdapter(carouselData, this);
            viewpager = FindViewById<ViewPager2>(Resource.Id.viewpager);
            viewpager.Orientation = ViewPager2.OrientationHorizontal;
            viewpager.RegisterOnPageChangeCallback(new SendAnItemPreviewPagerCallback(this));
            viewpager.Adapter = adapter;

            pagecontrol = FindViewById<PageControl>(Resource.Id.pageControl);
            // Pages is set from the same list the adapter shows, so the dot count and the slide
            // count match.
            pagecontrol.CurrentPage = 0;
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
            // Hidden at start; UpdatePageButtons shows it only on the final slide.
            btnStart.Visibility = Android.Views.ViewStates.Gone;
            btnStart.Click += StartClick;
        }

        protected override void OnDestroy()
        {
            // Handlers are detached only from buttons that were found, matching the subscriptions
            // made in OnCreate.
            base.OnDestroy();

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

        internal void UpdatePageControl(int index)
        {
            pagecontrol.CurrentPage = index;
            UpdatePageButtons(index);
        }

        internal void UpdatePageButtons(int index)
        {
            // Also makes the dots visible on every update, whatever their initial layout state.
            pagecontrol.Visibility = Android.Views.ViewStates.Visible;

            // With, say, 4 slides the last index is 3, so index 3 shows Get started and indexes 0
            // to 2 show Next. If adapter were null, the lifted comparison is false and Next stays.
            if (index == adapter?.ItemCount - 1)
            {
                btnNext.Visibility = Android.Views.ViewStates.Gone;
                btnStart.Visibility = Android.Views.ViewStates.Visible;
            }
            else
            {
                btnNext.Visibility = Android.Views.ViewStates.Visible;
                btnStart.Visibility = Android.Views.ViewStates.Gone;
            }
        }

        private void BtnCloseClick(object sender, System.EventArgs e)
        {
            Finish();
        }

        private void NextClick(object sender, System.EventArgs e)
        {
            // Advances only while another slide exists: with 4 pages at index 3, the check 4 <= 3
            // fails. A null pagecontrol makes the comparison false, so nothing moves.
            if (viewpager != null && viewpager.CurrentItem + 1 <= pagecontrol?.Pages - 1)
            {
                viewpager.SetCurrentItem(viewpager.CurrentItem + 1, true);
            }
        }

        private void StartClick(object sender, System.EventArgs e)
        {
            // The static flag is reset before navigating, so it triggers only one return to
            // SendAnItemActivity; the preview then finishes either way.
            if(HelpAndSupportActivity.NavigatedFromTheHelpPage)
            {
                HelpAndSupportActivity.NavigatedFromTheHelpPage = false;
                TransitionHelper.StartActivityClearSingleTop<SendAnItemActivity>(this, FooterViewType.MoreInformation);
            }                
                   
            Finish();
        }
    }
}
