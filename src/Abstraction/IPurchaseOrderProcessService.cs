using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 采购订单流程明细服务接口
/// </summary>
public interface IPurchaseOrderProcessService : IDynamicApiController, ITransient
{
    /// <summary>获取采购订单流程明细分页列表</summary>
    Task<IPagedList<PurchaseOrderProcessItemResponse>> PageAsync(PagePurchaseOrderProcessRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取采购订单流程明细列表</summary>
    Task<IEnumerable<PurchaseOrderProcessItemResponse>> GetListAsync(ListPurchaseOrderProcessRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条采购订单流程明细</summary>
    Task<PurchaseOrderProcessResponse> GetAsync(KeyPurchaseOrderProcessRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置采购订单流程明细（新增或编辑）</summary>
    Task<bool> SetAsync(SetPurchaseOrderProcessRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步采购订单流程明细</summary>
    Task<bool> SyncAsync(SyncRequest<SetPurchaseOrderProcessRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除采购订单流程明细</summary>
    Task<bool> DeleteAsync(KeyPurchaseOrderProcessRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置采购订单流程明细状态</summary>
    Task<bool> SetStatusAsync(SetPurchaseOrderStatusRequest request, CancellationToken cancellationToken = default);
}
