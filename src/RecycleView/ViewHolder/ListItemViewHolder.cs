/*
 * Turns one address search result into a reused list row and passes taps to an async handler. Bind
 * stores the model and the handler in fields. The click handler, attached once in the constructor,
 * reads those fields at tap time, so a recycled row always reports the item bound last. A tap
 * before the first Bind does nothing, because the handler skips when either field is null.
 */
using System;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Shared.Registration;
using SelveTor.Droid.CustomWidgets;

namespace SelveTor.Droid.RecycleView.ViewHolder
{
    /// <summary>
    /// A row of an address search: the text with the searched words in bold; a group of
    /// addresses (a street) shows an arrow as it opens a further list.
    /// </summary>
    public class ListItemViewHolder : RecyclerView.ViewHolder
    {
        private readonly TextviewPrimary text;
        private readonly ImageView arrow;
        private AddressListItemModel item;
        private Func<AddressListItemModel, Task> clickListener;

        public ListItemViewHolder(View itemView) : base(itemView)
        {
            text = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_list_item);
            arrow = itemView.FindViewById<ImageView>(Resource.Id.iv_list_item_arrow);
            // Subscribed once per holder instead of in Bind, so rebinding a recycled row never
            // stacks extra handlers.
            itemView.Click += async (sender, e) =>
            {
                if (item != null && clickListener != null)
                {
                    await clickListener(item);
                }
            };
        }

        public void Bind(AddressListItemModel model, Func<AddressListItemModel, Task> onClick, string searchText)
        {
            item = model;
            clickListener = onClick;
            var value = model.Value ?? string.Empty;
            var spannable = new SpannableString(value);
            // Only the first case-insensitive match of the trimmed search text is bolded, and a
            // blank search gives -1 and no span. Example: value "10 High Street" with search "
            // high " gives start 3, so characters 3 to 7 become bold.
            var start = string.IsNullOrWhiteSpace(searchText) ? -1 : value.IndexOf(searchText.Trim(), StringComparison.OrdinalIgnoreCase);
            if (start >= 0)
            {
                spannable.SetSpan(new StyleSpan(TypefaceStyle.Bold), start, start + searchText.Trim().Length, SpanTypes.ExclusiveExclusive);
            }
            text.TextFormatted = spannable;
            // Set on every bind because a recycled row would otherwise keep the arrow state of the
            // item it showed before.
            arrow.Visibility = model.IsGrouped ? ViewStates.Visible : ViewStates.Gone;
            arrow.SetImageResource(Resource.Drawable.icon_arrow_right_big_blue);
        }
    }
}
