/*
 * Lists the user's saved addresses and reports a tapped one through the selectedItem callback
 * given to the constructor. OnCreateViewHolder hands each holder OnRowClicked, which logs an
 * analytics event and passes the address at that position to the callback. UpdateTable replaces
 * the whole list, while UpdateAddress swaps one entry matched by ID and refreshes only that row.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.MyAccount;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.LorviTra;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.RecycleView.Adapter.Base;
using SelveTor.Droid.RecycleView.ViewHolder;

namespace SelveTor.Droid.RecycleView.Adapter
{
    class MyAccountAddressAdapter : RecyclerViewAdapterBase
    {
        /// <summary>
        /// Receives the chosen address; it is called only from OnRowClicked.
        /// </summary>
        private Action<UserAddressModel> selectedItem;

        private List<UserAddressModel> list;

        public MyAccountAddressAdapter(Action<UserAddressModel> selectedItem)
        {
            list = new List<UserAddressModel>();
            this.selectedItem = selectedItem;
        }

        public override int ItemCount => list.Count;

        public override int GetItemViewType(int position) => Resource.Layout.item_view_my_account_address;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context).Inflate(viewType, parent, false);
            return new MyAccountAddressViewHolder(itemView, OnRowClicked);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is MyAccountAddressViewHolder myAccountAddressViewHolder && list.Count > 0)
            {
                var userAddress = list[position];
                // A null entry is skipped, so the row keeps the text from its previous bind.
                if (userAddress != null)
                {
                    myAccountAddressViewHolder.tv_flat_name.Text = userAddress.FlatName;
                    myAccountAddressViewHolder.tv_flat_name.Visibility = string.IsNullOrWhiteSpace(userAddress.FlatName) ? ViewStates.Gone : ViewStates.Visible;
                    // A street of exactly "-" or "_" is shown on its own line, and the property
                    // line takes the number, or the name when there is no number.
                    if (!string.IsNullOrWhiteSpace(userAddress.Street) && (userAddress.Street == "-" || userAddress.Street == "_"))
                    {
                        myAccountAddressViewHolder.tv_street.Text = userAddress.Street;
                        myAccountAddressViewHolder.tv_property_name.Text = string.IsNullOrWhiteSpace(userAddress.PropertyNumber) ? userAddress.PropertyName : userAddress.PropertyNumber;
                    }
                    else
                    {
                        myAccountAddressViewHolder.tv_street.Visibility = ViewStates.Gone;
                        // Otherwise the street line is hidden and the street joins the property
                        // line: an empty number gives "Rose Cottage High St", an empty name gives
                        // "12 High St", and both present gives "Rose Cottage 12 High St".
                        myAccountAddressViewHolder.tv_property_name.Text = string.IsNullOrWhiteSpace(userAddress.PropertyNumber) ? userAddress.PropertyName + " " + userAddress.Street : string.IsNullOrWhiteSpace(userAddress.PropertyName) ? userAddress.PropertyNumber + " " + userAddress.Street : userAddress.PropertyName + " " + userAddress.PropertyNumber + " " + userAddress.Street;
                    }
                    myAccountAddressViewHolder.tv_city.Text = userAddress.City;
                    myAccountAddressViewHolder.tv_county.Text = userAddress.County;
                    myAccountAddressViewHolder.tv_county.Visibility = string.IsNullOrWhiteSpace(userAddress.County) ? ViewStates.Gone : ViewStates.Visible;
                    myAccountAddressViewHolder.tv_country.Text = userAddress.Country;
                    myAccountAddressViewHolder.tv_postcode.Text = userAddress.PostCode;



                }
            }
        }

        private void OnRowClicked(int position)
        {
            // Negative positions, such as RecyclerView's -1 no-position value, are ignored.
            if (position > -1)
            {
                // Which analytics event is sent depends on whether the delivery-preferences menu
                // option is shown; the selection itself happens in either case.
                if (LorviTraGeneralSettingsManager.Instance.ShowDeliveryPreferencesMenuOption)
                {
                    TealiumHelper.TrackEvent(activity?.Application, TealiumViewType.DeliveryPreferencesAndAddress.AddressEvent, null);
                }
                else
                {
                    TealiumHelper.TrackEvent(activity?.Application, TealiumViewType.UpdateAddress.EditAddressEvent, null);
                }
                var userAddress = list[position];
                selectedItem(userAddress);
            }
        }

        /// <summary>
        /// A null or empty list is ignored, and the current rows stay.
        /// </summary>
        public void UpdateTable(List<UserAddressModel> model, RecyclerView rv)
        {
            if (model != null && model.Count > 0)
            {
                list = model;
                NotifyDataSetChanged();
                rv?.ScrollTo(0, 0);
            }
        }

        public void UpdateAddress(UserAddressModel model, RecyclerView rv)
        {
            if (list != null)
            {
                // Matches on ID. An address not in the list changes nothing, while a match
                // refreshes only that row and scrolls it into view.
                var newPosition = list.FindIndex(x => x.ID == model.ID);

                if (newPosition > -1)
                {
                    list[newPosition] = model;
                    NotifyItemChanged(newPosition);
                    rv?.ScrollToPosition(newPosition);
                }
            }
        }
    }
}
