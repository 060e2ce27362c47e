/*
 * Lists one group's options as radio rows and lets the screen choose one of them. The screen owns
 * the choice: a tap only reports the option through onSelect, and the check mark moves when the
 * screen writes SelectedValue, which redraws all rows. EnableItems and DisableItems edit one
 * shared set of disabled options, which binding reads to grey out and lock rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.RecycleView.ViewHolder;

namespace SelveTor.Droid.RecycleView.Adapter
{
    /// <summary>
    /// One group of a services near you filter: a single choice among its options. A tap on an
    /// enabled option passes its text to the filter; disabled options can't be chosen.
    /// </summary>
    public class ServicesNearYouSingleFilterAdapter : RecyclerView.Adapter
    {
        private readonly IList<string> items;
        private readonly Action<string> onSelect;
        /// <summary>
        /// Keyed by option text, so equal texts in items share one entry and are enabled or
        /// disabled together.
        /// </summary>
        private readonly HashSet<string> disabledItems = new HashSet<string>();
        private string selectedValue;

        public ServicesNearYouSingleFilterAdapter(IList<string> items, Action<string> onSelect)
        {
            this.items = items;
            this.onSelect = onSelect;
        }

        /// <summary>The chosen option, or null for none.</summary>
        public string SelectedValue
        {
            get => selectedValue;
            set
            {
                selectedValue = value;
                NotifyDataSetChanged();
            }
        }

        public override int ItemCount => items.Count;

        /// <summary>Enables the given options, or every option when null.</summary>
        public void EnableItems(IEnumerable<string> enable)
        {
            if (enable == null)
            {
                disabledItems.Clear();
            }
            else
            {
                // ExceptWith only removes, so options that are not disabled are ignored.
                disabledItems.ExceptWith(enable);
            }
            NotifyDataSetChanged();
        }

        /// <summary>Disables the given options, or every option when null.</summary>
        public void DisableItems(IEnumerable<string> disable)
        {
            // With null, every option in items is added; options already disabled stay as they
            // are.
            disabledItems.UnionWith(disable ?? items);
            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.recycler_row_services_near_you_filter, parent, false);
            var vh = new ServicesNearYouFilterViewHolder(view);
            vh.rb_filter.Click += (s, e) =>
            {
                // ElementAtOrDefault gives null for -1 or a position past the end, so a tap during
                // a change does nothing except the refresh.
                string item = items.ElementAtOrDefault(vh.BindingAdapterPosition);
                if (item != null && !disabledItems.Contains(item))
                {
                    onSelect?.Invoke(item);
                }
                // Always rebinds the tapped row. A radio button that Android checked on click then
                // goes back to matching selectedValue until the screen sets a new value.
                NotifyItemChanged(vh.BindingAdapterPosition);
            };
            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            if (viewHolder is not ServicesNearYouFilterViewHolder vh)
            {
                return;
            }
            string item = items[position];
            bool enabled = !disabledItems.Contains(item);
            FontHelper.SetStyle(vh.ItemView.Context, vh.rb_filter, item, FontSizeType.Font16, FontFaceType.Regular, enabled ? ColorHelper.BlackHex2A2A2D : ColorHelper.MidGreyHex9C9C9C);
            // Set on every bind, because a recycled row keeps the checked state of the option it
            // last showed.
            vh.rb_filter.Checked = item == selectedValue;
            vh.rb_filter.Enabled = enabled;
            vh.ll_filter_row.Enabled = enabled;
        }
    }
}
