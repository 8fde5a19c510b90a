using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 采购订单明细服务接口
/// </summary>
public interface IPurchaseOrderDetailService : IDynamicApiController, ITransient
{
    /// <summary>获取采购订单明细分页列表</summary>
    Task<IPagedList<PurchaseOrderDetailItemResponse>> PageAsync(PagePurchaseOrderDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取采购订单明细列表</summary>
    Task<IEnumerable<PurchaseOrderDetailItemResponse>> GetListAsync(ListPurchaseOrderDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条采购订单明细</summary>
    Task<PurchaseOrderDetailResponse> GetAsync(KeyPurchaseOrderDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置采购订单明细（新增或编辑）</summary>
    Task<bool> SetAsync(SetPurchaseOrderDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步采购订单明细</summary>
    Task<bool> SyncAsync(SyncRequest<SetPurchaseOrderDetailRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除采购订单明细</summary>
    Task<bool> DeleteAsync(KeyPurchaseOrderDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取物料价格历史分析列表（id 不大于 0 时按分类与关键字查找物料）</summary>
    Task<IPagedList<MaterialUnitPriceItemResponse>> GetHistoryUnitPriceListAsync(long id, long? typeId = null, string? keyword = null, TimeFilter time = default, int page = 1, int size = 20, CancellationToken cancellationToken = default);

    /// <summary>获取物料近一年内的不同采购价格及其最近采购日期的列表</summary>
    Task<IEnumerable<ValueText<decimal, DateTime>>> GetRecentYearPriceHistoryAsync(long id, CancellationToken cancellationToken = default);

    /// <summary>设置审核数量（Key 为明细 id，Value 为审核数量）</summary>
    Task<bool> SetAuditNumAsync(RenneVik.Request.KeyValue<long, decimal> request, CancellationToken cancellationToken = default);
}
