/*
 * Shows a toast as a top-anchored AlertDialog on the current activity and lets the user tap it or
 * swipe it away. ToastDialogBase drives the timing and calls ShowImmediately, which inflates
 * view_toast, fills title and message, configures the window, hooks Show and Dismiss events, and
 * routes touches through a GestureDetector to the ISwipeGestureRecogniser callbacks. A tap runs
 * the tap action and then DismissThenDestroy; a swipe up only dismisses. Dismissing raises
 * DismissEvent, which waits ToastAnimationExitMillis before calling HideToastAnimationComplete.
 * Destroy unhooks the listener, events and detector before handing showNextToast to the base
 * class.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Models;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using static SelveTor.Droid.HelperGeneral.SwipeGestureRecogniser;

namespace SelveTor.Droid.Dialogs
{
    using Enums = Library.SelveTor.Portable.Enums;
    public class ToastDialog : ToastDialogBase, ISwipeGestureRecogniser, View.IOnTouchListener
    {
        /// <summary>
        /// Created in ShowImmediately and cleared in Destroy; null means no toast is on screen.
        /// </summary>
        private AlertDialog _dialogToast;
        private LinearLayout _viewToast;
        private GestureDetector _swipeGestureDetector;

        public ToastDialog(string title, string message, Action tapAction, Action dismissAction = null) : base(title, message, tapAction, dismissAction)
        {
        }

        protected override void ShowImmediately()
        {
            // Without the App instance or a current activity there is nothing to attach to, so the
            // toast is silently skipped.
            if (!(Application.Context is App context))
                return;

            var activity = context.GetCurrentActivity();
            if (activity == null)
                return;

            var builder = new AlertDialog.Builder(activity);

            // Inflated with no parent because the AlertDialog builder becomes its container
            // through SetView.
            var containerInflater = activity.LayoutInflater?.Inflate(Resource.Layout.view_toast, null);
            if (containerInflater == null)
                return;

            _viewToast = containerInflater.FindViewById<LinearLayout>(Resource.Id.viewToast);
            if (_viewToast == null)
                return;

            var viewTitle = containerInflater.FindViewById<TextviewPrimary>(Resource.Id.viewTitle);
            if (viewTitle != null)
            {
                viewTitle.SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);
                // Title is set to 16 medium black on white, and the message below to 14 regular,
                // both from the base's Title and Message.
                FontHelper.SetStyle(Application.Context, viewTitle, Title, Enums.FontSizeType.RMFontSize16, Enums.FontFaceType.RMMedium, ColorHelper.BlackHex000000);
            }

            var viewMessage = containerInflater.FindViewById<TextviewPrimary>(Resource.Id.viewMessage);
            if (viewMessage != null)
            {
                viewMessage.SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);
                FontHelper.SetStyle(Application.Context, viewMessage, Message, Enums.FontSizeType.RMFontSize14, Enums.FontFaceType.RMRegular, ColorHelper.BlackHex000000);
            }

            builder.SetView(containerInflater);
            _dialogToast = builder.Create();

            // All window setup, event hooks and gesture handling sit inside this check; if the
            // window attributes are missing, the dialog still shows but cannot be tapped or swiped
            // away.
            if (_dialogToast?.Window?.Attributes != null)
            {
                _dialogToast.Window.Attributes.WindowAnimations = Resource.Style.ToastAnimation;
                _dialogToast.Window.SetGravity(GravityFlags.Top);
                // DimBehind is cleared and the background made transparent so the toast floats
                // over the activity without greying it.
                _dialogToast.Window.ClearFlags(WindowManagerFlags.DimBehind);
                _dialogToast.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                // NotFocusable keeps input focus with the activity underneath while the toast is
                // visible.
                _dialogToast.Window.SetFlags(WindowManagerFlags.NotFocusable, WindowManagerFlags.NotFocusable);
                // Back press and outside taps do not dismiss it; dismissal goes through Dismiss.
                _dialogToast.SetCanceledOnTouchOutside(false);
                _dialogToast.SetCancelable(false);
                _dialogToast.ShowEvent += ShowToastAnimationComplete;
                // Dismissal starts the exit timing; Destroy removes both handlers again.
                _dialogToast.DismissEvent += HideToastAnimationStart;

                // The detector reports back to this instance through ISwipeGestureRecogniser, and
                // the view's touches are fed to it by OnTouch.
                _swipeGestureDetector = new GestureDetector(activity, new SwipeGestureRecogniser(this));
                _viewToast.SetOnTouchListener(this);
            }

            _dialogToast?.Show();
        }

        /// <summary>
        /// Nothing to do here; the entry motion is left to the ToastAnimation window style set in
        /// ShowImmediately.
        /// </summary>
        protected override void ShowToastAnimationStart()
        {
        }

        protected override void HideToastAnimationStart(object sender, EventArgs e)
        {
            // Waits for the exit animation duration so HideToastAnimationComplete fires only after
            // the window has animated out.
            DelayHelper.Delay(ToastAnimationExitMillis, () => { HideToastAnimationComplete(); });
        }

        bool View.IOnTouchListener.OnTouch(View v, MotionEvent e)
        {
            // Returns true only when the detector consumes the event; after Destroy the detector
            // is null and touches pass through.
            return _swipeGestureDetector != null && _swipeGestureDetector.OnTouchEvent(e);
        }

        void ISwipeGestureRecogniser.OnSingleTapUp()
        {
            // The tap action runs before teardown, while the dialog still exists.
            Tap();
            DismissThenDestroy();
        }

        void ISwipeGestureRecogniser.OnSwipeUp()
        {
            DismissThenDestroy();
        }

        /// <summary>
        /// Down, left and right swipes are ignored; only a tap or a swipe up closes the toast.
        /// </summary>
        void ISwipeGestureRecogniser.OnSwipeDown()
        {
        }

        void ISwipeGestureRecogniser.OnSwipeLeft()
        {
        }

        void ISwipeGestureRecogniser.OnSwipeRight()
        {
        }

        protected override void Dismiss()
        {
            _dialogToast?.Dismiss();
        }

        /// <summary>
        /// Teardown runs in reverse of setup: the touch listener, the view, the event handlers and
        /// then the detector. base.Destroy runs last, so any next toast starts after this
        /// instance's references are cleared.
        /// </summary>
        protected override void Destroy(bool showNextToast)
        {
            if (_viewToast != null)
            {
                _viewToast.SetOnTouchListener(null);
                // Hiding the view stops it drawing even if the dialog window lingers during its
                // exit animation.
                _viewToast.Visibility = ViewStates.Gone;
                _viewToast = null;
            }

            if (_dialogToast != null)
            {
                _dialogToast.ShowEvent -= ShowToastAnimationComplete;
                _dialogToast.DismissEvent -= HideToastAnimationStart;
                _dialogToast = null;
            }

            if (_swipeGestureDetector != null)
            {
                _swipeGestureDetector?.Dispose();
                _swipeGestureDetector = null;
            }

            base.Destroy(showNextToast);
        }
    }
}
