/*
 * Lists service messages: UpdateMessageList supplies the list, OnCreateViewHolder inflates each
 * row and wires its tap, and OnBindViewHolder fills the date, title, body, arrow and unread
 * marker. Taps go to the IRecyclerViewButtonClick passed in, as the tapped view's id plus the row
 * position as text.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using FFImageLoading;
using FFImageLoading.Views;
using Library.SelveTor.Portable.Models.ServiceMessages;
using Library.SelveTor.Shared.Helper;
using Xamarin.Android.Net;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.Interface;
using SelveTor.Droid.RecycleView.Adapter.Base;
using SelveTor.Droid.RecycleView.ViewHolder;

namespace SelveTor.Droid.RecycleView.Adapter
{
    public class MessageCentreAdapter : RecyclerViewAdapterBase
    {
        private List<ServiceMessage> _messages;
        private readonly IRecyclerViewButtonClick iRecyclerViewButtonClick;

        public MessageCentreAdapter(Activity activity, IRecyclerViewButtonClick iRecyclerViewButtonClick)
        {
            this.activity = activity;
            this.iRecyclerViewButtonClick = iRecyclerViewButtonClick;
        }

        /// <summary>
        /// The list is null until UpdateMessageList is called, so the adapter starts with zero
        /// rows.
        /// </summary>
        public override int ItemCount => _messages?.Count ?? 0;

        /// <summary>
        /// Every row uses one layout, and that layout id doubles as the view type that
        /// OnCreateViewHolder inflates.
        /// </summary>
        public override int GetItemViewType(int position) => Resource.Layout.item_view_message_centre;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is MessageCentreViewHolder messageHolder)
            {
                var message = _messages[position];
                messageHolder.text_view_date.Text = message.StartTime.ToString("dd MMMM, yyyy");
                messageHolder.text_view_title.Text = message.Title;
                messageHolder.text_view_body.SetServiceMessageText(message?.ShortBody, ColorHelper.BlackHex2A2A2D, Library.SelveTor.Portable.Enums.FontSizeType.Caption);
                // The highlighted arrow marks messages that have a more-information URL; a null or
                // empty URL gets the plain arrow.
                messageHolder.image_view_row_icon.SetImageResource(string.IsNullOrEmpty(message.MoreInformationUrl) ? Resource.Drawable.dm_checkbox_arrow_nohighlight : Resource.Drawable.dm_checkbox_arrow_highlight);
                // Unread messages show the marker and a red title; both are set in either case, so
                // a recycled row is reset.
                messageHolder.image_view_message_unread.Visibility = message.MessageUnread ? ViewStates.Visible : ViewStates.Gone;
                messageHolder.text_view_title.SetTextColor(message.MessageUnread ? ColorHelper.RedHexD40918 : ColorHelper.BlackHex2A2A2D);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(parent.Context).Inflate(viewType, parent, false);
            var messageHolder = new MessageCentreViewHolder(view, HideKeyboardHandler,activity);
            // Wired once per holder. BindingAdapterPosition is read at tap time, so it reflects
            // whichever message the holder is bound to then, and it is -1 if the row has no
            // current position.
            messageHolder.linear_layout_message.Click += (s, e) =>
            {
                iRecyclerViewButtonClick.ButtonClick(messageHolder.linear_layout_message.Id, new string[] { messageHolder.BindingAdapterPosition.ToString() });
            };
            return messageHolder;
        }

        public void UpdateMessageList(List<ServiceMessage> messages)
        {
            _messages = messages;
            NotifyDataSetChanged();
        }
    }
}
