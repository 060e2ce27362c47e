/*
 * Lists stored redelivery records, each as lines of "label: value" text with a delete button. A
 * tap on delete passes the row's position and the record's Id to deleteAction. The list changes
 * only through RemoveItemAtPostion or UpdateList, which keep the adapter's item list and the
 * RecyclerView's view of it in step.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.SqlLite;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.RecycleView.Adapter
{
    /// <summary>
    /// The redeliveries booked on this device; each row's delete button passes its position and
    /// stored id to the screen, which asks before deleting.
    /// </summary>
    public class RedeliveryHistoryAdapter : RecyclerView.Adapter
    {
        private readonly Activity activity;
        private readonly Action<int, int> deleteAction;
        /// <summary>
        /// Not readonly, because UpdateList swaps in a new list.
        /// </summary>
        private List<RedeliveryHistoryModel> items;

        public RedeliveryHistoryAdapter(Activity activity, List<RedeliveryHistoryModel> items, Action<int, int> deleteAction)
        {
            this.activity = activity;
            this.items = items ?? new List<RedeliveryHistoryModel>();
            this.deleteAction = deleteAction;
        }

        public override int ItemCount => items.Count;

        /// <summary>
        /// Removes one row and notifies only that position, so the list animates the removal. An
        /// out-of-range position changes nothing.
        /// </summary>
        public void RemoveItemAtPostion(int position)
        {
            if (position >= 0 && position < items.Count)
            {
                items.RemoveAt(position);
                NotifyItemRemoved(position);
            }
        }

        public void UpdateList(List<RedeliveryHistoryModel> list)
        {
            // A null list becomes empty, and the full refresh rebinds every visible row.
            items = list ?? new List<RedeliveryHistoryModel>();
            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var holder = new RedeliveryHistoryViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.redelivery_history_row, parent, false));
            // The button text is the same for every row, so it is set once when the holder is
            // created rather than on every bind.
            holder.Delete.Text = StringResource.delete;
            holder.Delete.Click += (s, e) =>
            {
                // Read at tap time, since removals shift positions; a negative or stale position
                // is ignored.
                int position = holder.BindingAdapterPosition;
                if (position >= 0 && position < items.Count)
                {
                    deleteAction?.Invoke(position, items[position].Id);
                }
            };
            return holder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is not RedeliveryHistoryViewHolder row)
            {
                return;
            }
            var item = items[position];
            SetRow(row.Reference, StringResource.redelivery_reference_no_colon, item.CaseReference);
            SetRow(row.Date, StringResource.redelivery_date, item.RedeliveryDate);
            SetRow(row.Option, StringResource.chosen_redelivery_option, item.DeliveryOption);
            SetRow(row.Address, StringResource.address, item.Address);
            // A blank item number shows the not-provided text instead of an empty value.
            SetRow(row.ItemNumber, StringResource.reference_number, string.IsNullOrWhiteSpace(item.ItemNumber) ? StringResource.not_provided : item.ItemNumber);
            SetRow(row.Email, StringResource.confirmation_sent_to, item.Email);
        }

        private void SetRow(TextviewPrimary view, string label, string value)
        {
            // Every line follows "label: value". For example, label "Date" with value "Monday"
            // gives "Date: Monday", and a null value leaves "Date: ".
            FontHelper.SetStyle(activity, view, $"{label}: {value}", FontSizeType.Normal, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
        }
    }

    /// <summary>
    /// Looks up a row's seven views once, when its view is inflated, so binding does no searching.
    /// </summary>
    public class RedeliveryHistoryViewHolder : RecyclerView.ViewHolder
    {
        public TextviewPrimary Reference { get; }
        public TextviewPrimary Date { get; }
        public TextviewPrimary Option { get; }
        public TextviewPrimary Address { get; }
        public TextviewPrimary ItemNumber { get; }
        public TextviewPrimary Email { get; }
        public ButtonSecondary Delete { get; }

        public RedeliveryHistoryViewHolder(View itemView) : base(itemView)
        {
            Reference = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_history_reference);
            Date = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_history_date);
            Option = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_history_option);
            Address = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_history_address);
            ItemNumber = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_history_item_number);
            Email = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_history_email);
            Delete = itemView.FindViewById<ButtonSecondary>(Resource.Id.btn_history_delete);
        }
    }
}
