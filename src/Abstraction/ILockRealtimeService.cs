using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 实时锁定数据服务接口
/// </summary>
public interface ILockRealtimeService : IDynamicApiController, ITransient
{
    /// <summary>获取实时锁定数据分页列表</summary>
    Task<IPagedList<LockRealtimeItemResponse>> PageAsync(PageLockRealtimeRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取实时锁定数据列表</summary>
    Task<IEnumerable<LockRealtimeItemResponse>> GetListAsync(ListLockRealtimeRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条实时锁定数据</summary>
    Task<LockRealtimeResponse> GetAsync(KeyLockRealtimeRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置实时锁定数据</summary>
    Task<bool> SetAsync(SetLockRealtimeRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步实时锁定数据</summary>
    Task<bool> SyncAsync(SyncRequest<SetLockRealtimeRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除实时锁定数据</summary>
    Task<bool> DeleteAsync(KeyLockRealtimeRequest request, CancellationToken cancellationToken = default);
}
