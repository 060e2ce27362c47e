/*
 * Builds a map from item id to alias out of a tracking history answer, then writes those aliases
 * onto the matching items of a summary, changing it in place.
 */
using System;
using System.Collections.Generic;
using Library.SelveTor.Portable.Models.WebService;

namespace Library.SelveTor.Portable.Utils
{
    /// <summary>
    /// The history names the user's items; the summary that follows it does not, so the names are
    /// carried from one answer to the other.
    /// </summary>
    public static class AliasHelper
    {
        public static Dictionary<string, string> SaveAliasFromHistory(TrackingHistoryApiModel model)
        {
            // Ids match whatever their case, so "ab1" in the history names "AB1" in the summary.
            var aliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var item in model?.MailPieces ?? new List<TrackingHistoryItem>())
            {
                // Items with a blank id or alias are left out; for a repeated id the last alias
                // wins.
                if (!string.IsNullOrWhiteSpace(item?.MailPieceId) && !string.IsNullOrWhiteSpace(item.Alias))
                {
                    aliases[item.MailPieceId] = item.Alias;
                }
            }
            return aliases;
        }

        public static void AddAliasToSummaryModel(TrackingSummaryApiModel model, Dictionary<string, string> aliases)
        {
            if (model?.MailPieces == null || aliases == null)
            {
                return;
            }
            foreach (var mailPiece in model.MailPieces)
            {
                // An item with no saved name keeps whatever alias it already had.
                if (mailPiece?.MailPieceId != null && aliases.TryGetValue(mailPiece.MailPieceId, out var alias))
                {
                    mailPiece.Alias = alias;
                }
            }
        }
    }
}
