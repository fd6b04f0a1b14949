using System;
using System.Collections.Generic;
using System.Linq;

namespace BraraRen.Mobile.Core.Extensions;

/// <summary>
/// Produces and applies set differences between a stored collection and incoming items, keyed by a
/// projected match value.
/// </summary>
public static class CollectionDiffExtensions
{
    /// <summary>
    /// Diff result for a the merge of two collections, the collection the method is performed on etc.
    /// </summary>
    /// <typeparam name="TSource">Result of source collection to project to the method, typical DB entity</typeparam>
    /// <typeparam name="TIncoming">Objects added to existing collection, typical to be a DTO</typeparam>
    /// <param name="Added">Items that are found to be new and unique to new incoming.</param>
    /// <param name="Removed">Items that have no existing match to incoming.</param>
    /// <param name="Updated">Items that exist in both collections, paired with their incoming match.</param>
    public record DiffResult<TSource, TIncoming>(List<TIncoming> Added, List<TSource> Removed, List<(TSource Source, TIncoming Incoming)> Updated);

    /// <summary>
    /// Detailed version of <see cref="DiffResult{TComparer, TValue}"/>
    /// </summary>
    public record DetailedDiffResult<TSource, TIncoming>(List<TIncoming> Added, List<TSource> Removed, List<(TSource Source, TIncoming Incoming)> Updated, IEnumerable<TSource> Existing, IEnumerable<TIncoming> Incoming, List<string> AddedIds, List<string> RemovedIds, List<string> UpdatedIds)
        : DiffResult<TSource, TIncoming>(Added, Removed, Updated);

    /// <summary>
    /// Get a summary of a detailed diff result.
    /// </summary>
    /// <param name="AddedCount">Items added.</param>
    /// <param name="RemovedCount">Items removed.</param>
    /// <param name="UpdatedCount">Items updated.</param>
    /// <param name="AddedIds">Match Ids for added items.</param>
    /// <param name="RemovedIds">Match Ids of removed/closed/ended items.</param>
    /// <param name="UpdatedIds">Match Ids of updated items.</param>
    public record DiffResultSummary(int AddedCount, int RemovedCount, int UpdatedCount, List<string> AddedIds, List<string> RemovedIds, List<string> UpdatedIds)
    {
        /// <summary>
        /// Counts are taken from the id lists, which have the same lengths as Added, Removed and
        /// Updated.
        /// </summary>
        public static DiffResultSummary From<TSource, TIncoming>(DetailedDiffResult<TSource, TIncoming> result)
            => new(result.AddedIds.Count, result.RemovedIds.Count, result.UpdatedIds.Count, result.AddedIds, result.RemovedIds, result.UpdatedIds);
    }

    /// <summary>
    /// Keys are the string form of each match value, so two values with equal ToString text count
    /// as the same item, and a duplicate key on either side makes ToDictionary throw.
    /// </summary>
    public static DetailedDiffResult<TSource, TIncoming> Diff<TSource, TIncoming, TMatch>(
        this IEnumerable<TSource> source,
        IEnumerable<TIncoming> incoming,
        Func<TSource, TMatch> matchSource,
        Func<TIncoming, TMatch> matchIncoming)
    {
        // Build dictionary for fast lookups
        var existingDict = source
            .ToDictionary(existing => matchSource(existing)!.ToString()!);
        // Incoming items whose match value is null get a fresh Guid key, so they never pair with
        // an existing item and always land in Added.
        var incomingDict = incoming
            .ToDictionary(incoming => matchIncoming(incoming)?.ToString() ?? Guid.NewGuid().ToString());

        // Find added items
        var added = incomingDict
            .Where(x => !existingDict.ContainsKey(x.Key))
            .Select(x => x.Value)
            .ToList();

        // Find removed items
        var removed = existingDict
            .Where(x => !incomingDict.ContainsKey(x.Key))
            .Select(x => x.Value)
            .ToList();

        // Find updated items
        var updated = existingDict
            .Join(
                incomingDict,
                x => x.Key,
                x => x.Key,
                (src, inc) => (Source: src.Value, Incoming: inc.Value))
            .ToList();

        // Added ids come from the incoming match value, so an item keyed by a Guid reports a null
        // id here rather than its generated key.
        return new DetailedDiffResult<TSource, TIncoming>(added, removed, updated, source, incoming,
            added.Select(matchIncoming).Select(x => x?.ToString()!).ToList(),
            removed.Select(matchSource).Select(x => x!.ToString()!).ToList(),
            updated.Select(x => matchSource(x.Source)!.ToString()!).ToList());
    }

    /// <summary>
    /// Apply changes from a <see cref="DiffResult{TSource,TIncoming}"/>
    /// </summary>
    /// <param name="diff"><b>Required.</b>Diff result between existing and incoming data.</param>
    /// <param name="source"><b>Required.</b>Collection to update.</param>
    /// <param name="add"><b>Required.</b>Action to add new items to collection.</param>
    /// <param name="remove"><b>Required.</b>Action to remove items from collection.</param>
    /// <param name="update">Optional: Action to update items in collection.</param>
    public static void Apply<TSource, TIncoming>(this DiffResult<TSource, TIncoming> diff,
        IEnumerable<TSource> source,
        Action<IEnumerable<TSource>, TIncoming> add,
        Action<IEnumerable<TSource>, TSource> remove,
        Action<IEnumerable<TSource>, TSource, TIncoming>? update = null)
    {
        // Order matters when the callbacks mutate the same collection: additions run before
        // removals, then updates.
        var (added, removed, updated) = diff;

        // Removal keys were computed before any add, so an added item is never passed to remove.
        foreach (var item in added)
            add(source, item);

        foreach (var item in removed)
            remove(source, item);

        // Without an update callback the matched pairs are skipped and existing items keep their
        // current values.
        foreach (var (src, inc) in updated)
            update?.Invoke(source, src, inc);
    }
}
