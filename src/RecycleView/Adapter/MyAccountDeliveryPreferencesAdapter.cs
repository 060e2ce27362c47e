/*
 * Fills a RecyclerView with delivery preference rows from a list that the owner supplies through
 * UpdateTable. Safe-place and accessibility rows get red icons and black text, plus a click
 * handler that sends a tracking event and passes the tapped model to the callback given at
 * construction. Any other row is drawn in grey with no click handler. Which holders get the click
 * handler is decided in OnCreateViewHolder from a running count of created holders, while texts
 * and colours are set per position in OnBindViewHolder.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Views;
using Android.Widget;

using AndroidX.RecyclerView.Widget;

using Library.SelveTor.Portable.Models.MyAccount;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Utils;

using SelveTor.Droid.RecycleView.Adapter.Base;
using SelveTor.Droid.RecycleView.ViewHolder;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.RecycleView.Adapter
{
    public class MyAccountDeliveryPreferencesAdapter : RecyclerViewAdapterBase
    {
        /// <summary>
        /// Receives the model of a tapped row; OnRowClicked is the only caller.
        /// </summary>
        private readonly Action<DeliveryPreferenceModel> _selectedItem;

        /// <summary>
        /// Starts empty so ItemCount is zero until UpdateTable supplies data; UpdateTable then
        /// stores the caller's list reference rather than a copy.
        /// </summary>
        private List<DeliveryPreferenceModel> _list;
        /// <summary>
        /// Counts created view holders; starting at -1 makes the first created holder look at index
        /// 0. Nothing resets it, even when UpdateTable replaces the list.
        /// </summary>
        private int _onCreateViewHolderRowIndex = -1;

        public MyAccountDeliveryPreferencesAdapter(Action<DeliveryPreferenceModel> selectedItem, Activity activity)
        {
            // activity is inherited from the base class and is used by OnBindViewHolder for
            // styling and by OnRowClicked for tracking.
            this.activity = activity;
            _list = new List<DeliveryPreferenceModel>();
            _selectedItem = selectedItem;
        }

        public override int ItemCount => _list.Count;

        /// <summary>
        /// Every row uses the same layout, and its resource id doubles as the view type that
        /// OnCreateViewHolder inflates.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return Resource.Layout.lay_my_account_delivery_preferences_row;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The item for this holder is chosen by creation order, not by position: the n-th
            // holder created (n from 0) inspects _list[n]. For example, with three items the first
            // three holders check items 0, 1 and 2, while a fourth holder finds the count past the
            // end and gets a null item.
            _onCreateViewHolderRowIndex++;
            LayoutInflater inflater = LayoutInflater.From(parent.Context);
            var view = inflater?.Inflate(viewType, parent, false);
            DeliveryPreferenceModel item = null;
            if (_onCreateViewHolderRowIndex >= 0 && _onCreateViewHolderRowIndex < _list.Count)
            {
                item = _list[_onCreateViewHolderRowIndex];
            }

            // Only a holder whose creation-time item is a safe-place or accessibility preference
            // receives OnRowClicked; any other holder gets null and so has no click callback, and
            // this stays with the holder whenever it is later bound to another position.
            if (DeliveryPreferenceHelper.IsSafeplacePreference(item) ||
                DeliveryPreferenceHelper.IsAccessibilityPreference(item))
            {
                return new MyAccountDeliveryPreferencesViewHolder(view, OnRowClicked);
            }

            return new MyAccountDeliveryPreferencesViewHolder(view, null);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // For an empty list or an out-of-range position binding does nothing, leaving the
            // holder's previous content in place.
            if (holder is MyAccountDeliveryPreferencesViewHolder vh && _list.Count > 0)
            {
                if (position >= 0 && position < _list.Count)
                {
                    var item = _list[position];
                    if (DeliveryPreferenceHelper.IsSafeplacePreference(item))
                    {
                        vh.iv_delivery_preference.SetImageResource(
                            Resource.Drawable.ic_safe_place_full,
                            ColorHelper.RedHexD40918);
                        vh.iv_arrow.TintIcon(ColorHelper.RedHexD40918);

                        activity.SetStyle(
                            vh.tv_delivery_preference_title,
                            StringResource.safeplace,
                            FontSizeType.Regular,
                            FontFaceType.Medium,
                            ColorHelper.BlackHex2A2A2D);

                        activity.SetStyle(
                            vh.tv_delivery_preference_description,
                            item.Value,
                            FontSizeType.Regular,
                            FontFaceType.Regular,
                            ColorHelper.BlackHex2A2A2D);
                    }
                    else if (DeliveryPreferenceHelper.IsAccessibilityPreference(item))
                    {
                        vh.iv_delivery_preference.SetImageResource(
                            Resource.Drawable.ic_accessibility_full_red,
                            ColorHelper.RedHexD40918);
                        vh.iv_arrow.TintIcon(ColorHelper.RedHexD40918);

                        activity.SetStyle(
                            vh.tv_delivery_preference_title,
                            Library.SelveTor.Portable.SharedResources.StringResource.accessibility,
                            FontSizeType.Regular,
                            FontFaceType.Medium,
                            ColorHelper.BlackHex2A2A2D);

                        activity.SetStyle(
                            vh.tv_delivery_preference_description,
                            item.Value,
                            FontSizeType.Regular,
                            FontFaceType.Regular,
                            ColorHelper.BlackHex2A2A2D);
                    }
                    else
                    {
                        // Other preference types get a transparent background on the optional
                        // safeplaceLayout view, a grey arrow and grey texts, and the Subtype as
                        // title instead of a fixed string.
                        var safeplaceLayout = holder.ItemView.FindViewById<LinearLayout>(Resource.Id.safeplaceLayout);
                        safeplaceLayout?.SetBackgroundResource(Resource.Color.Transparent_background);

                        vh.iv_arrow.TintIcon(ColorHelper.PlaceholderHintGreyHexC1C6C8);

                        activity.SetStyle(
                            vh.tv_delivery_preference_title,
                            item.Subtype,
                            FontSizeType.Regular,
                            FontFaceType.Medium,
                            ColorHelper.PlaceholderHintGreyHexC1C6C8);

                        activity.SetStyle(
                            vh.tv_delivery_preference_description,
                            item.Value,
                            FontSizeType.Regular,
                            FontFaceType.Regular,
                            ColorHelper.PlaceholderHintGreyHexC1C6C8);
                    }
                }
            }
        }

        private void OnRowClicked(int position)
        {
            // Positions outside the current list are ignored, so no event is tracked and the
            // callback is not called.
            if (position >= 0 && position < _list.Count)
            {
                // The safe-place tracking event is sent before the callback for both safe-place
                // and accessibility rows.
                TealiumHelper.TrackEvent(activity?.Application, TealiumViewType.DeliveryPreferencesAndAddress.SafeplaceEvent);
                var item = _list[position];
                _selectedItem(item);
            }
        }

        public void UpdateTable(List<DeliveryPreferenceModel> model, RecyclerView rv)
        {
            // A null or empty model is ignored and the previously shown list stays on screen.
            if (model != null && model.Count > 0)
            {
                _list = model;
                NotifyDataSetChanged();
                // After the refresh, the RecyclerView is scrolled back to its top-left origin.
                rv?.ScrollTo(0, 0);
            }
        }
    }
}
