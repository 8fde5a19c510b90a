using RenneVik.Request;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 实时库存明细订阅服务接口
/// </summary>
public interface IRealTimeDetailSubscriberService
{
    /// <summary>设置实时库存明细</summary>
    Task SetAsync(SetRealTimeDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步实时库存明细</summary>
    Task SyncAsync(SyncRequest<SetRealTimeDetailRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除实时库存明细</summary>
    Task DeleteAsync(KeyRealTimeDetailRequest request, CancellationToken cancellationToken = default);
}
