/*
 * Shows a swipeable preview of delivery-preference cards, then closes or moves on to another
 * screen when the user is done. OnCreate copies the fixed card array from
 * DeliveryPreferencesDataClass into carouselData. It hands that list to
 * DeliveryPreferencesPreviewAdapter for a horizontal ViewPager2 and sizes the page indicator from
 * the same count. UpdatePageControl and UpdatePageButtons keep the indicator and the Next/Start
 * buttons in step with a page index, and they treat the adapter's last item as the final page.
 * Close and Start both finish the activity. When a static flag on HelpAndSupportActivity is set,
 * Start first clears it and opens the address screen.
 */
using Android.App;
using Android.Views;
using SelveTor.Droid.Base;
using SelveTor.Droid.JourneyMyAccount;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperUI;
using Library.SelveTor.Shared.Models;
using System.Collections.Generic;
using SelveTor.Droid.RecycleView.Adapter;
using Library.SelveTor.Portable.Tealium;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Widget;
using System;
using Android.Content.PM;
using SelveTor.Droid.HelperGeneral;
using Library.SelveTor.Portable.Network;
using Library.SelveTor.Portable.Utils;
using Android.Text;
using Library.SelveTor.Shared.Tealium;
using Library.SelveTor.Shared.Helper;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using SelveTor.Droid.Activities;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.RecycleView.Adapter;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Models;
using SelveTor.Droid.JourneyMyAccount;

namespace SelveTor.Droid.JourneyMyAccount
{
    /// <summary>
    /// Holds the preview's card content. The adapter reads Title, Message, Message2, Image and
    /// BackgroundColor from each entry and takes the title colour from its own code rather than
    /// from TextColor.
    /// </summary>
    class DeliveryPreferencesDataClass
    {
        public readonly OnboardingModel[] data = {
                new OnboardingModel() {
                    Title = StringResource.set_your_safeplace,
                    Message = StringResource.set_your_preferred_safeplace_android,
                    Message2 = StringResource.available_for_all_products_,
                    Image  = Resource.Drawable.safeplace_location,
                    TextColor = ColorHelper.WarmRedHexB70D12,
                    BackgroundColor = ColorHelper.TintYellowHexFEEB87,
                }
            };
    }


    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    class DeliveryPreferencesPreviewActivity : BaseActivity
    {
        /// <summary>
        /// Returning null supplies no view type for render tracking on this screen.
        /// </summary>
        override public TealiumViewType ViewToTrackOnRender => null;

        private PageControl pagecontrol;
        private ButtonNoBackground btnClose;

        private ButtonPrimaryOnDark btnStart;
        private ButtonSecondaryOnDark btnNext;

        ViewPager2 viewpager;
        private DeliveryPreferencesPreviewAdapter adapter;
        List<OnboardingModel> carouselData = new List<OnboardingModel>();
        
        private DeliveryPreferencesDataClass trackData;

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.delivery_preferences_preview_landingpage);

            trackData = new DeliveryPreferencesDataClass();

            btnClose = FindViewById<ButtonNoBackground>(Resource.Id.btnClose);
            btnClose.Text = StringResource.close;
            btnClose.SetTextColor(ColorHelper.RedHexD40918);
            btnClose.Click += BtnCloseClick;

            // The list is filled from the array's entries, so the adapter's ItemCount and
            // pagecontrol.Pages share one count, which is 1 here.
            carouselData.AddRange(trackData.data);

            adapter = new DeliveryPreferencesPreviewAdapter(carouselData, this);

            viewpager = FindViewById<ViewPager2>(Resource.Id.viewpager);
            viewpager.Orientation = ViewPager2.OrientationHorizontal;
            // The callback reaches this activity only through a weak reference, so registering it
            // does not extend the activity's lifetime.
            viewpager.RegisterOnPageChangeCallback(new DeliveryPreferencesPreviewPagerCallback(this));
            viewpager.Adapter = adapter;

            pagecontrol = FindViewById<PageControl>(Resource.Id.pageControl);
            pagecontrol.CurrentPage = 0;
            pagecontrol.Pages = carouselData.Count;
            pagecontrol.PageIndicatorTintColor = ColorHelper.WhiteHexFFFFFF;
            pagecontrol.CurrentPageIndicatorTintColor = ColorHelper.WhiteHexFFFFFF;
            pagecontrol.normal_dot = Resource.Drawable.pageindicatior_normal_dot_invert;
            pagecontrol.selected_dot = Resource.Drawable.pageindicatior_selected_dot_invert;
            // The indicator starts hidden, and only UpdatePageButtons makes it visible.
            pagecontrol.Visibility = ViewStates.Gone;

            btnNext = FindViewById<ButtonSecondaryOnDark>(Resource.Id.btnNext);
            btnNext.Text = StringResource.next;
            btnNext.Visibility = ViewStates.Gone;
            btnNext.Click += NextClick;

            // Start is visible and Next hidden from the outset, which is the state
            // UpdatePageButtons gives the last page; with the single card, page 0 is already the
            // last.
            btnStart = FindViewById<ButtonPrimaryOnDark>(Resource.Id.btnStart);
            btnStart.Text = StringResource.get_started;
            btnStart.Visibility = ViewStates.Visible;
            btnStart.Click += StartClick;
        }

        /// <summary>
        /// Handlers are detached after the base call, and the null checks skip any button field
        /// that was never assigned.
        /// </summary>
        protected override void OnDestroy()
        {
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
        }

        /// <summary>
        /// An index equal to ItemCount - 1 marks the last page. With one card, index 0 shows Start
        /// and hides Next, and any earlier index shows Next instead. If adapter is null, the lifted
        /// comparison is false, so Next is shown.
        /// </summary>
        internal void UpdatePageButtons(int index)
        {
            pagecontrol.Visibility = ViewStates.Visible;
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
            Finish();
        }

        /// <summary>
        /// Advances one animated page only while a further page exists. With Pages = 1 and
        /// CurrentItem 0, the test 1 &lt;= 0 fails and nothing happens. A null pagecontrol also
        /// makes the comparison false.
        /// </summary>
        void NextClick(object sender, EventArgs e)
        {
            if (viewpager != null)
            {
                if (viewpager.CurrentItem + 1 <= pagecontrol?.Pages - 1)
                {
                    viewpager.SetCurrentItem(viewpager.CurrentItem + 1, true);
                }
            }
        }

        void StartClick(object sender, EventArgs e)
        {
            // The static flag is reset before navigating, so a later visit to this screen does not
            // redirect again. The address screen is started with clear-top/single-top, and Finish
            // runs on both paths.
            if(HelpAndSupportActivity.NavigatedFromTheHelpPage)
            {
                HelpAndSupportActivity.NavigatedFromTheHelpPage = false;

                TransitionHelper.StartActivityClearSingleTop<MyAccountAddressActivity>(this, FooterViewType.None, TransitionAnimationType.None);
            }
            Finish();
        }
    }

}
