using RenneVik.Request;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 实时锁定数据订阅服务接口
/// </summary>
public interface ILockRealtimeSubscriberService
{
    /// <summary>设置实时锁定数据</summary>
    Task SetAsync(SetLockRealtimeRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步实时锁定数据</summary>
    Task SyncAsync(SyncRequest<SetLockRealtimeRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除实时锁定数据</summary>
    Task DeleteAsync(KeyLockRealtimeRequest request, CancellationToken cancellationToken = default);
}
