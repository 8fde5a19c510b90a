using RenneVik.Request;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 入库单订阅服务接口
/// </summary>
public interface IInOrderSubscriberService
{
    /// <summary>设置入库单</summary>
    Task SetAsync(SetInOrderRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步入库单</summary>
    Task SyncAsync(SyncRequest<SetInOrderRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除入库单</summary>
    Task DeleteAsync(KeyInOrderRequest request, CancellationToken cancellationToken = default);
}
