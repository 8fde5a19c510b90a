/*
 * ICache offers async get, store and remove by string key. MemoryCache keeps each value in process
 * as a JSON string in a concurrent dictionary, so every read deserializes a fresh object rather
 * than handing back the stored instance. Values are lost when the process ends.
 */
using System.Collections.Concurrent;
using Furion.DependencyInjection;

namespace RenneVik;

/// <summary>缓存</summary>
public interface ICache
{
    Task<T?> RetrieveAsync<T>(string key, CancellationToken cancellationToken = default);
    Task<bool> StoreAsync<T>(string key, T value, CancellationToken cancellationToken = default);
    Task<bool> RemoveAsync(string key, CancellationToken cancellationToken = default);
}

/// <summary>进程内缓存：按 JSON 保存，取出时还原</summary>
public class MemoryCache : ICache, ISingleton
{
    private readonly ConcurrentDictionary<string, string> _items = new();

    /// <summary>
    /// A missing key yields default(T). If the stored JSON does not fit T, what happens is left to
    /// JsonConvert.
    /// </summary>
    public Task<T?> RetrieveAsync<T>(string key, CancellationToken cancellationToken = default) =>
        Task.FromResult(_items.TryGetValue(key, out var json) ? JsonConvert.DeserializeObject<T>(json) : default);

    public Task<bool> StoreAsync<T>(string key, T value, CancellationToken cancellationToken = default)
    {
        // Storing under an existing key replaces the old value, and the call always reports true.
        _items[key] = JsonConvert.SerializeObject(value);
        return Task.FromResult(true);
    }

    /// <summary>
    /// The result is false when the key was not present.
    /// </summary>
    public Task<bool> RemoveAsync(string key, CancellationToken cancellationToken = default) => Task.FromResult(_items.TryRemove(key, out _));
}
