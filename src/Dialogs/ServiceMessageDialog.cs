/*
 * Shows one service message as a dialog that cannot be cancelled, with a button per configured
 * entry plus a close button. A static list shared by all instances stops the same message from
 * opening twice over one activity. Every way out goes through Close, which records the message as
 * dismissed, read and not to show again in SQLite, then dismisses it and opens the button's
 * address, if there is one.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.ServiceMessages;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.SqlLite;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.Dialogs
{
    /// <summary>
    /// A service message over the page it is meant for, with its buttons (a button with an
    /// address opens it). However it is closed, the message counts as read and does not pop up
    /// again; the message centre keeps it. A message already on a screen is not shown on it twice.
    /// </summary>
    public class ServiceMessageDialog : BaseDialog
    {
        /// <summary>
        /// Dialogs now on screen. Show prunes it before each check, so it is never cleared all at
        /// once.
        /// </summary>
        private static readonly List<ServiceMessageDialog> Shown = new List<ServiceMessageDialog>();
        private readonly ServiceMessage message;

        public ServiceMessageDialog(Activity activity, ServiceMessage message) : base(activity)
        {
            this.message = message;
        }

        public override void Show()
        {
            // Dropping closed dialogs and those of destroyed activities lets a closed message open
            // again on the same screen.
            Shown.RemoveAll(d => !d.IsShowing || d.activity.IsDestroyed);
            // A duplicate needs both the same activity and the same message id, so one message can
            // show over two activities at once.
            if (!Shown.Any(d => d.activity == activity && d.message.ServiceMessageId == message.ServiceMessageId))
            {
                Shown.Add(this);
                base.Show();
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            SetContentView(LayoutInflater.From(activity).Inflate(Resource.Layout.dialog_service_message, null));
            base.OnCreate(savedInstanceState);
            // Without back or outside taps, the only way to close is through Close, so every
            // closed message is recorded.
            SetCancelable(false);
            FontHelper.SetStyle(activity, FindViewById<TextviewPrimary>(Resource.Id.tv_service_message_title), message.Title, FontSizeType.Font16, FontFaceType.Medium, ColorHelper.BlackHex2A2A2D);
            FindViewById<TextviewPrimary>(Resource.Id.tv_service_message_body).SetServiceMessageText(message.ShortBody, ColorHelper.BlackHex2A2A2D);
            var buttons = FindViewById<LinearLayout>(Resource.Id.ll_service_message_buttons);
            // Null Buttons gives no buttons, leaving only close.
            foreach (var config in message.Buttons ?? new())
            {
                var button = new ServiceMessageButton(activity, null, 0, config);
                button.Click += (s, e) => Close(config.Url);
                button.NumOfAttachedClickEvents++;
                buttons.AddView(button);
            }
            var close = FindViewById<ButtonNoBackground>(Resource.Id.btn_service_message_close);
            close.Text = StringResource.close;
            close.Click += (s, e) => Close(null);
        }

        private void Close(string url)
        {
            // Recorded before Dismiss, so the record is written even when the address then opens
            // elsewhere.
            new SqlInformationMessagesAlreadyDisplayed().InsertUpdateEntry(message.ServiceMessageId, dismissed: true, doNotShowAgain: true, isRead: true);
            Dismiss();
            if (!string.IsNullOrEmpty(url))
            {
                LinkHelper.OpenUrl(activity, url);
            }
        }
    }
}
