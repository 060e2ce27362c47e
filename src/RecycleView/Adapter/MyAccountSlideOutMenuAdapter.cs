/*
 * Shows the account slide-out menu as a list of MyAccountSlideOutMenu rows, each with a title,
 * left and right icons and an action. The adapter reads rows by position from the sequence given
 * at construction and runs a row's action when its holder reports a click. A row whose title
 * equals the logout string is drawn in red with no icons and extra left padding. Every other row
 * is drawn in black with its icons.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.Views;

using AndroidX.RecyclerView.Widget;

using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Portable.SharedResources;

using SelveTor.Droid.HelperUI;
using SelveTor.Droid.RecycleView.ViewHolder;

namespace SelveTor.Droid.RecycleView.Adapter
{
    /// <summary>
    /// Describes one menu row: the text shown, the drawable ids for both icons and the action run
    /// on tap, which may be null.
    /// </summary>
    public class MyAccountSlideOutMenu
    {
        public string Title { get; set; }
        public Action Action { get; set; }
        public int RightIconResourceId { get; set; }
        public int LeftIconResourceId { get; set; }
    }

    public class MyAccountSlideOutMenuAdapter : RecyclerView.Adapter
    {
        private readonly Context context;
        /// <summary>
        /// Kept as the caller's IEnumerable; Count() and ElementAt() may walk the sequence on each
        /// call unless it is a list or collection.
        /// </summary>
        private IEnumerable<MyAccountSlideOutMenu> rows;

        public override int ItemCount => rows.Count();

        public MyAccountSlideOutMenuAdapter(Context context, IEnumerable<MyAccountSlideOutMenu> rows)
        {
            this.context = context;
            this.rows = rows;
        }

        public override int GetItemViewType(int position)
        {
            return Resource.Layout.lay_my_account_slide_menu_row;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Every holder gets OnClick, so all rows, logout included, are clickable.
            return new MyAccountMenuRowViewHolder(LayoutInflater.From(parent.Context).Inflate(viewType, parent, false), OnClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is MyAccountMenuRowViewHolder vh)
            {
                // Logout is recognised only by comparing the title with the shared logout string;
                // any other title is styled as an ordinary row.
                if (rows.ElementAt(position).Title == Library.SelveTor.Portable.SharedResources.StringResource.logout)
                {
                    context.SetStyle(
                        view: vh.Title,
                        text: rows.ElementAt(position).Title,
                        fontSizeType: FontSizeType.Regular,
                        fontFaceType: FontFaceType.Regular,
                        colorHexCode: ColorHelper.RedHexD40918);

                    // The arrow becomes Invisible and keeps its space, while the left icon is
                    // Gone; the title gets 25 pixels of left padding in its place.
                    vh.imageArrow.Visibility = ViewStates.Invisible;
                    vh.imageIcon.Visibility = ViewStates.Gone;
                    vh.Title.SetPadding(25, 0, 0, 0);
                }
                else
                {
                    // The non-logout branch restores arrow and icon visibility and the padding,
                    // so a holder that once showed logout can be reused for another row.
                    context.SetStyle(
                        view: vh.Title,
                        text: rows.ElementAt(position).Title,
                        fontSizeType: FontSizeType.Regular,
                        fontFaceType: FontFaceType.Regular,
                        colorHexCode: ColorHelper.BlackHex2A2A2D);

                    vh.imageArrow.SetImageResource(rows.ElementAt(position).RightIconResourceId);
                    vh.imageIcon.SetImageResource(rows.ElementAt(position).LeftIconResourceId);
                    vh.imageArrow.Visibility = ViewStates.Visible;
                    vh.imageIcon.Visibility = ViewStates.Visible;
                    vh.Title.SetPadding(0, 0, 0, 0);
                }
            }
        }

        void OnClick(int position)
        {
            // A row with a null Action does nothing when tapped.
            rows.ElementAt(position).Action?.Invoke();
        }
    }
}
