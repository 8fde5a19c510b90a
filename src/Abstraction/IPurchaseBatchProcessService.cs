using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 采购批次表流程明细服务接口
/// </summary>
public interface IPurchaseBatchProcessService : IDynamicApiController, ITransient
{
    /// <summary>获取采购批次表流程明细分页列表</summary>
    Task<IPagedList<PurchaseBatchProcessItemResponse>> PageAsync(PagePurchaseBatchProcessRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取采购批次表流程明细列表</summary>
    Task<IEnumerable<PurchaseBatchProcessItemResponse>> GetListAsync(ListPurchaseBatchProcessRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条采购批次表流程明细</summary>
    Task<PurchaseBatchProcessResponse> GetAsync(KeyPurchaseBatchProcessRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置采购批次表流程明细（新增或编辑）</summary>
    Task<bool> SetAsync(SetPurchaseBatchProcessRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步采购批次表流程明细</summary>
    Task<bool> SyncAsync(SyncRequest<SetPurchaseBatchProcessRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除采购批次表流程明细</summary>
    Task<bool> DeleteAsync(KeyPurchaseBatchProcessRequest request, CancellationToken cancellationToken = default);
}
