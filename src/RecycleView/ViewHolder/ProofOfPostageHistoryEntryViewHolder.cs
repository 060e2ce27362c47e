/*
 * Shows one proof-of-posting history entry and sends three actions to callbacks given at creation.
 * The handlers are attached once and read the entry field only when tapped. So after the
 * ProofsOfPostageHistoryEntry setter rebinds a recycled row, every tap reports the entry now
 * shown. The setter both stores the entry and fills the three text views. A null entry empties
 * them, and a tap before any entry is set passes null to the callbacks.
 */
using System;
using System.Globalization;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.RecycleView.ViewHolder
{
    /// <summary>
    /// An item of the proof-of-posting history: reference, service and posting date. A tap opens
    /// its certificate; Track and Delete act on the entry bound last.
    /// </summary>
    public class ProofOfPostageHistoryEntryViewHolder : RecyclerView.ViewHolder
    {
        private readonly TextviewPrimary tv_reference;
        private readonly TextviewPrimary tv_service;
        private readonly TextviewPrimary tv_posted_on;
        /// <summary>
        /// Shared by the property and the three click lambdas; it holds the last value set.
        /// </summary>
        private ProofsOfPostageHistoryEntryModel entry;

        public ProofOfPostageHistoryEntryViewHolder(View itemView, Action<ProofsOfPostageHistoryEntryModel> onClick, Action<ProofsOfPostageHistoryEntryModel, int> onDelete, Action<ProofsOfPostageHistoryEntryModel> onTrack) : base(itemView)
        {
            tv_reference = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_reference);
            tv_service = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_service);
            tv_posted_on = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_posted_on);
            var track = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_track);
            var delete = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_delete_entry);

            FontHelper.SetStyle(itemView.Context, tv_reference, string.Empty, FontSizeType.Font16, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(itemView.Context, tv_service, string.Empty, FontSizeType.Font14, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(itemView.Context, tv_posted_on, string.Empty, FontSizeType.Font14, FontFaceType.Regular, ColorHelper.RMGreyHex404044);
            // Track and Delete get their fixed labels and red text here, once, and are not touched
            // on bind.
            FontHelper.SetStyle(itemView.Context, track, StringResource.track, FontSizeType.Font14, FontFaceType.Regular, ColorHelper.RedHexD40918);
            FontHelper.SetStyle(itemView.Context, delete, StringResource.delete, FontSizeType.Font14, FontFaceType.Regular, ColorHelper.RedHexD40918);

            // A null callback makes the tap do nothing, and the same holds for Track and Delete.
            itemView.FindViewById(Resource.Id.ll_proof_of_postage_entry).Click += (s, e) => onClick?.Invoke(entry);
            track.Click += (s, e) => onTrack?.Invoke(entry);
            // Delete also passes the current adapter position so the caller can remove the right
            // row; it is -1 if the holder is no longer bound.
            delete.Click += (s, e) => onDelete?.Invoke(entry, BindingAdapterPosition);
        }

        public ProofsOfPostageHistoryEntryModel ProofsOfPostageHistoryEntry
        {
            get => entry;
            set
            {
                entry = value;
                tv_reference.Text = value?.MailPieceId;
                tv_service.Text = value?.ServiceName;
                // The invariant culture keeps month names in English whatever the device locale.
                // The pattern gives the day without a leading zero, the full month name and a
                // four-digit year, and the result is placed into the posted_blank format.
                tv_posted_on.Text = value == null ? string.Empty : string.Format(StringResource.posted_blank, value.PostedOn.ToString("d MMMM yyyy", CultureInfo.InvariantCulture));
            }
        }
    }
}
