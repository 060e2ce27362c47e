/*
 * Shows a list of promotions as a swipeable, non-draggable bottom sheet with a page indicator, a
 * Next button and a Close button. With more than one promotion, the list is padded with a copy of
 * the last item in front and a copy of the first item at the end. The pager starts on the first
 * real item, and page-selected callbacks are mapped back to an indicator index. With exactly one
 * promotion the pager shows it plainly and hides Next and the indicator. With none, an event is
 * logged and no adapter is set. Close dismisses the sheet and then runs the optional refresh
 * callback.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Widget;
using Google.Android.Material.BottomSheet;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.RecycleView.Adapter;
using System;
using System.Collections.Generic;
using Java.Interop;
using Console = System.Console;


namespace SelveTor.Droid.JourneyD2DPromotions
{
    internal class D2DPromotionBottomSheetFragment : BottomSheetDialogFragment, RecyclerView.IOnItemTouchListener
    {
        private BottomSheetBehavior _behavior;
        private RMButtonSecondary _btn_next;
        private PageControl _pagecontrol;
        private ViewPager2 _viewPager;
        private D2DPromotionPreviewAdapter _adapter;
        /// <summary>
        /// This is optional and invoked after dismissal. It is also handed to the adapter, which
        /// may call it itself.
        /// </summary>
        private Action _refreshMessages = null;
        private List<Promotion> _promotions = null;
        private ButtonNoBackground _btnClose;
        private NestedScrollView _nestedScroll;
        /// <summary>
        /// This is the padded list the pager uses when there are several promotions. It stays empty
        /// for zero or one promotion.
        /// </summary>
        private List<Promotion> _promotionCollection;

        /// <summary>
        /// Android recreates fragments through this constructor. An instance built this way has a
        /// null promotion list and takes the "none" path in OnCreateView.
        /// </summary>
        public D2DPromotionBottomSheetFragment()
        {
        }

        public D2DPromotionBottomSheetFragment(List<Promotion> promotion, Action refreshMessages = null)
        {
            _promotions = promotion;
            _refreshMessages = refreshMessages;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Activity?.Window?.SetSoftInputMode(SoftInput.AdjustPan);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var themeWrapper = new ContextThemeWrapper(Activity, Resource.Style.Widget_MaterialComponents_BottomSheetDialog);
            // Inflating through a theme-wrapped clone of the inflater applies the bottom sheet
            // dialog style to the layout.
            var view = inflater?.CloneInContext(themeWrapper)?.Inflate(Resource.Layout.fragment_d2d_ve103_promotion, container, false);
            var scrollView = view.FindViewById<NestedScrollView>(Resource.Id.bottom_sheet_image_scroll);
            // The scroll area is sized to the height returned by DeviceHelper.GetHeight for the
            // hosting activity.
            LinearLayout.LayoutParams parms = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, DeviceHelper.GetHeight(Activity));
            scrollView.LayoutParameters = parms;

            var layout = view.FindViewById<LinearLayout>(Resource.Id.bottom_sheet_layout);
            layout.SetBackgroundColor(ColorHelper.ClearHex00FFFFFF);

            _btnClose = view.FindViewById<ButtonNoBackground>(Resource.Id.btnCloseD2D);
            _btnClose.Text = StringResource.close;
            FontHelper.SetStyle(view.Context, _btnClose, StringResource.close, FontSizeType.Small, FontFaceType.Regular, ColorHelper.RedHexD40918);

            _btnClose.ContentDescription = AccessibilityResource.close;
            _btnClose.Click += BtnCloseClick;

            _viewPager = view.FindViewById<ViewPager2>(Resource.Id._viewPager);
            _viewPager.Orientation = ViewPager2.OrientationHorizontal;
            // This keeps one neighbouring page on each side laid out beyond the visible one.
            _viewPager.OffscreenPageLimit = 1;
            _pagecontrol = view.FindViewById<PageControl>(Resource.Id._pageControl);
            // The indicator counts only real promotions, not the two padding copies.
            _pagecontrol.Pages = _promotions?.Count ?? 0;
            _pagecontrol.PageIndicatorTintColor = ColorHelper.RMGreyHexDADADA;
            _pagecontrol.CurrentPageIndicatorTintColor = ColorHelper.RedHexD40918;
            _pagecontrol.CurrentPage = 0;

            _promotionCollection = new List<Promotion>();
            if (_promotions is null || _promotions.Count == 0)
            {
                SentryAnalyticsHelper.TrackEvent(typeof(D2DPromotionBottomSheetFragment), "promotion is null or count is 0", null, sentryTraceId: "OnCreateView");
            }
            else if (_promotions.Count > 1)
            {
                _promotionCollection.AddRange(_promotions);

                int count = _promotions.Count;

                _promotionCollection.Add(_promotions[0]);
                // Example: for promotions A, B and C the padded list becomes C, A, B, C, A, with 5
                // items.
                _promotionCollection.Insert(0, _promotions[count - 1]);
                
                _adapter = new D2DPromotionPreviewAdapter(_promotionCollection, Activity, this, _refreshMessages);
                _viewPager.Adapter = _adapter;
                _viewPager.SetClipToPadding(false);
                // Item 1 is the first real promotion, because item 0 is the padding copy of the
                // last one.
                _viewPager.SetCurrentItem(1, false);

                _viewPager.RegisterOnPageChangeCallback(new D2DPromotionPreviewPagerCallback((position) => { PositionChanged(position); }));

                // ViewPager2 hosts its pages in an internal RecyclerView as its first child.
                // Scroll and touch listeners are attached to that view.
                if (_viewPager.ChildCount > 0)
                {
                    if (_viewPager.GetChildAt(0) is RecyclerView recyclerView)
                    {
                        recyclerView.AddOnScrollListener(new PromotionsOnScrollListener(_promotionCollection));
                        recyclerView.AddOnItemTouchListener(this);
                    }
                }
            }
            else
            {
                _adapter = new D2DPromotionPreviewAdapter(_promotions, Activity, this, _refreshMessages);
                _viewPager.Adapter = _adapter;
                _viewPager.SetClipToPadding(false);
                _viewPager.SetCurrentItem(0, false);
            }

            _btn_next = view.FindViewById<RMButtonSecondary>(Resource.Id.btn_next);
            _btn_next.Text = StringResource.next;
            _btn_next.Click += BtnNextClick;

            // Only a list with more than one promotion shows Next and the indicator. This is the
            // only case in which Next can run, with the padded list holding at least 4 items.
            if (_promotions?.Count > 1)
            {
                _btn_next.Visibility = ViewStates.Visible;
                _pagecontrol.Visibility = ViewStates.Visible;
            }
            else
            {
                _btn_next.Visibility = ViewStates.Gone;
                _pagecontrol.Visibility = ViewStates.Gone;
            }

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            if (Dialog is BottomSheetDialog)
            {
                _behavior = (Dialog as BottomSheetDialog).Behavior;
                _behavior.State = BottomSheetBehavior.StateExpanded;
                // Dragging is turned off so the sheet stays expanded and is closed only through
                // Close or the dialog itself.
                _behavior.Draggable = false;
            }
        }

        public override void OnDestroy()
        {
            // The click handlers are unsubscribed here so the buttons no longer reference this
            // fragment's methods.
            base.OnDestroy();
            if (_btn_next != null)
            {
                _btn_next.Click -= BtnNextClick;
            }

            if (_btnClose != null)
            {
                _btnClose.Click -= BtnCloseClick;
            }
        }

        /// <summary>
        /// This sets the indicator directly with no bounds check against its page count.
        /// </summary>
        public void UpdatePageControl(int index)
        {
            if (_pagecontrol != null)
            {
                _pagecontrol.CurrentPage = index;
            }
        }

        public void PositionChanged(int position)
        {
            try
            {
                if (_promotionCollection is null || _promotionCollection.Count == 0 || _pagecontrol is null)
                {
                    return;
                }

                // Worked example with A, B and C (a padded count of 5): position 1 gives 1 % 5 - 1
                // = 0, position 3 gives 2, and position 0 gives 0 directly.
                var index = position == 0 ? position : position % _promotionCollection.Count - 1;
                if (index >= _promotionCollection.Count)
                {
                    return;
                }

                _pagecontrol.CurrentPage = index;

            }
            catch (Exception e)
            {
                // Any exception while mapping the position is logged here instead of propagating
                // out of the pager callback.
                SentryAnalyticsHelper.TrackException(typeof(D2DPromotionBottomSheetFragment), e, "PositionChanged");
            }
        }

        /// <summary>
        /// This always returns false, so the RecyclerView keeps the touch. The parent scroll is
        /// asked not to intercept move events only when _nestedScroll is set.
        /// </summary>
        public bool OnInterceptTouchEvent(RecyclerView recyclerView, MotionEvent motionEvent)
        {
            if (_nestedScroll != null)
            {
                if (motionEvent.Action == MotionEventActions.Move)
                {
                    _nestedScroll.RequestDisallowInterceptTouchEvent(true);
                }
            }

            return false;
        }

        public void OnRequestDisallowInterceptTouchEvent(bool disallow)
        {
        }

        public void OnTouchEvent(RecyclerView recyclerView, MotionEvent @event)
        {
        }

        private void BtnCloseClick(object sender, EventArgs e)
        {
            Dismiss();
            _refreshMessages?.Invoke();
        }

        private void BtnNextClick(object sender, EventArgs e)
        {
            // The next index wraps by the padded count. With 5 items, moving from item 4 goes to
            // item 0.
            _viewPager.SetCurrentItem((_viewPager.CurrentItem + 1) % _promotionCollection.Count, true);
        }

    }

    /// <summary>
    /// This forwards each selected page position from ViewPager2 to the action it was given, which
    /// is PositionChanged here.
    /// </summary>
    internal class D2DPromotionPreviewPagerCallback : ViewPager2.OnPageChangeCallback
    {
        private readonly Action<int> _positionChangedAction = null;

        public D2DPromotionPreviewPagerCallback(Action<int> positionChangedAction)
        {
            _positionChangedAction = positionChangedAction;
        }

        public override void OnPageSelected(int position)
        {
            base.OnPageSelected(position);
            _positionChangedAction?.Invoke(position);
        }

    }
}
