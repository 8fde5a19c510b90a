using RenneVik.Request;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 物资仓储存储订阅服务接口
/// </summary>
public interface IRealTimeLocationSubscriberService
{
    /// <summary>设置物资仓储存储</summary>
    Task SetAsync(SetRealTimeLocationRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步物资仓储存储</summary>
    Task SyncAsync(SyncRequest<SetRealTimeLocationRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除物资仓储存储</summary>
    Task DeleteAsync(KeyRealTimeLocationRequest request, CancellationToken cancellationToken = default);
}
