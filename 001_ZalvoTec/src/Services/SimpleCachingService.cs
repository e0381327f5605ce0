using System.Collections.Concurrent;
using ZalvoTec.Services.Interfaces;

namespace ZalvoTec.Services
{
    /// <summary>
    /// Keeps every value in memory; the first value cached under a key stays.
    /// </summary>
    public class SimpleCachingService<TKey, TValue> : ICachingService<TKey, TValue>
        where TValue : class
    {
        private readonly ConcurrentDictionary<TKey, TValue> _values = new ConcurrentDictionary<TKey, TValue>();

        public bool TryCache(TKey key, TValue value) => _values.TryAdd(key, value);

        public bool TryGetValue(TKey key, out TValue value) => _values.TryGetValue(key, out value);
    }
}
