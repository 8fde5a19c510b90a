using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 物资收藏列服务接口
/// </summary>
public interface ICollectionService : IDynamicApiController, ITransient
{
    /// <summary>获取物资收藏列分页列表</summary>
    Task<IPagedList<CollectionItemResponse>> PageAsync(PageCollectionRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取物资收藏列列表</summary>
    Task<IEnumerable<CollectionItemResponse>> GetListAsync(ListCollectionRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条物资收藏列对象实例</summary>
    Task<CollectionResponse> GetAsync(KeyCollectionRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置物资收藏列</summary>
    Task<bool> SetAsync(SetCollectionRequest request, CancellationToken cancellationToken = default);

    /// <summary>新增物资收藏列（已收藏时返回已有 id）</summary>
    Task<long> AddNewAsync(SetCollectionRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步物资收藏列</summary>
    Task<bool> SyncAsync(SyncRequest<SetCollectionRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除物资收藏列</summary>
    Task<bool> DeleteAsync(KeyCollectionRequest request, CancellationToken cancellationToken = default);
}
