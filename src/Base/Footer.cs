/*
 * Drives an activity's five-tab bottom navigation bar. It finds the tab views in the activity
 * layout, styles them, highlights the tab for the current screen and slides an indicator bar under
 * whichever tab is touched. On finger-up the indicator animates first; after a delay matching the
 * slide, the tab's activity is started with clear-top and single-top flags and a Tealium event is
 * logged. If an IExecuteHold is registered through AddExecuteHold, navigation is deferred until
 * that hold is released, and only the latest pending start is kept. The handlers are stored so the
 * owner can detach them with UnSubscribeClickEvents.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Views.Accessibility;
using Action = System.Action;
using Android.Widget;

using SelveTor.Droid.Activities;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.Interface;
using SelveTor.Droid.JourneySendAnItem;
using SelveTor.Droid.JourneyServicesNearYou;
using SelveTor.Droid.JourneyTrackAnItem;

using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;


namespace SelveTor.Droid.Base
{
    /// <summary>
    /// Binds to views in the single activity passed in and keeps references to them, and to the
    /// activity, for its whole lifetime.
    /// </summary>
    public class Footer
    {
        private readonly Activity activity;
        /// <summary>
        /// The tab treated as selected. It is set by the constructor, updated on a tap only after
        /// the animation delay, and read both for highlighting and as the starting point of the
        /// indicator's travel.
        /// </summary>
        private FooterViewType currentViewType;

        private LinearLayoutSingleClick linear_layout_footer_home, linear_layout_footer_track, linear_layout_footer_send, linear_layout_footer_find, linear_layout_footer_more;
        /// <summary>
        /// Each icon is swapped between its unselected drawable (01 suffix) and its selected
        /// drawable (02 suffix) by SetUpCorrectFooterImage.
        /// </summary>
        private ImageView image_view_footer_home, image_view_footer_track, image_view_footer_send, image_view_footer_find, image_view_footer_more;
        private TextviewPrimary text_view_footer_home, text_view_footer_track, text_view_footer_send, text_view_footer_find, text_view_footer_more;

        // Variables used to remove OnClick Events on Footer Buttons on OnDestroy
        private IExecuteHold ExecuteHold;
        /// <summary>
        /// Handlers are kept in fields because removing a lambda from an event needs the same
        /// delegate instance that was added.
        /// </summary>
        private EventHandler<View.TouchEventArgs> homeTouchHandler;
        private EventHandler<View.TouchEventArgs> trackTouchHandler;
        private EventHandler<View.TouchEventArgs> sendTouchHandler;
        private EventHandler<View.TouchEventArgs> findTouchHandler;
        private EventHandler<View.TouchEventArgs> moreTouchHandler;

        // Variables used for the long click event on the buttons
        private EventHandler<View.LongClickEventArgs> homeLongClickHandler;
        /// <summary>
        /// These follow the same rule as the touch handlers above and are removed together with
        /// them in UnSubscribeClickEvents.
        /// </summary>
        private EventHandler<View.LongClickEventArgs> trackLongClickHandler;
        private EventHandler<View.LongClickEventArgs> sendLongClickHandler;
        private EventHandler<View.LongClickEventArgs> findLongClickHandler;
        private EventHandler<View.LongClickEventArgs> moreLongClickHandler;

        /// <summary>
        /// Optional callback that runs before the first navigation this footer starts and is then
        /// cleared, so later taps do not run it again.
        /// </summary>
        private Action footerAction;
        /// <summary>
        /// The navigation waiting for the hold to be released. Each deferred tap overwrites it, so
        /// only the last one runs.
        /// </summary>
        private Action pendingStartAction;
        /// <summary>
        /// Prevents a second ReleaseHandler subscription on the current hold. AddExecuteHold resets
        /// it, so a newly registered hold gets its own subscriber.
        /// </summary>
        private bool releaseSubscribed;

        // Additions for sliding tabs
        private LinearLayout _tabContainer;
        /// <summary>
        /// One fifth of the container width, computed on each layout pass. It stays zero until the
        /// first pass, and AnimateIndicatorBarToTab treats zero as not yet measured.
        /// </summary>
        private int _tabWidth;
        private View _indicatorBar;
        /// <summary>
        /// Ensures the initial placement of the indicator happens only on the first layout pass;
        /// later passes only resize the bar.
        /// </summary>
        private bool _firstLoad = true;

        /// <summary>
        /// Order matters here: the views must be found before images, accessibility text and
        /// handlers are applied to them. thisViewType defaults to Home, and footerAction may be
        /// null.
        /// </summary>
        public Footer(Activity activity, FooterViewType thisViewType = FooterViewType.Home, Action footerAction = null)
        {
            this.activity = activity;
            currentViewType = thisViewType;
            this.footerAction = footerAction;

            InitializeFooterButtons();
            SetUpCorrectFooterImage();
            SetUpAccessibilityProperties();
            SetUpButtonTouches();
        }

        /// <summary>
        /// Looks up every footer view by id in the activity's current content view, so the layout
        /// must already be set. FindViewById returns null for an absent id, and the styling calls
        /// below use the results directly.
        /// </summary>
        private void InitializeFooterButtons()
        {
            // Home button initialization
            linear_layout_footer_home = activity.FindViewById<LinearLayoutSingleClick>(Resource.Id.linear_layout_footer_home);
            image_view_footer_home = activity.FindViewById<ImageView>(Resource.Id.image_view_footer_home);
            text_view_footer_home = activity.FindViewById<TextviewPrimary>(Resource.Id.text_view_footer_home);

            // Track & Trace button initialization
            linear_layout_footer_track = activity.FindViewById<LinearLayoutSingleClick>(Resource.Id.linear_layout_footer_track);
            image_view_footer_track = activity.FindViewById<ImageView>(Resource.Id.image_view_footer_track);
            text_view_footer_track = activity.FindViewById<TextviewPrimary>(Resource.Id.text_view_footer_track);

            // Send & Receive button initialization
            linear_layout_footer_send = activity.FindViewById<LinearLayoutSingleClick>(Resource.Id.linear_layout_footer_send);
            image_view_footer_send = activity.FindViewById<ImageView>(Resource.Id.image_view_footer_send);
            text_view_footer_send = activity.FindViewById<TextviewPrimary>(Resource.Id.text_view_footer_send);

            // Services Near You button initialization
            linear_layout_footer_find = activity.FindViewById<LinearLayoutSingleClick>(Resource.Id.linear_layout_footer_find);
            image_view_footer_find = activity.FindViewById<ImageView>(Resource.Id.image_view_footer_find);
            text_view_footer_find = activity.FindViewById<TextviewPrimary>(Resource.Id.text_view_footer_find);

            // More Options button initialization
            linear_layout_footer_more = activity.FindViewById<LinearLayoutSingleClick>(Resource.Id.linear_layout_footer_more);
            image_view_footer_more = activity.FindViewById<ImageView>(Resource.Id.image_view_footer_more);
            text_view_footer_more = activity.FindViewById<TextviewPrimary>(Resource.Id.text_view_footer_more);

            // Set style on footer buttons
            FontHelper.SetStyle(activity, text_view_footer_home, StringResource.home, FontSizeType.Small, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(activity, text_view_footer_track, StringResource.track, FontSizeType.Small, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(activity, text_view_footer_send, StringResource.send, FontSizeType.Small, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(activity, text_view_footer_find, StringResource.find, FontSizeType.Small, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(activity, text_view_footer_more, StringResource.more, FontSizeType.Small, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

            // get references to the animation ui objects.
            _tabContainer = activity.FindViewById<LinearLayout>(Resource.Id.linear_layout_footer);
            _indicatorBar = activity.FindViewById<View>(Resource.Id.view_footer_indicator_bar);

            // * need to acheive final sizes/positions in order to apply required animation *
            // this event listnener will make sure the widths/positions are accurate before attempting the sliding.
            _tabContainer.ViewTreeObserver.GlobalLayout += (s, e) =>
            {
                // Runs on every global layout pass, so the width follows size changes. With five
                // equal tabs, a 1080 px container gives 216 px per tab.
                _tabWidth = _tabContainer.Width / 5;

                // The layout params are read, changed and assigned back so the bar is laid out
                // again at the new tab width.
                var layoutParams = _indicatorBar.LayoutParameters;
                layoutParams.Width = _tabWidth;
                _indicatorBar.LayoutParameters = layoutParams;

                // move the indicator to the current tab.
                if (_firstLoad)
                {
                    // On the first layout only, the bar jumps to the starting tab without
                    // animation. The returned duration is not needed here.
                    _firstLoad = false;
                    AnimateIndicatorBarToTab(currentViewType, false, out int animationDuration);
                }
            };
        }

        /// <summary>
        /// Registers the hold that StartActivity defers navigation through, replacing any earlier
        /// one. Clearing the flag makes the next deferred start subscribe to this hold's
        /// ReleaseHandler.
        /// </summary>
        public void AddExecuteHold(IExecuteHold executeHold)
        {
            ExecuteHold = executeHold;
            releaseSubscribed = false;
        }

        private void SetUpAccessibilityProperties()
        {
            // Descriptions go on the container layouts, which are the views that receive the touch
            // and long-click handlers.
            linear_layout_footer_home.ContentDescription                = AccessibilityResource.home_button;
            linear_layout_footer_track.ContentDescription               = AccessibilityResource.track_an_item_button;
            linear_layout_footer_find.ContentDescription                = AccessibilityResource.find_services_button;
            linear_layout_footer_send.ContentDescription                = AccessibilityResource.send_an_item_button;
            linear_layout_footer_more.ContentDescription                = AccessibilityResource.more_options_button;
        }

        private void SetUpCorrectFooterImage()
        {
            // Every tab first gets its unselected drawable at normal scale (1.2 for More), which
            // also undoes the shrink applied by a long press. The current tab is then switched to
            // its selected drawable.
            SetImageResourceAndScale(image_view_footer_home, Resource.Drawable.tab_home_01b, 1.0f);
            SetImageResourceAndScale(image_view_footer_track, Resource.Drawable.tab_track_and_trace_01a, 1.0f);
            SetImageResourceAndScale(image_view_footer_send, Resource.Drawable.tab_send_item_01a, 1.0f);
            SetImageResourceAndScale(image_view_footer_find, Resource.Drawable.tab_services_nearby_01a, 1.0f);
            SetImageResourceAndScale(image_view_footer_more, Resource.Drawable.tab_more_option_01a, 1.2f);

            // A view type that matches none of the five cases leaves every tab showing as
            // unselected.
            switch (currentViewType)
            {
                case FooterViewType.Home:
                    image_view_footer_home.SetImageResource(Resource.Drawable.tab_home_02b);
                    text_view_footer_home.SetTextColor(ResourcesHelper.GetColor(activity, Resource.Color.brand_3_grey_2a2a2d));
                    break;

                case FooterViewType.Track:
                    image_view_footer_track.SetImageResource(Resource.Drawable.tab_track_and_trace_02a);
                    text_view_footer_track.SetTextColor(ResourcesHelper.GetColor(activity, Resource.Color.brand_3_grey_2a2a2d));
                    break;

                case FooterViewType.Send:
                    image_view_footer_send.SetImageResource(Resource.Drawable.tab_send_item_02a);
                    text_view_footer_send.SetTextColor(ResourcesHelper.GetColor(activity, Resource.Color.brand_3_grey_2a2a2d));
                    break;

                case FooterViewType.Find:
                    image_view_footer_find.SetImageResource(Resource.Drawable.tab_services_nearby_02a);
                    text_view_footer_find.SetTextColor(ResourcesHelper.GetColor(activity, Resource.Color.brand_3_grey_2a2a2d));
                    break;

                case FooterViewType.More:
                    image_view_footer_more.SetImageResource(Resource.Drawable.tab_more_option_02a);
                    text_view_footer_more.SetTextColor(ResourcesHelper.GetColor(activity, Resource.Color.brand_3_grey_2a2a2d));
                    break;
            }
        }

        /// <summary>
        /// Each tab pairs its view type with the activity it opens and the Tealium event logged on
        /// a tap. The generated handlers are written into the fields that UnSubscribeClickEvents
        /// later removes.
        /// </summary>
        private void SetUpButtonTouches()
        {
            // Setting up home footer button on touch listeners.
            SetButtonTouchListener(linear_layout_footer_home, FooterViewType.Home, typeof(HomeMainMenuActivity),
                TealiumViewType.Footer.HomeEvent, out homeTouchHandler, out homeLongClickHandler);

            // Setting up track footer button on touch listeners.
            SetButtonTouchListener(linear_layout_footer_track, FooterViewType.Track, typeof(TrackAnItemActivity),
                TealiumViewType.Footer.TrackEvent, out trackTouchHandler, out trackLongClickHandler);

            // Setting up send footer button on touch listeners.
            SetButtonTouchListener(linear_layout_footer_send, FooterViewType.Send, typeof(SendAnItemActivity),
                TealiumViewType.Footer.SendEvent, out sendTouchHandler, out sendLongClickHandler);

            // Setting up find footer button on touch listeners.
            SetButtonTouchListener(linear_layout_footer_find, FooterViewType.Find, typeof(ServicesNearYouActivity),
                TealiumViewType.Footer.FindEvent, out findTouchHandler, out findLongClickHandler);

            // Setting up more footer button on touch listeners.
            SetButtonTouchListener(linear_layout_footer_more, FooterViewType.More, typeof(OtherServicesActivity),
                TealiumViewType.Footer.MoreEvent, out moreTouchHandler, out moreLongClickHandler);
        }

        /// <summary>
        /// Builds both handlers as closures over viewType, activityType and tealiumEvent,
        /// subscribes them, and returns them through out parameters so the caller can keep them for
        /// unsubscribing.
        /// </summary>
        private void SetButtonTouchListener(LinearLayoutSingleClick buttonLayout, FooterViewType viewType, Type activityType, TealiumEventType tealiumEvent,
            out EventHandler<View.TouchEventArgs> touchHandler, out EventHandler<View.LongClickEventArgs> longClickHandler)
        {
            // A long press restores the label styling and shrinks the pressed tab's icon to 0.75
            // (0.95 for More). Normal size returns when SetUpCorrectFooterImage runs after
            // navigation.
            longClickHandler = (s, e) =>
            {
                HideAllRedDots();
                ResetAllFooterImagesWithSize(viewType);
            };

            touchHandler = (sender, e) =>
            {
                // Only the finger-up action leads to navigation; down and move events pass through
                // untouched.
                if (e.Event.Action == MotionEventActions.Up)
                {
                    HideAllRedDots();
                    // This must run while currentViewType still holds the old tab, because the
                    // travel distance is measured from it. For example, Home to Find crosses 3
                    // tabs × 100 ms, so navigation waits 300 ms.
                    AnimateIndicatorBarToTab(viewType, true, out int animationDuration);
                    DelayHelper.Delay(animationDuration, () =>
                    {
                        // Both branches start the tab's activity and refresh the icons. Only a
                        // change of tab updates currentViewType, so tapping the current tab
                        // launches its activity again.
                        if (currentViewType != viewType)
                        {
                            currentViewType = viewType;
                            StartActivity(() =>
                            {
                                StartClearTop(activityType, viewType, tealiumEvent);
                            });
                            SetUpCorrectFooterImage();
                        }
                        else
                        {
                            StartActivity(() =>
                            {
                                StartClearTop(activityType, viewType, tealiumEvent);
                            });
                            SetUpCorrectFooterImage();
                        }
                    });
                }
                // Leaving the event unhandled lets the view's own touch processing, including
                // long-click detection, continue to run.
                e.Handled = false;
            };

            buttonLayout.LongClick += longClickHandler;
            buttonLayout.Touch += touchHandler;
        }

        /// <summary>
        /// Moves the indicator to the selected tab's slot and reports how long the move takes,
        /// based on how many tabs it crosses from currentViewType.
        /// </summary>
        private void AnimateIndicatorBarToTab(FooterViewType selectedFooterViewType, bool animate, out int animationDuration)
        {
            // Before the first layout the width is unknown, so nothing moves and the caller gets
            // zero delay.
            if (_tabWidth == 0)
            {
                animationDuration = 0;
                return;
            }

            // The index is the tab's position from left to right. Any type not listed counts as
            // Home.
            int selectedIndex = selectedFooterViewType switch
            {
                FooterViewType.Track => 1,
                FooterViewType.Send => 2,
                FooterViewType.Find => 3,
                FooterViewType.More => 4,
                // Default Home case.
                _ => 0,
            };

            int deselectedIndex = currentViewType switch
            {
                FooterViewType.Track => 1,
                FooterViewType.Send => 2,
                FooterViewType.Find => 3,
                FooterViewType.More => 4,
                // Default Home case.
                _ => 0,
            };

            // This is an absolute X position within the parent. For example, Send with 216 px tabs
            // gives 2 × 216 = 432.
            var indicatorTranslationX = selectedIndex * _tabWidth;

            int tabsDifference = Math.Abs(selectedIndex - deselectedIndex);

            int durationOfMove = 100;

            // The duration grows by 100 ms per tab crossed. Tapping the tab that is already
            // selected gives 0, so navigation follows at once.
            animationDuration = tabsDifference * durationOfMove;

            if (animate)
                _indicatorBar.Animate().X(indicatorTranslationX).SetDuration(animationDuration).Start();
            else
                _indicatorBar.Animate().X(indicatorTranslationX).SetDuration(0).Start();
        }

        /// <summary>
        /// Restores the default text, size, font and colour on all five labels, exactly as
        /// initialization does.
        /// </summary>
        private void HideAllRedDots()
        {
            FontHelper.SetStyle(activity, text_view_footer_home, StringResource.home, FontSizeType.Small, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(activity, text_view_footer_track, StringResource.track, FontSizeType.Small, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(activity, text_view_footer_send, StringResource.send, FontSizeType.Small, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(activity, text_view_footer_find, StringResource.find, FontSizeType.Small, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(activity, text_view_footer_more, StringResource.more, FontSizeType.Small, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
        }

        /// <summary>
        /// Affects only the given tab, setting its unselected drawable at a reduced scale as press
        /// feedback; other tabs are left as they are.
        /// </summary>
        private void ResetAllFooterImagesWithSize(FooterViewType footerViewType)
        {
            switch (footerViewType)
            {
                case FooterViewType.Home:
                    SetImageResourceAndScale(image_view_footer_home, Resource.Drawable.tab_home_01b, 0.75f);
                    FontHelper.SetStyle(activity, text_view_footer_home, StringResource.home, FontSizeType.Small, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
                    break;

                case FooterViewType.Track:
                    FontHelper.SetStyle(activity, text_view_footer_track, StringResource.track, FontSizeType.Small, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
                    SetImageResourceAndScale(image_view_footer_track, Resource.Drawable.tab_track_and_trace_01a, 0.75f);
                    break;

                case FooterViewType.Send:
                    FontHelper.SetStyle(activity, text_view_footer_send, StringResource.send, FontSizeType.Small, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
                    SetImageResourceAndScale(image_view_footer_send, Resource.Drawable.tab_send_item_01a, 0.75f);
                    break;

                case FooterViewType.Find:
                    FontHelper.SetStyle(activity, text_view_footer_find, StringResource.find, FontSizeType.Small, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
                    SetImageResourceAndScale(image_view_footer_find, Resource.Drawable.tab_services_nearby_01a, 0.75f);
                    break;

                case FooterViewType.More:
                    FontHelper.SetStyle(activity, text_view_footer_more, StringResource.more, FontSizeType.Small, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
                    SetImageResourceAndScale(image_view_footer_more, Resource.Drawable.tab_more_option_01a, 0.95f);
                    break;
            }
        }

        /// <summary>
        /// Scaling is applied on both axes around the view's pivot, so the layout size is unchanged
        /// and only the drawn icon grows or shrinks.
        /// </summary>
        private void SetImageResourceAndScale(ImageView imageView, int resourceId, float scaleSize)
        {
            imageView.SetImageResource(resourceId);
            imageView.ScaleX = scaleSize;
            imageView.ScaleY = scaleSize;
        }

        /// <summary>
        /// Logs the analytics event, then starts the target activity. With ClearTop and SingleTop,
        /// an existing instance of that activity in the task is reused and the activities above it
        /// are finished, instead of a new copy being stacked on top.
        /// </summary>
        private void StartClearTop(Type activityToStart, FooterViewType viewType, TealiumEventType footerTypeEvent)
        {
            // Track tap on footer with tealium
            TealiumHelper.TrackEvent(activity.Application, footerTypeEvent);

            Intent intent = new Intent(activity, activityToStart);
            intent.SetFlags(ActivityFlags.SingleTop | ActivityFlags.ClearTop);

            // Track From Footer
            if (viewType == FooterViewType.Track)
            {
                // The Track and Send tabs both add this same boolean extra; the other tabs add
                // none.
                intent.PutExtra("track_from_footer", true);
            }

            if (viewType == FooterViewType.Send)
            {
                intent.PutExtra("track_from_footer", true);
            }

            TransitionHelper.StartActivity(activity, intent, viewType, TransitionAnimationType.None);
        }

        /// <summary>
        /// Runs footerAction once, then either starts the navigation immediately or defers it
        /// through the registered hold.
        /// </summary>
        private void StartActivity(Action startAction)
        {
            footerAction?.Invoke();
            footerAction = null;

            // When a hold is registered, navigation waits until the hold is released. Each tap
            // keeps only the latest pending navigation, and a single release subscriber runs it.
            if (ExecuteHold != null)
            {
                // HoldAction fires on every deferred tap, and pendingStartAction is overwritten
                // each time. If two tabs are tapped before release, only the second one is
                // navigated to.
                ExecuteHold.HoldAction?.Invoke();
                pendingStartAction = startAction;
                if (!releaseSubscribed)
                {
                    releaseSubscribed = true;
                    // The subscriber reads the field at release time rather than capturing an
                    // action. It clears the field before invoking, so a second release with
                    // nothing pending does nothing.
                    ExecuteHold.ReleaseHandler += (s, e) =>
                    {
                        var action = pendingStartAction;
                        pendingStartAction = null;
                        action?.Invoke();
                    };
                }
                return;
            }
            startAction.Invoke();
        }

        /// <summary>
        /// Removes the exact delegates stored during setup. The null checks cover views that were
        /// not found in the layout.
        /// </summary>
        public void UnSubscribeClickEvents()
        {
            // Removing the existing touch event handlers for the 'home', 'track', 'send', 'find' and 'more' footer buttons.
            if (linear_layout_footer_home != null)
            {
                linear_layout_footer_home.Touch -= homeTouchHandler;
                linear_layout_footer_home.LongClick -= homeLongClickHandler;
            }

            if (linear_layout_footer_track != null)
            {
                linear_layout_footer_track.Touch -= trackTouchHandler;
                linear_layout_footer_track.LongClick -= trackLongClickHandler;
            }

            if (linear_layout_footer_send != null)
            {
                linear_layout_footer_send.Touch -= sendTouchHandler;
                linear_layout_footer_send.LongClick -= sendLongClickHandler;
            }

            if (linear_layout_footer_find != null)
            {
                linear_layout_footer_find.Touch -= findTouchHandler;
                linear_layout_footer_find.LongClick -= findLongClickHandler;
            }

            if (linear_layout_footer_more != null)
            {
                linear_layout_footer_more.Touch -= moreTouchHandler;
                linear_layout_footer_more.LongClick -= moreLongClickHandler;
            }
        }
    }
}
