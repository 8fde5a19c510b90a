using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 采购深化订单明细服务接口
/// </summary>
public interface IPurchaseDeepenOrderService : IDynamicApiController, ITransient
{
    /// <summary>获取采购深化订单明细分页列表</summary>
    Task<IPagedList<PurchaseDeepenOrderItemResponse>> PageAsync(PagePurchaseDeepenOrderRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取采购深化订单明细列表</summary>
    Task<IEnumerable<PurchaseDeepenOrderItemResponse>> GetListAsync(ListPurchaseDeepenOrderRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条采购深化订单明细</summary>
    Task<PurchaseDeepenOrderResponse> GetAsync(KeyPurchaseDeepenOrderRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置采购深化订单明细（新增或编辑）</summary>
    Task<bool> SetAsync(SetPurchaseDeepenOrderRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步采购深化订单明细</summary>
    Task<bool> SyncAsync(SyncRequest<SetPurchaseDeepenOrderRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除采购深化订单明细</summary>
    Task<bool> DeleteAsync(KeyPurchaseDeepenOrderRequest request, CancellationToken cancellationToken = default);
}
