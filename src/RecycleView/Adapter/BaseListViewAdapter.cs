/*
 * Shows a list in which each row names its own layout resource. That id serves as the view type,
 * so rows of different layouts get separately inflated and recycled holders. A tap runs the row's
 * Action, and binding fills the title plus whichever of the optional description and right icon
 * views the layout has.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.RecycleView.Adapter.Base;

namespace SelveTor.Droid.RecycleView.Adapter
{
    /// <summary>
    /// The rows of the list pages (settings, legal, help): each row picks its own layout and runs
    /// its action when tapped.
    /// </summary>
    public class BaseListViewAdapter : RecyclerViewAdapterBase
    {
        private readonly List<RecyclerViewRowTitleDescription> rows;

        public BaseListViewAdapter(Activity activity, List<RecyclerViewRowTitleDescription> rows)
        {
            this.activity = activity;
            // A null list becomes empty, so ItemCount and the binders never see null.
            this.rows = rows ?? new List<RecyclerViewRowTitleDescription>();
        }

        public override int ItemCount => rows.Count;

        public override int GetItemViewType(int position) => rows[position].GetRowLayoutResourceId();

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // viewType is the layout id returned by GetItemViewType, so it is inflated as it is.
            var holder = new RowViewHolder(LayoutInflater.From(parent.Context).Inflate(viewType, parent, false));
            holder.ItemView.Click += (s, e) =>
            {
                // The position is read at tap time because the holder may have been rebound since
                // creation. A negative value (no position) or one past the list is ignored.
                if (holder.BindingAdapterPosition >= 0 && holder.BindingAdapterPosition < rows.Count)
                {
                    rows[holder.BindingAdapterPosition].Action?.Invoke();
                }
            };
            return holder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is RowViewHolder rowHolder)
            {
                var row = rows[position];
                activity.SetStyle(rowHolder.Title, row.Title, FontSizeType.Font16, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
                // Layouts without a description view skip this. Rows that are not description rows
                // get empty text, and their description view is hidden.
                if (rowHolder.Description != null)
                {
                    string description = (row as RecyclerViewTitleDescriptionRowDescription)?.Description;
                    activity.SetStyle(rowHolder.Description, description ?? string.Empty, FontSizeType.Font14, FontFaceType.Regular, ColorHelper.RMGreyHex333333);
                    rowHolder.Description.Visibility = string.IsNullOrEmpty(description) ? ViewStates.Gone : ViewStates.Visible;
                }
                // Skipped when the layout has no icon view.
                rowHolder.RightIcon?.SetImageResource(row.RightIconResourceId);
                holder.ItemView.ContentDescription = row.Title;
            }
        }

        private class RowViewHolder : RecyclerView.ViewHolder
        {
            public TextView Title { get; }
            public TextView Description { get; }
            public ImageView RightIcon { get; }

            public RowViewHolder(View itemView) : base(itemView)
            {
                Title = itemView.FindViewById<TextView>(Resource.Id.tv_row_title);
                Description = itemView.FindViewById<TextView>(Resource.Id.tv_row_description);
                RightIcon = itemView.FindViewById<ImageView>(Resource.Id.iv_row_arrow);
            }
        }
    }
}
