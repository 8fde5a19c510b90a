using RenneVik.Request;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 采购订单订阅服务接口
/// </summary>
public interface IPurchaseOrderSubscriberService
{
    /// <summary>设置采购订单</summary>
    Task SetAsync(SetPurchaseOrderRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置状态</summary>
    Task SetStatusAsync(SetPurchaseOrderStatusRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步采购订单</summary>
    Task SyncAsync(SyncRequest<SetPurchaseOrderRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除采购订单</summary>
    Task DeleteAsync(KeyPurchaseOrderRequest request, CancellationToken cancellationToken = default);
}
