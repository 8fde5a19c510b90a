using RenneVik.Request;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 库位订阅服务接口
/// </summary>
public interface ILocationSubscriberService
{
    /// <summary>设置库位</summary>
    Task SetAsync(SetLocationRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步库位</summary>
    Task SyncAsync(SyncRequest<SetLocationRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除库位</summary>
    Task DeleteAsync(KeyLocationRequest request, CancellationToken cancellationToken = default);
}
