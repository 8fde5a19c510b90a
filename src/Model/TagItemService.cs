using Furion.DependencyInjection;
using RenneVik.Warehouse.DataEntity.Dtos;

namespace RenneVik.Warehouse;

/// <summary>
/// 标签缓存：按 id 保存的标签
/// </summary>
public class TagItemService
{
    /// <summary>创建标签缓存</summary>
    public TagItemService(IReadOnlyDictionary<long, TagInfo> tags) => Tags = tags;

    /// <summary>标签（按 id）</summary>
    public IReadOnlyDictionary<long, TagInfo> Tags { get; }

    /// <summary>
    /// 标签缓存的持有者（单例）；Instance 为空时表示缓存尚未初始化
    /// </summary>
    public class Factory : ISingleton
    {
        /// <summary>缓存是否已初始化</summary>
        public bool Initialized => Instance != null;

        /// <summary>当前缓存</summary>
        public TagItemService? Instance { get; set; }
    }
}
