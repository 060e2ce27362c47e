/*
 * Builds the guest bottom navigation bar from views already inflated in the host activity: four
 * buttons (home, track, redelivery, stamps), each with an icon, a label and a red-dot marker. The
 * constructor looks the views up, paints the highlight for the current page from currentViewType,
 * sets accessibility descriptions and attaches touch and long-click handlers, in that order,
 * because every later step uses the looked-up views. Lifting a finger on a button shows pressed
 * feedback through ResetAllButtons and repaints the highlight. Navigation then goes through
 * StartActivity, which may defer it behind an IExecuteHold, and StartClearTop, which logs an
 * analytics event and launches the target activity. UnSubscribeClickEvents detaches the stored
 * handlers.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using SelveTor.Droid.Activities;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.Interface;
using SelveTor.Droid.JourneyAnonymous;
using SelveTor.Droid.JourneyRedelivery.Inflight;
using SelveTor.Droid.JourneyTrackAnItem;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using System;

namespace SelveTor.Droid.Base
{
    public class GuestFooter
    {
        #region Private Variables

        /// <summary>
        /// Host activity whose content view must already contain every footer id; it also supplies
        /// the colours and is the context the launched intents start from.
        /// </summary>
        private readonly Activity activity;

        /// <summary>
        /// Page the footer treats as current. It chooses the highlighted button and, in the touch
        /// handler, decides whether a tap leads to a different page. Only non-redelivery navigation
        /// updates it after construction.
        /// </summary>
        private FooterViewType currentViewType;

        private LinearLayoutSingleClick linear_layout_footer_guest_home;
        private LinearLayoutSingleClick linear_layout_footer_track;
        private LinearLayoutSingleClick linear_layout_footer_redelivery;
        private LinearLayoutSingleClick linear_layout_footer_stamps;

        private ImageView image_view_footer_guest_home;
        private ImageView image_view_footer_track;
        private ImageView image_view_footer_redelivery;
        private ImageView image_view_footer_stamps;
        /// <summary>
        /// Red-dot markers. For each of the four view types, SetUpCorrectFooterImage shows at most
        /// one of them, under the selected button, and shows none on the home page.
        /// </summary>
        private ImageView image_view_red_dot_home;
        private ImageView image_view_red_dot_stamps;
        private ImageView image_view_red_dot_track;
        private ImageView image_view_red_dot_redelivery;

        private TextviewPrimary text_view_footer_guest_home;
        private TextviewPrimary text_view_footer_track;
        private TextviewPrimary text_view_footer_redelivery;
        private TextviewPrimary text_view_footer_stamps;

        /// <summary>
        /// Optional hold/release hook set through AddExecuteHold; when it is present, navigation
        /// waits for its ReleaseHandler event.
        /// </summary>
        private IExecuteHold ExecuteHold;
        /// <summary>
        /// Callback from the constructor. StartActivity invokes it before the first navigation and
        /// then clears it, so it runs at most once per footer instance.
        /// </summary>
        private Action footerAction;

        // Event Handlers
        private EventHandler<View.TouchEventArgs> homeTouchHandler;
        /// <summary>
        /// Each touch and long-click delegate, home included, is kept in a field so
        /// UnSubscribeClickEvents can remove the identical instance; a newly written lambda would
        /// not match.
        /// </summary>
        private EventHandler<View.TouchEventArgs> trackTouchHandler;
        private EventHandler<View.TouchEventArgs> redeliveryTouchHandler;
        private EventHandler<View.TouchEventArgs> stampsTouchHandler;
        private EventHandler<View.LongClickEventArgs> homeLongClickHandler;
        private EventHandler<View.LongClickEventArgs> trackLongClickHandler;
        private EventHandler<View.LongClickEventArgs> redeliveryLongClickHandler;
        private EventHandler<View.LongClickEventArgs> stampsLongClickHandler;

        #endregion

        #region Constructors

        /// <summary>
        /// The defaults highlight home and run no extra action. Pass the view type of the page that
        /// owns the footer so the matching button is highlighted.
        /// </summary>
        public GuestFooter(Activity activity, FooterViewType thisViewType = FooterViewType.GuestHome, Action footerAction = null)
        {
            this.activity = activity;
            currentViewType = thisViewType;
            this.footerAction = footerAction;

            // If a footer id is missing from the activity's layout, FindViewById yields null and
            // the calls that follow fail with a NullReferenceException.
            InitializeFooterButtons();
            SetUpCorrectFooterImage();
            SetUpAccessibilityProperties();
            SetUpButtonTouches();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Looks up the container, icon, label and red dot of each button in the activity's view
        /// hierarchy. Each label is styled with its string resource, the footer font size, a bold
        /// face and a fixed colour; that colour is replaced later for the selected label and on
        /// finger lift.
        /// </summary>
        private void InitializeFooterButtons()
        {
            // Home Button
            linear_layout_footer_guest_home = activity.FindViewById<LinearLayoutSingleClick>(Resource.Id.linear_layout_footer_guest_home);
            image_view_footer_guest_home = activity.FindViewById<ImageView>(Resource.Id.image_view_footer_guest_home);
            text_view_footer_guest_home = activity.FindViewById<TextviewPrimary>(Resource.Id.text_view_footer_guest_home);
            image_view_red_dot_home = activity.FindViewById<ImageView>(Resource.Id.image_view_red_dot_home);
            // The same styling call is repeated for each label; only the string resource differs
            // between the four buttons.
            FontHelper.SetStyle(activity, text_view_footer_guest_home, StringResource.home, FontSizeType.FOOTER, FontFaceType.BOLD, ColorHelper.BlackHex2A2A2D);

            // Track Button
            linear_layout_footer_track = activity.FindViewById<LinearLayoutSingleClick>(Resource.Id.linear_layout_footer_track);
            image_view_footer_track = activity.FindViewById<ImageView>(Resource.Id.image_view_footer_track);
            text_view_footer_track = activity.FindViewById<TextviewPrimary>(Resource.Id.text_view_footer_track);
            image_view_red_dot_track = activity.FindViewById<ImageView>(Resource.Id.image_view_red_dot_track);
            FontHelper.SetStyle(activity, text_view_footer_track, StringResource.track, FontSizeType.FOOTER, FontFaceType.BOLD, ColorHelper.BlackHex2A2A2D);

            // Redelivery Button
            linear_layout_footer_redelivery = activity.FindViewById<LinearLayoutSingleClick>(Resource.Id.linear_layout_footer_redelivery);
            image_view_footer_redelivery = activity.FindViewById<ImageView>(Resource.Id.image_view_footer_redelivery);
            text_view_footer_redelivery = activity.FindViewById<TextviewPrimary>(Resource.Id.text_view_footer_redelivery);
            image_view_red_dot_redelivery = activity.FindViewById<ImageView>(Resource.Id.image_view_red_dot_redelivery);
            FontHelper.SetStyle(activity, text_view_footer_redelivery, StringResource.redelivery, FontSizeType.FOOTER, FontFaceType.BOLD, ColorHelper.BlackHex2A2A2D);

            // Stamps Button
            linear_layout_footer_stamps = activity.FindViewById<LinearLayoutSingleClick>(Resource.Id.linear_layout_footer_stamps);
            image_view_footer_stamps = activity.FindViewById<ImageView>(Resource.Id.image_view_footer_stamps);
            text_view_footer_stamps = activity.FindViewById<TextviewPrimary>(Resource.Id.text_view_footer_stamps);
            image_view_red_dot_stamps = activity.FindViewById<ImageView>(Resource.Id.image_view_red_dot_stamps);
            FontHelper.SetStyle(activity, text_view_footer_stamps, StringResource.stamps, FontSizeType.FOOTER, FontFaceType.BOLD, ColorHelper.BlackHex2A2A2D);
        }

        /// <summary>
        /// Can be called after construction. StartActivity reads ExecuteHold at tap time, so a hook
        /// added later still applies to the next tap.
        /// </summary>
        public void AddExecuteHold(IExecuteHold executeHold)
        {
            this.ExecuteHold = executeHold;
        }

        /// <summary>
        /// Content descriptions are set on the tappable containers, which are also the views that
        /// receive the touch and long-click handlers.
        /// </summary>
        private void SetUpAccessibilityProperties()
        {
            linear_layout_footer_guest_home.ContentDescription = AccessibilityResource.home_button;
            linear_layout_footer_track.ContentDescription = AccessibilityResource.track_an_item_button;
            linear_layout_footer_redelivery.ContentDescription = AccessibilityResource.redelivery_button;
            linear_layout_footer_stamps.ContentDescription = AccessibilityResource.stamps_button;
        }

        /// <summary>
        /// Repaints the resting state for currentViewType. Every icon first goes back to its dark
        /// grey image at full scale, which undoes any 0.75 pressed scale from ResetAllButtons. Then
        /// the selected button gets its purple icon and purple label. Labels of unselected buttons
        /// are not recoloured here and keep whatever colour they last had. An enum value outside
        /// the four cases leaves all icons grey and the red dots unchanged.
        /// </summary>
        private void SetUpCorrectFooterImage()
        {
            // Set unclicked images
            SetImageResourceAndScale(image_view_footer_guest_home, Resource.Drawable._8x8_Icon_Navigation_ScanHandling_DarkGrey, 1.0f);
            SetImageResourceAndScale(image_view_footer_track, Resource.Drawable._8x8_Icon_Navigation_Packet_Tracking_Track_DarkGrey, 1.0f);
            SetImageResourceAndScale(image_view_footer_redelivery, Resource.Drawable._8x8_Icon_Settings_Redelivery_DarkGrey, 1.0f);
            SetImageResourceAndScale(image_view_footer_stamps, Resource.Drawable._8x8_Icon_Favorites_Star_V2_DarkGrey, 1.0f);

            switch (currentViewType)
            {
                // Home is the one selection with no red dot: all four markers are hidden.
                case FooterViewType.GuestHome:
                    {
                        // Set selected icon
                        image_view_footer_guest_home.SetImageResource(Resource.Drawable._8x8_Icon_Navigation_ScanHandling_Purple_v2);

                        // Set selected text colour
                        text_view_footer_guest_home.SetTextColor(ResourcesHelper.GetColor(activity, Resource.Color.RawColorPurple));

                        // Set red dot to invisible
                        image_view_red_dot_home.Visibility = ViewStates.Invisible;
                        image_view_red_dot_stamps.Visibility = ViewStates.Invisible;
                        image_view_red_dot_track.Visibility = ViewStates.Invisible;
                        image_view_red_dot_redelivery.Visibility = ViewStates.Invisible;
                        break;
                    }
                case FooterViewType.GuestTrackAnItem:
                    {
                        // Set selected icon
                        image_view_footer_track.SetImageResource(Resource.Drawable._8x8_Icon_Navigation_Packet_Tracking_Track_Purple_v2);

                        // Set selected text colour
                        text_view_footer_track.SetTextColor(ResourcesHelper.GetColor(activity, Resource.Color.RawColorPurple));

                        // Set red dot visibility
                        image_view_red_dot_home.Visibility = ViewStates.Invisible;
                        image_view_red_dot_stamps.Visibility = ViewStates.Invisible;
                        image_view_red_dot_track.Visibility = ViewStates.Visible;
                        image_view_red_dot_redelivery.Visibility = ViewStates.Invisible;
                        break;
                    }
                case FooterViewType.GuestRedelivery:
                    {
                        image_view_footer_redelivery.SetImageResource(Resource.Drawable._8x8_Icon_Settings_Redelivery_Purple);
                        text_view_footer_redelivery.SetTextColor(ResourcesHelper.GetColor(activity, Resource.Color.RawColorPurple));

                        // Set red dot visibility
                        image_view_red_dot_home.Visibility = ViewStates.Invisible;
                        image_view_red_dot_stamps.Visibility = ViewStates.Invisible;
                        image_view_red_dot_track.Visibility = ViewStates.Invisible;
                        image_view_red_dot_redelivery.Visibility = ViewStates.Visible;
                        break;
                    }
                case FooterViewType.GuestStamps:
                    {
                        // Stamps and redelivery use their own purple drawables; the label colour
                        // is the same purple resource for all four buttons.
                        image_view_footer_stamps.SetImageResource(Resource.Drawable._8x8_Icon_Favorites_Star_V2_Purple);
                        text_view_footer_stamps.SetTextColor(ResourcesHelper.GetColor(activity, Resource.Color.RawColorPurple));

                        // Set red dot visibility
                        image_view_red_dot_home.Visibility = ViewStates.Invisible;
                        image_view_red_dot_stamps.Visibility = ViewStates.Visible;
                        image_view_red_dot_track.Visibility = ViewStates.Invisible;
                        image_view_red_dot_redelivery.Visibility = ViewStates.Invisible;
                        break;
                    }
            }
        }

        /// <summary>
        /// Wires each button with the page it represents, the activity to open and the analytics
        /// event to log. The out arguments store the created delegates in the fields that
        /// UnSubscribeClickEvents later reads.
        /// </summary>
        private void SetUpButtonTouches()
        {
            SetButtonTouchListener(linear_layout_footer_guest_home, FooterViewType.GuestHome, typeof(GuestMainMenuActivity), TealiumViewType.Footer.GuestHomeEvent, out homeTouchHandler, out homeLongClickHandler);
            SetButtonTouchListener(linear_layout_footer_track, FooterViewType.GuestTrackAnItem, typeof(AnonTrackAnItemActivity), TealiumViewType.Footer.GuestTrackEvent, out trackTouchHandler, out trackLongClickHandler);
            SetButtonTouchListener(linear_layout_footer_redelivery, FooterViewType.GuestRedelivery, typeof(RedeliveryQuestion1Activity), TealiumViewType.Footer.GuestRedeliveryEvent, out redeliveryTouchHandler, out redeliveryLongClickHandler);
            SetButtonTouchListener(linear_layout_footer_stamps, FooterViewType.GuestStamps, typeof(StampsPageActivity), TealiumViewType.Footer.GuestStampsEvent, out stampsTouchHandler, out stampsLongClickHandler);
        }

        /// <summary>
        /// Creates and attaches both delegates for one button. The lambdas capture viewType,
        /// activityType, tealiumEvent and buttonLayout. currentViewType is read from the field when
        /// the event fires, so a change made by one button's handler is seen by all the others.
        /// </summary>
        private void SetButtonTouchListener(LinearLayoutSingleClick buttonLayout, FooterViewType viewType, Type activityType, TealiumEventType tealiumEvent, out EventHandler<View.TouchEventArgs> touchHandler, out EventHandler<View.LongClickEventArgs> longClickHandler)
        {
            // Long click (To block other view if touched down)
            longClickHandler = (sender, e) =>
            {
                // A long press gives the pressed button the same look as a finger lift (grey icon
                // at 0.75 scale, grey label), but it leaves the other labels as they are and never
                // navigates.
                ResetAllButtons(viewType);
            };

            // Touch
            touchHandler = (sender, e) =>
            {
                // Up
                if (e.Event.Action == MotionEventActions.Up)
                {
                    // Worked case: on the home page the user lifts a finger on Track.
                    // ResetAllButtons greys every label and shrinks the track icon. The pages
                    // differ, so currentViewType becomes GuestTrackAnItem, and
                    // SetUpCorrectFooterImage restores full-size icons with track purple and its
                    // red dot visible. StartClearTop then opens AnonTrackAnItemActivity.
                    ResetAllButtons(viewType, true);

                    // Check if we are already on this current View
                    if (currentViewType != viewType)
                    {
                        // If the user tries to navigate to redelivery when on a non redelivery page
                        if (buttonLayout == linear_layout_footer_redelivery)
                        {
                            // Don't need to open a redelivery page if we are already there
                            var currentActivity = activity as RedeliveryQuestion1Activity;
                            // When the host already is RedeliveryQuestion1Activity, nothing
                            // follows the reset. Otherwise a host that is a BaseActivity decides
                            // through CheckIfShouldShowLoginRegisterDialog; its first callback is
                            // empty and the second one navigates. A host that is not a
                            // BaseActivity does nothing further here.
                            if (currentActivity == null)
                            {
                                // See if we should show the guest redelivery dialog
                                (activity as BaseActivity)?.CheckIfShouldShowLoginRegisterDialog(() => { }, () =>
                                    {
                                        // User clicked on login button
                                        StartActivity(() =>
                                        {
                                            // Navigation from this callback logs
                                            // TealiumViewType.Footer.HomeEvent and leaves
                                            // currentViewType unchanged. The repaint below
                                            // therefore restores the highlight of the page the
                                            // user is still on.
                                            StartClearTop(typeof(RedeliveryQuestion1Activity), FooterViewType.GuestRedelivery, TealiumViewType.Footer.HomeEvent);
                                        });

                                        // Set up the correct footer image after tapping login button
                                        SetUpCorrectFooterImage();
                                    }, true);

                            }
                        }
                        else
                        {
                            // Updated before the repaint so SetUpCorrectFooterImage highlights the
                            // destination while the new activity starts.
                            currentViewType = viewType;

                            // Set up the correct footer image
                            SetUpCorrectFooterImage();

                            // Start the new activity
                            StartActivity(delegate
                            {
                                StartClearTop(activityType, viewType, tealiumEvent);
                            });
                        }
                    }
                    else
                    {
                        // Set up the correct footer image
                        SetUpCorrectFooterImage();

                        // Start the new activity
                        StartActivity(delegate
                        {
                            // Tapping the button of the current page still restarts that page's
                            // activity. The repaint just before this undoes the pressed look set
                            // by ResetAllButtons.
                            StartClearTop(activityType, viewType, tealiumEvent);
                        });
                    }
                }
                else
                {
                    // Down, move and other actions are left unhandled so the view's own touch
                    // processing still runs, including the long-press detection that raises
                    // LongClick.
                    e.Handled = false;
                }
            };

            buttonLayout.LongClick += longClickHandler;
            buttonLayout.Touch += touchHandler;
        }

        /// <summary>
        /// Gives pressed feedback for one button. All four containers are re-enabled, and the
        /// pressed button's red dot is hidden, its icon set to the dark grey image at 0.75 scale
        /// and its label to dark grey. With upActionColorAllTexts true, every label turns dark grey
        /// first. This clears the purple of the old selection before SetUpCorrectFooterImage
        /// applies the new one.
        /// </summary>
        private void ResetAllButtons(FooterViewType viewType, bool upActionColorAllTexts = false)
        {
            // Reset all footer buttons
            linear_layout_footer_guest_home.Enabled = true;
            linear_layout_footer_track.Enabled = true;
            linear_layout_footer_redelivery.Enabled = true;
            linear_layout_footer_stamps.Enabled = true;

            if (upActionColorAllTexts)
            {
                // Set all unclicked text colours (Dark Grey)
                text_view_footer_guest_home.SetTextColor(ResourcesHelper.GetColor(activity, Resource.Color.MainDarkGreyColor));
                text_view_footer_track.SetTextColor(ResourcesHelper.GetColor(activity, Resource.Color.MainDarkGreyColor));
                text_view_footer_redelivery.SetTextColor(ResourcesHelper.GetColor(activity, Resource.Color.MainDarkGreyColor));
                text_view_footer_stamps.SetTextColor(ResourcesHelper.GetColor(activity, Resource.Color.MainDarkGreyColor));
            }

            switch (viewType)
            {
                case FooterViewType.GuestHome:
                    {
                        // Reset home icon
                        SetImageResourceAndScale(image_view_footer_guest_home, Resource.Drawable._8x8_Icon_Navigation_ScanHandling_DarkGrey, 0.75f);
                        image_view_red_dot_home.Visibility = ViewStates.Invisible;

                        // Reset text colour
                        text_view_footer_guest_home.SetTextColor(ResourcesHelper.GetColor(activity, Resource.Color.MainDarkGreyColor));
                        break;
                    }
                case FooterViewType.GuestTrackAnItem:
                    {
                        // Reset track icon
                        image_view_red_dot_track.Visibility = ViewStates.Invisible;

                        SetImageResourceAndScale(image_view_footer_track, Resource.Drawable._8x8_Icon_Navigation_Packet_Tracking_Track_DarkGrey, 0.75f);

                        // Reset text colour
                        text_view_footer_track.SetTextColor(ResourcesHelper.GetColor(activity, Resource.Color.MainDarkGreyColor));
                        break;
                    }
                case FooterViewType.GuestRedelivery:
                    {
                        // Reset redelivery icon
                        image_view_red_dot_redelivery.Visibility = ViewStates.Invisible;

                        SetImageResourceAndScale(image_view_footer_redelivery, Resource.Drawable._8x8_Icon_Settings_Redelivery_DarkGrey, 0.75f);

                        // Reset text colour
                        text_view_footer_redelivery.SetTextColor(ResourcesHelper.GetColor(activity, Resource.Color.MainDarkGreyColor));
                        break;
                    }
                case FooterViewType.GuestStamps:
                    {
                        // Reset stamps icon
                        SetImageResourceAndScale(image_view_footer_stamps, Resource.Drawable._8x8_Icon_Favorites_Star_V2_DarkGrey, 0.75f);
                        image_view_red_dot_stamps.Visibility = ViewStates.Invisible;

                        // Reset text colour
                        text_view_footer_stamps.SetTextColor(ResourcesHelper.GetColor(activity, Resource.Color.MainDarkGreyColor));
                        break;
                    }
            }
        }

        /// <summary>
        /// Scaling goes through the view's ScaleX and ScaleY around its pivot, so the layout size
        /// stays the same. 1.0 is the resting size and 0.75 is the pressed size used by
        /// ResetAllButtons.
        /// </summary>
        private void SetImageResourceAndScale(ImageView imageView, int resourceId, float scaleSize)
        {
            imageView.SetImageResource(resourceId);
            imageView.ScaleX = scaleSize;
            imageView.ScaleY = scaleSize;
        }

        /// <summary>
        /// Logs the analytics event before building the intent. The intent carries ClearTop
        /// together with ClearTask and goes to TransitionHelper with the footer's viewType and no
        /// transition animation.
        /// </summary>
        private void StartClearTop(Type activityToStart, FooterViewType viewType, TealiumEventType footerTypeEvent)
        {
            // Tealium tracking
            TealiumHelper.TrackEvent(activity.Application, footerTypeEvent);

            Intent intent = new Intent(activity, activityToStart);
            intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask);
            TransitionHelper.StartActivity(activity, intent, viewType, TransitionAnimationType.None);
        }

        // Basically intercept with HoldAction (if exists) to close a dialog / keyboard etc before executing the (release) Action
        private void StartActivity(Action startAction)
        {
            // Runs the constructor's callback before any hold logic; clearing it makes later taps
            // skip it.
            footerAction?.Invoke();
            footerAction = null;

            // HoldAction may be null; navigation still waits for ReleaseHandler in that case,
            // because only the absence of the whole hook runs startAction at once.
            if (ExecuteHold != null)
            {
                // Run HoldAction if there is one
                ExecuteHold.HoldAction?.Invoke();

                // Release check
                ExecuteHold.ReleaseHandler += (c, e) =>
                {
                    startAction();
                };
            }
            else
            {
                startAction();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Removes the handlers attached by SetButtonTouchListener using the stored delegate
        /// instances. After this call, taps and long presses on the footer no longer navigate or
        /// change its look.
        /// </summary>
        public void UnSubscribeClickEvents()
        {
            if (linear_layout_footer_guest_home != null)
            {
                linear_layout_footer_guest_home.Touch -= homeTouchHandler;
                linear_layout_footer_guest_home.LongClick -= homeLongClickHandler;
            }

            if (linear_layout_footer_track != null)
            {
                linear_layout_footer_track.Touch -= trackTouchHandler;
                linear_layout_footer_track.LongClick -= trackLongClickHandler;
            }

            if (linear_layout_footer_redelivery != null)
            {
                linear_layout_footer_redelivery.Touch -= redeliveryTouchHandler;
                linear_layout_footer_redelivery.LongClick -= redeliveryLongClickHandler;
            }

            if (linear_layout_footer_stamps != null)
            {
                linear_layout_footer_stamps.Touch -= stampsTouchHandler;
                linear_layout_footer_stamps.LongClick -= stampsLongClickHandler;
            }
        }

        #endregion
    }
}
