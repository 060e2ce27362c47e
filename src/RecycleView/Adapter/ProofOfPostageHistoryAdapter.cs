/*
 * Lists proof-of-postage history entries, leaving per-row display and the click, delete and track
 * callbacks to the view holder, which receives them at creation and its model at bind. DeleteRow
 * removes an entry from the SQLite store and then from the list by MailPieceId, followed by a full
 * refresh.
 */
using System;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Shared.SqlLite;
using System.Collections.Generic;
using SelveTor.Droid.RecycleView.ViewHolder;

namespace SelveTor.Droid.RecycleView.Adapter;

public class ProofOfPostageHistoryAdapter : RecyclerView.Adapter
{
    private List<ProofsOfPostageHistoryEntryModel> _history;
    private readonly Action<ProofsOfPostageHistoryEntryModel> _onClickAction;
    private readonly Action<ProofsOfPostageHistoryEntryModel, int> _onDeleteAction;
    private readonly Action<ProofsOfPostageHistoryEntryModel> _onTrackAction;

    public ProofOfPostageHistoryAdapter(List<ProofsOfPostageHistoryEntryModel> history, Action<ProofsOfPostageHistoryEntryModel> onClickAction, Action<ProofsOfPostageHistoryEntryModel, int> onDeleteAction, Action<ProofsOfPostageHistoryEntryModel> onTrackAction)
    {
        _history = history;
        _onClickAction = onClickAction;
        _onDeleteAction = onDeleteAction;
        _onTrackAction = onTrackAction;
    }

    public override int ItemCount => _history.Count;

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        var itemView = LayoutInflater.From(parent.Context)?.Inflate(Resource.Layout.recycler_row_layout_proof_of_postage_history, parent, false);
        // The same three callbacks go to every holder; the holder decides which one each tap
        // invokes.
        return new ProofOfPostageHistoryEntryViewHolder(itemView, _onClickAction, _onDeleteAction, _onTrackAction);
    }

    public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
    {
        ((ProofOfPostageHistoryEntryViewHolder)viewHolder).ProofsOfPostageHistoryEntry = _history[position];
    }

    public void UpdateList(List<ProofsOfPostageHistoryEntryModel> history)
    {
        _history = history;
        NotifyDataSetChanged();
    }

    public void DeleteRow(ProofsOfPostageHistoryEntryModel model)
    {
        SqlProofsOfPostage sqlProof = new SqlProofsOfPostage();

        // The database delete runs before the lookup, so it happens even when no list entry
        // matches.
        sqlProof.DeleteSqlLiteItem(model);

        // Matching is by MailPieceId, and only the first match is removed; the list is the
        // caller's object, so the removal is visible to the caller too.
        var index = _history.FindIndex(x => x.MailPieceId == model.MailPieceId);
        if (index >= 0)
        {
            _history.RemoveAt(index);
            NotifyDataSetChanged();
        }
    }
}
