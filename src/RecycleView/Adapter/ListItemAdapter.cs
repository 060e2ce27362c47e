/*
 * Binds a list of address items to RecyclerView rows, passing each row its item, the click
 * callback and the latest search text. UpdateModelList and ClearData swap the list and redraw all
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Views;
using SelveTor.Droid.RecycleView.ViewHolder;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Shared.Registration;

namespace SelveTor.Droid.RecycleView.Adapter
{
    public class ListItemAdapter: RecyclerView.Adapter
    {
        /// <summary>
        /// Stays null until UpdateModelList sets it, and ClearData leaves it unchanged.
        /// </summary>
        private string _addressSearchText;

        public override int ItemCount => _items.Count;

	    private Func<AddressListItemModel, Task> clickListener;
        private List<AddressListItemModel> _items;
        
        public ListItemAdapter(Func<AddressListItemModel, Task> clickListener)
        {
            this.clickListener = clickListener;
            _items = new List<AddressListItemModel>();
        }

        /// <summary>
        /// Keeps the caller's list itself rather than a copy, so changes made to it outside show up
        /// when rows are next bound.
        /// </summary>
        public ListItemAdapter(List<AddressListItemModel> items, Func<AddressListItemModel, Task> itemSelectAction) : this(itemSelectAction)
        {
            _items = items;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is ListItemViewHolder listHolder)
            {
                var itemModel = _items[position];
                listHolder.Bind(itemModel, clickListener, _addressSearchText);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.list_item, parent, false);
            return new ListItemViewHolder(itemView);
        }

        public void UpdateModelList(IEnumerable<AddressListItemModel> items, string addressSearchText)
        {
            // Copies the sequence, so the adapter's list is independent of the caller's
            // collection.
            _items = new List<AddressListItemModel>(items);
            _addressSearchText = addressSearchText;
            // Redraws every row, since any part of the list may have changed.
            NotifyDataSetChanged();
        }

        public void ClearData()
        {
            _items = new List<AddressListItemModel>();
            NotifyDataSetChanged();
        }
    }
}
