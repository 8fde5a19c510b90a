using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 采购订单服务接口
/// </summary>
public interface IPurchaseOrderService : IDynamicApiController, ITransient
{
    /// <summary>获取采购订单分页列表</summary>
    Task<IPagedList<PurchaseOrderItemResponse>> PageAsync(PagePurchaseOrderRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取采购订单列表</summary>
    Task<IEnumerable<PurchaseOrderItemResponse>> GetListAsync(ListPurchaseOrderRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条采购订单</summary>
    Task<PurchaseOrderResponse> GetAsync(KeyPurchaseOrderRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置采购订单（新增或编辑）</summary>
    Task<bool> SetAsync(SetPurchaseOrderRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步采购订单</summary>
    Task<bool> SyncAsync(SyncRequest<SetPurchaseOrderRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除采购订单</summary>
    Task<bool> DeleteAsync(KeyPurchaseOrderRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置采购订单状态</summary>
    Task<bool> SetStatusAsync(SetPurchaseOrderStatusRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取待审核（待审核、处理中）订单分页列表</summary>
    Task<IPagedList<PurchaseOrderedItemResponse>> GetPendingReviewOrdersAsync(PendingReviewOrderRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取订单分页列表</summary>
    Task<IPagedList<PurchaseOrderedItemResponse>> GetOrderedsAsync(PagePurchaseOrderRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取订单详情（含订单项与处理流程）</summary>
    Task<PurchaseOrderDetailsResponse> GetPurchaseOrderDetailsAsync(long id, CancellationToken cancellationToken = default);

    /// <summary>编制订单</summary>
    Task<bool> CreateAsync(CreateOrderRequest request, CancellationToken cancellationToken = default);

    /// <summary>撤销订单（只限已撤回、已驳回的订单）</summary>
    Task<bool> WithdrawAsync(long id, CancellationToken cancellationToken = default);

    /// <summary>审核主体类型</summary>
    SubjectType SubjectType { get; }

    /// <summary>状态枚举类型</summary>
    Type StatusType { get; }

    /// <summary>检查订单能否审核</summary>
    Task<bool> CheckAsync(long id, CancellationToken cancellationToken = default);

    /// <summary>驳回</summary>
    Task<(bool Result, int SubjectId)> RejectAsync(RejectAuditRequest request, CancellationToken cancellationToken = default);

    /// <summary>通过</summary>
    Task<(bool Result, int SubjectId)> AgreeAsync(AgreeAuditRequest request, CancellationToken cancellationToken = default);

    /// <summary>审核结束后的下一步</summary>
    Task<(bool Result, int SubjectId)> NextAsync(NextAuditRequest request, CancellationToken cancellationToken = default);
}
