/*
 * Builds one row per model from a single fixed row layout, styling the title and showing or hiding
 * the right icon. A tap is sent to the listener as the row's current position plus its title. A
 * null model list becomes empty.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.Interface;
using SelveTor.Droid.RecycleView.Adapter.Base;

namespace SelveTor.Droid.RecycleView.Adapter
{
    /// <summary>
    /// A list of tappable rows, each a title with an icon on the right; a tap reports the row's
    /// position and title to the listener.
    /// </summary>
    public class GenericListAdapter : RecyclerViewAdapterBase
    {
        private readonly List<GenericListAdapterModel> list;
        private readonly IGenericListAdapter listener;

        public GenericListAdapter(Activity activity, List<GenericListAdapterModel> list, IGenericListAdapter listener)
        {
            this.activity = activity;
            this.list = list ?? new List<GenericListAdapterModel>();
            this.listener = listener;
        }

        public override int ItemCount => list.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // All rows share this one layout, so viewType is not used.
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_generic_list_row, parent, false);
            var holder = new GenericListViewHolder(view);
            // The click is wired once for each created holder. The position is looked up at tap
            // time so that a recycled holder reports the row it currently shows; negative or
            // out-of-range positions are dropped.
            view.Click += (s, e) =>
            {
                int position = holder.BindingAdapterPosition;
                if (position >= 0 && position < list.Count)
                    listener?.RowClicked(position, list[position].Title);
            };
            return holder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is GenericListViewHolder vh)
            {
                var model = list[position];
                FontHelper.SetStyle(activity, vh.Title, model.Title, FontSizeType.S16, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
                // The accessibility text is the title followed directly by the shared button word.
                vh.ItemView.ContentDescription = model.Title + AccessibilityResource.button;
                // An id of 0 means no icon. Both branches set Visibility because a recycled holder
                // may still carry the previous row's state; for example, a row with icon 0 bound
                // after a row with an icon hides that icon.
                if (model.RightIconResourceId != 0)
                {
                    vh.RightIcon.SetImageResource(model.RightIconResourceId);
                    vh.RightIcon.Visibility = ViewStates.Visible;
                }
                else
                {
                    vh.RightIcon.Visibility = ViewStates.Gone;
                }
            }
        }

        private class GenericListViewHolder : RecyclerView.ViewHolder
        {
            public TextView Title { get; }
            public ImageView RightIcon { get; }

            public GenericListViewHolder(View itemView) : base(itemView)
            {
                Title = itemView.FindViewById<TextView>(Resource.Id.tv_generic_row_title);
                RightIcon = itemView.FindViewById<ImageView>(Resource.Id.iv_generic_row_right_icon);
            }
        }
    }
}
