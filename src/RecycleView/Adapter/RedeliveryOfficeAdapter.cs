/*
 * Lists collection offices, each with a radio button, and keeps at most one of them as
 * SelectedOffice. Update replaces the list and clears the choice, and Select marks a choice
 * without reporting it. A tap on a row or on its radio button selects through Select and then
 * reports the choice to onSelected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyRedelivery.Inflight;

namespace SelveTor.Droid.RecycleView.Adapter
{
    /// <summary>
    /// The offices an item can be collected from, one selectable row each with its type's icon;
    /// a row chosen is reported to the screen.
    /// </summary>
    public class RedeliveryOfficeAdapter : RecyclerView.Adapter
    {
        public static readonly int ResourcePostOffice = Resource.Drawable.iconPostofficePin;
        public static readonly int ResourceDeliveryOffice = Resource.Drawable.iconDeliveryOfficePin;

        private readonly Activity activity;
        private readonly Action<OfficeLocation> onSelected;
        /// <summary>
        /// Starts empty, so ItemCount is 0 before the first Update.
        /// </summary>
        private List<OfficeLocation> offices = new List<OfficeLocation>();

        public OfficeLocation SelectedOffice { get; private set; }

        public RedeliveryOfficeAdapter(Activity activity, Action<OfficeLocation> onSelected)
        {
            this.activity = activity;
            this.onSelected = onSelected;
        }

        public override int ItemCount => offices.Count;

        public void Update(List<OfficeLocation> list)
        {
            offices = list ?? new List<OfficeLocation>();
            // The old choice is dropped even when the new list contains it.
            SelectedOffice = null;
            NotifyDataSetChanged();
        }

        /// <summary>Marks an office as chosen (null: none) without reporting it back.</summary>
        public void Select(OfficeLocation office)
        {
            // Stores the list's own element that equals the argument, not the argument itself. An
            // office not in the list, or null, clears the choice, and the full refresh updates
            // every radio button.
            SelectedOffice = office != null && offices.Contains(office) ? offices.First(x => x.Equals(office)) : null;
            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var holder = new RedeliveryPostOfficeViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.redelivery_post_office_row, parent, false));
            // One handler serves both the row and its radio button, so either tap selects the same
            // way.
            EventHandler click = (s, e) =>
            {
                int position = holder.BindingAdapterPosition;
                if (position >= 0 && position < offices.Count)
                {
                    Select(offices[position]);
                    onSelected?.Invoke(SelectedOffice);
                }
            };
            holder.ItemView.Click += click;
            holder.RadioButton.Click += click;
            return holder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is not RedeliveryPostOfficeViewHolder row)
            {
                return;
            }
            var office = offices[position];
            var details = office.OfficeDetails;
            var icon = row.ItemView.FindViewById<Android.Widget.ImageView>(Resource.Id.iv_post_office_type);
            icon.Visibility = ViewStates.Visible;
            // The icon view is looked up on every bind. Offices of the delivery-office type get
            // the delivery pin, and every other type gets the post-office pin.
            icon.SetImageResource(office.Type == RedeliveryInflightOfficeActivity.DeliveryOfficeType ? ResourceDeliveryOffice : ResourcePostOffice);
            FontHelper.SetStyle(activity, row.Name, details?.Name, FontSizeType.Normal, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            // Blank address parts are skipped; for example, the parts "A", null, " ", "T", "P"
            // give "A, T, P".
            FontHelper.SetStyle(activity, row.Address, string.Join(", ", new[] { details?.Address1, details?.Address2, details?.Address3, details?.Town, details?.Postcode }.Where(x => !string.IsNullOrWhiteSpace(x))),
                FontSizeType.Normal, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(activity, row.Distance, RedeliveryHelper.GetDistanceFormatted(office.LocationDetails?.Distance), FontSizeType.Normal, FontFaceType.Regular, ColorHelper.RMGreyHex404044);
            // Only the row equal to the current choice is checked; with no choice, no row is
            // checked.
            row.RadioButton.Checked = office.Equals(SelectedOffice);
        }
    }
}
