/*
 * Lists Post Offices for the redelivery screen, one selectable radio row each, and holds the
 * chosen office. Every change of list or choice is followed by a call back into the owning screen
 * to update its button; the screen reads the choice through GetSelectedOffice. The row holder
 * defined here is also used by RedeliveryOfficeAdapter.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.Accessibility;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyRedelivery.Redelivery;

namespace SelveTor.Droid.RecycleView.Adapter
{
    /// <summary>
    /// The Post Offices a redelivery can go to, one selectable row each (name, address, distance);
    /// choosing a row tells the screen to update its button.
    /// </summary>
    public class RedeliveryPostOfficeAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Typed as the concrete screen because UpdateButtonEnability is called on it.
        /// </summary>
        private readonly Redelivery7WhereOfficeActivity activity;
        private List<OfficeLocation> offices = new List<OfficeLocation>();
        private OfficeLocation selectedOffice;

        public RedeliveryPostOfficeAdapter(Redelivery7WhereOfficeActivity activity)
        {
            this.activity = activity;
        }

        public override int ItemCount => offices.Count;

        public OfficeLocation GetSelectedOffice() => selectedOffice;

        /// <summary>Shows the offices given; a selected office stays selected while it is listed.</summary>
        public void UpdateTable(List<OfficeLocation> list, RecyclerView recyclerView)
        {
            offices = list ?? new List<OfficeLocation>();
            // A choice survives a new list only if that list contains an equal office. The stored
            // object then stays the old one rather than the list's element.
            if (selectedOffice != null && !offices.Contains(selectedOffice))
            {
                selectedOffice = null;
            }
            NotifyDataSetChanged();
            // Called even when the choice is unchanged, so the button always follows a new list.
            activity.UpdateButtonEnability();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var holder = new RedeliveryPostOfficeViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.redelivery_post_office_row, parent, false));
            // The row and its radio button both select, with the position read at the time of the
            // tap.
            holder.ItemView.Click += (s, e) => Select(holder.BindingAdapterPosition);
            holder.RadioButton.Click += (s, e) => Select(holder.BindingAdapterPosition);
            return holder;
        }

        private void Select(int position)
        {
            // A negative (no position) or stale position leaves the choice as it was.
            if (position < 0 || position >= offices.Count)
            {
                return;
            }
            selectedOffice = offices[position];
            // Every row is rebound, so the previously chosen radio button is unchecked.
            NotifyDataSetChanged();
            activity.UpdateButtonEnability();
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is not RedeliveryPostOfficeViewHolder row)
            {
                return;
            }
            var office = offices[position];
            var details = office.OfficeDetails;
            string address = string.Join(", ", new[] { details?.Address1, details?.Address2, details?.Address3, details?.Town, details?.Postcode }.Where(x => !string.IsNullOrWhiteSpace(x)));
            FontHelper.SetStyle(activity, row.Name, details?.Name, FontSizeType.Normal, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(activity, row.Address, address, FontSizeType.Normal, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(activity, row.Distance, RedeliveryHelper.GetDistanceFormatted(office.LocationDetails?.Distance), FontSizeType.Normal, FontFaceType.Regular, ColorHelper.RMGreyHex404044);
            row.RadioButton.Checked = office.Equals(selectedOffice);
            // Built after the distance is styled, since it reads row.Distance.Text. The name and
            // address each get a pause suffix so a screen reader separates the three parts.
            row.ItemView.ContentDescription = TalkBackHelper.SuffixTalkbackPause(details?.Name) + TalkBackHelper.SuffixTalkbackPause(address) + row.Distance.Text;
        }
    }

    public class RedeliveryPostOfficeViewHolder : RecyclerView.ViewHolder
    {
        public RadioButton RadioButton { get; }
        public TextviewPrimary Name { get; }
        public TextviewPrimary Address { get; }
        public TextviewPrimary Distance { get; }

        /// <summary>
        /// Looks up the radio button and the three text lines once for each inflated row.
        /// </summary>
        public RedeliveryPostOfficeViewHolder(View itemView) : base(itemView)
        {
            RadioButton = itemView.FindViewById<RadioButton>(Resource.Id.rb_post_office);
            Name = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_post_office_name);
            Address = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_post_office_address);
            Distance = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_post_office_distance);
        }
    }
}
