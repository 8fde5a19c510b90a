using RenneVik.Request;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 采购订单审核人员订阅服务接口
/// </summary>
public interface IPurchaseOrderAuditorSubscriberService
{
    /// <summary>设置采购订单审核人员</summary>
    Task SetAsync(SetPurchaseOrderAuditorRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步采购订单审核人员</summary>
    Task SyncAsync(SyncRequest<SetPurchaseOrderAuditorRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除采购订单审核人员</summary>
    Task DeleteAsync(KeyPurchaseOrderAuditorRequest request, CancellationToken cancellationToken = default);
}
