/*
 * Reads or invalidates every cache entry whose key starts with a given prefix, after listing all
 * keys in the cache.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Services.Core.Cache;

namespace BraraRen.Mobile.Core.Extensions
{
	public static class CacheExtensions
	{
		public static async Task<List<T>> GetAllObjectsPrefixedWith<T>(this ICache cache, string prefix)
		{
			var keys = await cache.GetAllKeys();
			var filteredKeys = keys.Where(x => x.StartsWith(prefix));
			// ToList starts every lookup at once; after WhenAll, reading Result does not block,
			// and results keep the key order.
			var gets = filteredKeys.Select(x => cache.GetOrDefault<T>(x, default)).ToList();

			_ = await Task.WhenAll(gets);

			return gets.Select(x => x.Result).ToList();
		}

		public static async Task InvalidateAllObjectsPrefixedWith(this ICache cache, string prefix)
		{
			var keys = await cache.GetAllKeys();
			var filteredKeys = keys.Where(x => x.StartsWith(prefix)).ToArray();

			await cache.Invalidate(filteredKeys);
		}
	}
}
