/*
 * Builds and shows app dialogs with a centred title and message and buttons stretched across the
 * dialog. GetDialog only prepares an AndroidX builder, which callers can add buttons to before
 * passing it to Show. Show creates the dialog on the UI thread, announces it for accessibility,
 * displays it and then reshapes each button. The reshaping has to come after the dialog is shown,
 * because AlertDialog creates its button views when it is shown.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Library.SelveTor.Portable;
using Library.SelveTor.Portable.SharedResources;
using System;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace SelveTor.Droid.HelperUI
{
    static class AlertHelper
    {
        /// <summary>
        /// Each of the title and message is skipped when it is null, empty or whitespace, so the
        /// dialog gets no area for it. The default theme identifier is passed straight to the
        /// builder.
        /// </summary>
        static internal AlertDialog.Builder GetDialog(Activity activity, string title, string message, int theme = 2132017448)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(activity, theme);

            if (!string.IsNullOrWhiteSpace(title))
            {
                //This is replacement of builder.SetTitle(title) to add AlignmentSpanStandard = ALIGN_CENTER. cannot change style in title. has to be manually added
                var titleMessage = new SpannableString(title);
                // The span covers the whole string, from index 0 to its length, with no span
                // flags.
                titleMessage.SetSpan(new AlignmentSpanStandard(Android.Text.Layout.Alignment.AlignCenter), 0, titleMessage.Length(), 0);
                builder.SetTitle(titleMessage);
            }

            if (!string.IsNullOrWhiteSpace(message))
            {
                //This is replacement for the builder.SetMessage(message) to add AlignmentSpanStandard = ALIGN_CENTER. Cannot change style in message. has to be manually added.
                var dialogMessage = new SpannableString(message);
                dialogMessage.SetSpan(new AlignmentSpanStandard(Android.Text.Layout.Alignment.AlignCenter), 0, dialogMessage.Length(), 0);
                builder.SetMessage(dialogMessage);
            }

            return builder;
        }

        static internal void Show(Activity activity, AlertDialog.Builder builder, Action<AlertDialog> alertDialogCallback = null, bool cancelable = false)
        {
            // All the work is posted to the UI thread, so Show may be called from a worker thread.
            // The call can return before the dialog exists, and the callback is the only way to
            // reach the created dialog.
            activity.RunOnUiThread(() =>
            {
                // Cancelable defaults to false, so the back key does not close the dialog unless
                // the caller asks for it.
                builder?.SetCancelable(cancelable);
                var alert = builder?.Create();
                if (alert != null)
                {
                    activity.Window.DecorView.AnnounceForAccessibility(AccessibilityResource.dialog_open);
                    alert?.Show();

                    // All three button slots are passed even when the caller set no such button;
                    // SetButtonParameters does nothing for a null button or one without layout
                    // parameters.
                    SetButtonParameters(alert.GetButton((int)DialogButtonType.Positive));
                    SetButtonParameters(alert.GetButton((int)DialogButtonType.Negative));
                    SetButtonParameters(alert.GetButton((int)DialogButtonType.Neutral));

                    // The callback runs after the dialog is shown and its buttons are reshaped, so
                    // it can look up buttons or attach handlers to them.
                    alertDialogCallback?.Invoke(alert);
                }

                return;
            });
        }

        /// <summary>
        /// Makes the button fill its parent row's width at its content height, centred, and hides
        /// the parent's second child, which it treats as a divider. The layout parameters must be
        /// LinearLayout ones for the cast, and nothing changes when the button or its parameters
        /// are null.
        /// </summary>
        private static void SetButtonParameters(Button button)
        {
            var buttonLayoutParams = (LinearLayout.LayoutParams)button?.LayoutParameters;
            if (buttonLayoutParams != null)
            {
                if (button?.Parent is LinearLayout parentLayout)
                {
                    View divider = parentLayout.GetChildAt(1);
                    if (divider != null)
                    {
                        divider.Visibility = ViewStates.Gone;
                    }
                }

                buttonLayoutParams.Width = LinearLayout.LayoutParams.MatchParent;
                buttonLayoutParams.Height = LinearLayout.LayoutParams.WrapContent;
                buttonLayoutParams.Weight = 10;
                buttonLayoutParams.Gravity = GravityFlags.Center;
                button.LayoutParameters = buttonLayoutParams;
            }
        }
    }
}
