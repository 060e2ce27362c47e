/*
 * Shows saved postage receipts as rows with a name, a formatted date and a TalkBack description
 * giving the row's place in the list. A tap on a row clears two static flags on MyHistoryActivity,
 * logs an analytics event and opens the receipt result screen with the receipt's Id. The list is
 * replaced by UpdateList or RemoveItemInList; the caller owns edits to its contents, and HasData
 * and GetItemIdToDelete read it.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.Base;
using SelveTor.Droid.RecycleView.Adapter.Base;
using SelveTor.Droid.RecycleView.ViewHolder;
using Library.SelveTor.Portable;
using Library.SelveTor.Portable.Models.SqlLite;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.JourneyMyHistory;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.Enums;
using SelveTor.Droid.Accessibility;

namespace SelveTor.Droid.RecycleView.Adapter;

public class PostageReceiptsAdapter : RecyclerViewAdapterBase
{
    List<MyProofsOfPostingModel> _list = new();

    private RecyclerView recyclerView;

    public PostageReceiptsAdapter(Activity activity, RecyclerView recyclerview)
    {
        this.activity = activity;
        this.recyclerView = recyclerview;
    }

    public override int ItemCount => _list?.Count ?? 0;

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        var itemView = LayoutInflater.From(parent.Context)?.Inflate(Resource.Layout.recycler_row_layout_postage_receipt, parent, false);
        var viewholder = new PostageReceiptsViewHolder(itemView);

        // Checked when the holder is created, not when it is bound, so holders made while the list
        // was empty keep their default accessibility setting.
        if (_list?.Count > 0)
        {
            viewholder.LinearLayoutPaperReceiptsResultsRoot.ImportantForAccessibility = ImportantForAccessibility.Yes;
            viewholder.LinearLayoutRoot.ImportantForAccessibility = ImportantForAccessibility.Yes;
        }

        viewholder.LinearLayoutRoot.Click += (s, e) =>
        {
            var position = viewholder.BindingAdapterPosition;
            // The position is read at tap time and checked against the current list, so taps
            // during a change or on a removed row do nothing.
            if (position < 0 || position >= _list.Count)
                return;

            MyHistoryActivity.HasProofOfPostingPhotoTaken = false;
            MyHistoryActivity.HasUploadedProofOfPostagePhoto = false;

            TealiumHelper.TrackEvent(activity.Application, Library.SelveTor.Portable.Tealium.TealiumViewType.PurchaseHistory.ReceiptDetailsEvent, null);

            Intent intent = new Intent(activity, typeof(PostageReceiptsResultActivity));
            intent.PutExtra("model_id_key", _list[position].Id);
            // Requires the activity to be a BaseActivity; the cast throws otherwise.
            TransitionHelper.StartActivity(
                activity,
                intent,
                ((BaseActivity)activity).thisViewType,
                TransitionAnimationType.None);
        };

        // Runs each time a holder is created, setting the same white background on the list.
        recyclerView.SetBackgroundColor(Library.SelveTor.Shared.Helper.ColorHelper.WhiteHexFFFFFF);

        return viewholder;
    }

    public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
    {
        if (holder is PostageReceiptsViewHolder vh)
        {
            var item = _list[position];
            vh.TextviewName.Text = item.Name;
            vh.TextviewDateAdded.Text = Library.SelveTor.Portable.Utils.MyHistoryHelper.GetDatePostageCreatedOn(item.TimeStamp);
            vh.TextviewDateAdded.SetTextColor(Library.SelveTor.Shared.Helper.ColorHelper.RMGreyHex404044);
            // The read-out ends with the row's one-based place; row index 1 of a four-item list
            // ends with 2, then the "of" text, then 4.
            vh.LinearLayoutRoot.ContentDescription = TalkBackHelper.SuffixTalkbackPause(AccessibilityResource.receipt_name) + TalkBackHelper.SuffixTalkbackPause(vh.TextviewName.Text) + vh.TextviewDateAdded.Text + TalkBackHelper.SuffixTalkbackPause(AccessibilityResource.button) + (position + 1).ToString() + TalkBackHelper.SuffixTalkbackPause(AccessibilityResource.of) + _list.Count.ToString();
        }
    }

    /// <summary>
    /// The caller passes the list with the item already removed, so the animation removes the row
    /// at position without rebinding the others.
    /// </summary>
    public void RemoveItemInList(int position, List<MyProofsOfPostingModel> list)
    {
        _list = list;
        NotifyItemRemoved(position);
    }

    public bool HasData()
    {
        return _list.Any();
    }

    public void UpdateList(List<MyProofsOfPostingModel> list)
    {
        _list = list;
        NotifyDataSetChanged();
    }

    /// <summary>
    /// Maps a row position to the stored receipt Id; an out-of-range position throws.
    /// </summary>
    public int GetItemIdToDelete(int position)
    {
        return _list[position].Id;
    }
}
