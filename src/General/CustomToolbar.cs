using System;
using Android.App;
using Android.Views;
using Android.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.Accessibility;
using SelveTor.Droid.Base;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.General
{
    /// <summary>
    /// Binds the toolbar views inside the activity's layout (layout/toolbar, included by
    /// each screen), so it must be built after the content view is set. The left button goes back,
    /// the right button appears only with an action or an icon flag, and the text button on the
    /// right serves as Delete on tracking screens or Download where asked.
    /// </summary>
    public class CustomToolbar
    {
        private readonly Activity activity;
        public ImageView iv_left;
        public ImageView iv_right;
        public TextView tv_delete;
        private TextView tv_title;
        private TextView tv_notification;

        /// <param name="notification">Badge text beside the right button; hidden when empty.</param>
        /// <param name="onRightClick">Shows the right button (the info icon unless a flag or the
        /// caller sets another) and runs on tap.</param>
        /// <param name="showBackButton">Keeps the back arrow when a close button is asked for.</param>
        /// <param name="onAccountBackPressedAction">Runs on the left button instead of going back.</param>
        /// <param name="showCloseButton">The left button shows a close icon: the screen is a root page.</param>
        /// <param name="isOpen">The toolbar belongs to a view that is open now: its title takes the
        /// screen reader's focus.</param>
        public CustomToolbar(Activity activity, string title, string notification = null, Action onRightClick = null,
            bool showBackButton = false, Action onAccountBackPressedAction = null, bool showCloseButton = false,
            bool showHelpButton = false, bool showProfileButton = false, bool isOpen = false, bool showDownloadShareButton = false)
        {
            this.activity = activity;
            Bind(title);

            if (iv_left != null)
            {
                bool close = showCloseButton && !showBackButton;
                iv_left.SetImageResource(close ? Resource.Drawable.ico_close : Resource.Drawable.ic_toolbar_back);
                iv_left.ContentDescription = (close ? AccessibilityResource.close : StringResource.back) + AccessibilityResource.button;
                iv_left.Click += (s, e) =>
                {
                    if (onAccountBackPressedAction != null)
                        onAccountBackPressedAction();
                    else if (activity is BaseActivity baseActivity)
                        baseActivity.OnBackClicked();
                    else
                        TransitionHelper.Finish(activity);
                };
            }

            if (iv_right != null)
            {
                if (showHelpButton)
                    iv_right.SetImageResource(Resource.Drawable.ic_help);
                else if (showProfileButton)
                    iv_right.SetImageResource(Resource.Drawable.icon_myaccount_mine);

                iv_right.Visibility = onRightClick != null || showHelpButton || showProfileButton ? ViewStates.Visible : ViewStates.Gone;
                if (onRightClick != null)
                    iv_right.Click += (s, e) => onRightClick();
            }

            if (tv_notification != null)
            {
                tv_notification.Text = notification;
                tv_notification.Visibility = string.IsNullOrEmpty(notification) ? ViewStates.Gone : ViewStates.Visible;
            }

            if (showDownloadShareButton)
                ShowTextButton(StringResource.download);

            if (isOpen)
                TalkBackHelper.SendFocus(tv_title);
        }

        public CustomToolbar(Activity activity, string title, Action onBackClick)
            : this(activity, title, onAccountBackPressedAction: onBackClick)
        {
        }

        public CustomToolbar(Activity activity, string title, bool showInfoIcon, Action customBackAction)
            : this(activity, title, showHelpButton: showInfoIcon, onAccountBackPressedAction: customBackAction)
        {
        }

        public CustomToolbar(Activity activity, string title, string notification, bool enableHelpButton)
            : this(activity, title, notification, showHelpButton: enableHelpButton)
        {
        }

        /// <summary>
        /// Tracking screens: the caller handles the back arrow itself, and the Delete button is
        /// shown for it to wire up.
        /// </summary>
        public CustomToolbar(Activity activity, string title, bool isTrackAnItem, bool hideBackButton)
        {
            this.activity = activity;
            Bind(title);

            if (iv_left != null)
            {
                iv_left.SetImageResource(Resource.Drawable.ic_toolbar_back);
                iv_left.ContentDescription = StringResource.back + AccessibilityResource.button;
                iv_left.Visibility = hideBackButton ? ViewStates.Gone : ViewStates.Visible;
            }

            if (iv_right != null)
                iv_right.Visibility = ViewStates.Gone;

            if (isTrackAnItem)
                ShowTextButton(StringResource.delete);
        }

        public View GetLeftView() => iv_left;

        public View GetRightView() => iv_right;

        public void SetTitleMaxLines(int maxLines)
        {
            tv_title?.SetMaxLines(maxLines);
        }

        private void Bind(string title)
        {
            iv_left = activity.FindViewById<ImageView>(Resource.Id.iv_left);
            iv_right = activity.FindViewById<ImageView>(Resource.Id.iv_right);
            tv_delete = activity.FindViewById<TextView>(Resource.Id.tv_delete);
            tv_title = activity.FindViewById<TextView>(Resource.Id.tv_toolbar_title);
            tv_notification = activity.FindViewById<TextView>(Resource.Id.tv_toolbar_notification);

            if (tv_title != null)
            {
                FontHelper.SetStyle(activity, tv_title, title, FontSizeType.S18, FontFaceType.Medium, ColorHelper.BlackHex2A2A2D);
                tv_title.ContentDescription = title;
            }

            if (tv_delete != null)
                tv_delete.Visibility = ViewStates.Gone;
        }

        private void ShowTextButton(string text)
        {
            if (tv_delete == null)
                return;

            FontHelper.SetStyle(activity, tv_delete, text, FontSizeType.S18, FontFaceType.Regular, ColorHelper.RedHexD40918);
            tv_delete.ContentDescription = text + AccessibilityResource.button;
            tv_delete.Visibility = ViewStates.Visible;
        }
    }
}
