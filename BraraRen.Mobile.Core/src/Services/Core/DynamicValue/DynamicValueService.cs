/*
 * Loads server-defined key/value pairs through the shared cache under "dynamic.values" and mirrors
 * them into an in-memory concurrent map for synchronous lookups. The map is filled only when
 * FetchDynamicValues' fetch delegate runs or when GetCachedDynamicValues reads a cached response.
 * Until then, GetInMemoryValue returns null. Entries are added or overwritten but never removed.
 * The constructor publishes itself through the static Instance so that code without injection can
 * reach it.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.ApiClient;
using BraraRen.DTO.DynamicValue;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Services.Core.Cache;
using Prism;
using Serilog;

namespace BraraRen.Mobile.Core.Services.Core.DynamicValue;
public class DynamicValueService : ServiceBase<DynamicValueService>, IDynamicValueService
{
    private readonly System.Lazy<ICache> _cacheFactory;
    private readonly System.Lazy<IRefitApiFactory<IDynamicValueApi>> _dynamicValueApiFactory;
    /// <summary>
    /// Reassigned by every constructor call, so the most recently constructed instance wins; it is
    /// null before any construction.
    /// </summary>
    public static IDynamicValueService Instance { get; private set; }

    /// <summary>
    /// Keys dropped from a later response stay here with their old value, because nothing removes
    /// entries.
    /// </summary>
    private readonly ConcurrentDictionary<string, string> _cachedDynamicValues = new();

    public class CacheKey
    {
        public static string ForDynamicValues => "dynamic.values";
    }

    public DynamicValueService(
        System.Lazy<ILogger> loggerFactory, 
        System.Lazy<ICache> cacheFactory,
        System.Lazy<IRefitApiFactory<IDynamicValueApi>> dynamicValueApiFactory)
        : base(loggerFactory) 
    {
        _cacheFactory = cacheFactory;
        _dynamicValueApiFactory = dynamicValueApiFactory;

        Instance = this;
    }

    public ICache Cache => _cacheFactory.Value;
    public IDynamicValueApi DynamicValueApi => _dynamicValueApiFactory.Value.Api;
    
    /// <summary>
    /// The delegate sends an empty request, copies each returned pair into the in-memory map, and
    /// hands the full response back to the cache for storage.
    /// </summary>
    public Task<GetDynamicValuesResponseDTO?> FetchDynamicValues(CancellationToken canceller = default)
    {
        return Cache.FetchAndCache(
            key: CacheKey.ForDynamicValues,
            async () =>
            {
                var response = await DynamicValueApi.GetDynamicValues(new GetDynamicValuesRequestDTO(), canceller);
                
                foreach (var (key, value) in response.Values)
                {
                    // A key that already exists takes the newer value.
                    _cachedDynamicValues.AddOrUpdate(key, value, (_, _) => value);
                }

                return response;
            },
            canceller: canceller
        );
    }

    public async Task<GetDynamicValuesResponseDTO?> GetCachedDynamicValues()
    {
        // Returns null when nothing has been cached under the key yet.
        var values = await Cache.GetOrDefault<GetDynamicValuesResponseDTO?>(
            key: CacheKey.ForDynamicValues,
            def: null
        );

        // Guards against a missing cache entry, so a cold cache leaves the in-memory map
        // unchanged.
        if (values?.Values != null)
        {
            foreach (var (key, value) in values.Values)
            {
                _cachedDynamicValues.AddOrUpdate(key, value, (_, _) => value);
            }
        }

        return values;
    }

    /// <summary>
    /// Goes through the cache on every call, which refreshes the in-memory map as a side effect.
    /// </summary>
    public async Task<string?> GetCachedDynamicValue(string key)
    {
        var values = await GetCachedDynamicValues();
        return values?.Values.GetValueOrDefault(key);
    }

    /// <summary>
    /// Synchronous and does not touch the cache.
    /// </summary>
    public string? GetInMemoryValue(string key)
    {
        return _cachedDynamicValues?.GetValueOrDefault(key);
    }
}
