using System;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.CustomWidgets;

namespace SelveTor.Droid.RecycleView.ViewHolder
{
    /// <summary>
    /// A message of the message centre: date, title, body, unread dot and an arrow when it links
    /// to more information. Touching the row asks the screen to close the keyboard.
    /// </summary>
    public class MessageCentreViewHolder : RecyclerView.ViewHolder
    {
        public LinearLayout linear_layout_message { get; }
        public TextView text_view_date { get; }
        public TextView text_view_title { get; }
        public TextviewPrimary text_view_body { get; }
        public ImageView image_view_row_icon { get; }
        public ImageView image_view_message_unread { get; }

        public MessageCentreViewHolder(View itemView, EventHandler hideKeyboardHandler, Activity activity) : base(itemView)
        {
            linear_layout_message = itemView.FindViewById<LinearLayout>(Resource.Id.linear_layout_message);
            text_view_date = itemView.FindViewById<TextView>(Resource.Id.text_view_date);
            text_view_title = itemView.FindViewById<TextView>(Resource.Id.text_view_title);
            text_view_body = itemView.FindViewById<TextviewPrimary>(Resource.Id.text_view_body);
            image_view_row_icon = itemView.FindViewById<ImageView>(Resource.Id.image_view_row_icon);
            image_view_message_unread = itemView.FindViewById<ImageView>(Resource.Id.image_view_message_unread);
            linear_layout_message.Touch += (s, e) =>
            {
                hideKeyboardHandler?.Invoke(activity, EventArgs.Empty);
                e.Handled = false;
            };
        }
    }
}
