/*
 * Try-style store and lookup for a cache holding reference-type values.
 */
namespace ZalvoTec.Services.Interfaces
{
    public interface ICachingService<in TKey, TValue>
        where TValue : class
    {
        bool TryCache(TKey key, TValue value);
        bool TryGetValue(TKey key, out TValue value);
    }
}
