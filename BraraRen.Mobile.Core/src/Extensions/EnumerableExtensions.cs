/*
 * Projects sequences into lists. The async variants either run every selector concurrently and
 * gather the results through Results, which uses Task.WhenAll, or run them one after another.
 * SelectManyToListAsync goes through Results as well and then flattens the per-item lists in a
 * continuation.
 */
namespace BraraRen.Mobile.Core.Extensions;

public static class EnumerableExtensions
{
    public static List<TOut> SelectToList<TIn, TOut>(this IEnumerable<TIn> items, Func<TIn, TOut> selector) => items.Select(selector).ToList();

    public static Task<List<TOut>> SelectToListAsync<TIn, TOut>(this IEnumerable<TIn> items, Func<TIn, Task<TOut>> selector)
        => items.Select(selector).Results();

    /// <summary>
    /// Each selector call is awaited before the next one starts, so at most one runs at a time. The
    /// first exception ends the loop.
    /// </summary>
    public static async Task<List<TOut>> SelectToListSequentialAsync<TIn, TOut>(this IEnumerable<TIn> items, Func<TIn, Task<TOut>> selector)
    {
        var results = new List<TOut>();
        foreach (var item in items)
        {
            results.Add(await selector(item));
        }
        return results;
    }
        
    /// <summary>
    /// Task.WhenAll returns results in the order of the input tasks, not the order they complete
    /// in. Enumerating a lazy Select here is what starts the selector calls.
    /// </summary>
    public static async Task<List<T>> Results<T>(this IEnumerable<Task<T>> tasks) => (await Task.WhenAll(tasks)).ToList();

    /// <summary>
    /// If any selector fails, reading t.Result inside the continuation throws, so the returned task
    /// faults with that exception wrapped in an AggregateException.
    /// </summary>
    public static Task<List<TOut>> SelectManyToListAsync<TIn, TOut>(this IEnumerable<TIn> items, Func<TIn, Task<IEnumerable<TOut>>> selector) => items
        .Select(selector).Results()
        .ContinueWith(t => t.Result.SelectMany(x => x).ToList());

}
