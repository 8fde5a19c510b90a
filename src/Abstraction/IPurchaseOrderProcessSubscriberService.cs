using RenneVik.Request;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 采购订单流程明细订阅服务接口
/// </summary>
public interface IPurchaseOrderProcessSubscriberService
{
    /// <summary>设置采购订单流程明细</summary>
    Task SetAsync(SetPurchaseOrderProcessRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置状态</summary>
    Task SetStatusAsync(SetPurchaseOrderStatusRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步采购订单流程明细</summary>
    Task SyncAsync(SyncRequest<SetPurchaseOrderProcessRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除采购订单流程明细</summary>
    Task DeleteAsync(KeyPurchaseOrderProcessRequest request, CancellationToken cancellationToken = default);
}
