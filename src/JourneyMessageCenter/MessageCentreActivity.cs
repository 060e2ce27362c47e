/*
 * Shows the message centre: OnCreate builds the toolbar, footer, empty-state text and a vertical
 * list, and each OnResume reloads the list from the cached service messages. The activity is also
 * the adapter's click handler; ButtonClick gets the tapped row's position as text, stores that
 * message as read in the local database, rebuilds the list, then opens the message's link.
 * ShowMessages also sets the shared flag telling whether any message in the centre is still
 * unread.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.ServiceMessages;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.SqlLite;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.Interface;
using SelveTor.Droid.RecycleView.Adapter;

namespace SelveTor.Droid.JourneyMessageCenter
{
    /// <summary>
    /// The latest service messages, newest first, with a dot on those not opened yet. Opening one
    /// marks it read and follows its link.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class MessageCentreActivity : BaseActivity, IRecyclerViewButtonClick
    {
        /// <summary>
        /// Local store of read state per message id, read by ShowMessages and written by
        /// ButtonClick.
        /// </summary>
        private readonly SqlInformationMessagesAlreadyDisplayed sqlMessages = new();
        private MessageCentreAdapter adapter;
        /// <summary>
        /// The list last given to the adapter, so a position from ButtonClick indexes the rows the
        /// user saw.
        /// </summary>
        private List<ServiceMessage> messages = new();
        private TextviewPrimary noMessages;

        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.MessageCentre;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_message_centre);
            new CustomToolbar(this, StringResource.message_centre, showBackButton: true);
            footer = new Footer(this, thisViewType);
            noMessages = FindViewById<TextviewPrimary>(Resource.Id.tv_no_messages);
            FontHelper.SetStyle(this, noMessages, StringResource.you_have_no_messages, FontSizeType.Font16, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            adapter = new MessageCentreAdapter(this, this);
            // Lets the adapter ask the activity to close the keyboard.
            adapter.HideKeyboardHandler += (s, e) => KeyboardHelper.DismissKeyboard(this);
            var recyclerView = FindViewById<RecyclerView>(Resource.Id.rv_message_centre);
            recyclerView.SetLayoutManager(new LinearLayoutManager(this));
            recyclerView.SetAdapter(adapter);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Reloading on every resume picks up messages read or cached while the screen was
            // away.
            ShowMessages();
        }

        /// <summary>
        /// Copies of the cached messages, so the unread dot shows this device's read state without
        /// changing which messages pop up on the pages.
        /// </summary>
        private void ShowMessages()
        {
            // Only the first NumOfMessagesInCentreToShow cached messages are kept; a null cache
            // gives an empty list and so the empty-state text.
            var cached = ServiceMessageModel.GetCachedServiceMessages(LoginTokenHelper.IsAnonymousUser, isRead: true) ?? new List<ServiceMessage>();
            // The serialize and deserialize round trip makes new objects, so setting MessageUnread
            // below leaves the cached ones as they were.
            messages = JsonHelper.Deserialize<List<ServiceMessage>>(JsonHelper.Serialize(cached.Take(NumOfMessagesInCentreToShow).ToList()));
            foreach (var message in messages)
            {
                message.MessageUnread = !sqlMessages.CheckIfMessageIsRead(message.ServiceMessageId);
            }
            // E.g. three messages with one unread set the flag to true.
            ServiceMessageModel.NewMessageInMessageCenter = messages.Any(x => x.MessageUnread);
            noMessages.Visibility = messages.Count == 0 ? ViewStates.Visible : ViewStates.Gone;
            adapter.UpdateMessageList(messages);
        }

        public void ButtonClick(int viewTypeId, params string[] payload)
        {
            // The first payload item must parse as a position inside the current list; anything
            // else is ignored.
            if (payload?.Length > 0 && int.TryParse(payload[0], out int position) && position >= 0 && position < messages.Count)
            {
                var message = messages[position];
                // message was taken before ShowMessages replaces the list; marking it read first
                // makes its dot disappear and updates the shared flag before the link opens.
                sqlMessages.InsertUpdateEntry(message.ServiceMessageId, isRead: true);
                ShowMessages();
                if (!string.IsNullOrEmpty(message.MoreInformationUrl))
                {
                    LinkHelper.OpenUrl(this, message.MoreInformationUrl);
                }
            }
        }
    }
}
