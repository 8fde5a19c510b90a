using RenneVik.Request;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 采购订单明细订阅服务接口
/// </summary>
public interface IPurchaseOrderDetailSubscriberService
{
    /// <summary>设置采购订单明细</summary>
    Task SetAsync(SetPurchaseOrderDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步采购订单明细</summary>
    Task SyncAsync(SyncRequest<SetPurchaseOrderDetailRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除采购订单明细</summary>
    Task DeleteAsync(KeyPurchaseOrderDetailRequest request, CancellationToken cancellationToken = default);
}
