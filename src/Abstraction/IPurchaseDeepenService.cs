using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 申领后生成的采购深化记录服务接口
/// </summary>
public interface IPurchaseDeepenService : IDynamicApiController, ITransient
{
    /// <summary>获取申领后生成的采购深化记录分页列表</summary>
    Task<IPagedList<PurchaseDeepenItemResponse>> PageAsync(PagePurchaseDeepenRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取申领后生成的采购深化记录列表</summary>
    Task<IEnumerable<PurchaseDeepenItemResponse>> GetListAsync(ListPurchaseDeepenRequest? request, CancellationToken cancellationToken = default);

    /// <summary>获取单条申领后生成的采购深化记录</summary>
    Task<PurchaseDeepenResponse> GetAsync(KeyPurchaseDeepenRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置申领后生成的采购深化记录（新增或编辑）</summary>
    Task<bool> SetAsync(SetPurchaseDeepenRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步申领后生成的采购深化记录</summary>
    Task<bool> SyncAsync(SyncRequest<SetPurchaseDeepenRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除申领后生成的采购深化记录</summary>
    Task<bool> DeleteAsync(KeyPurchaseDeepenRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取采购需求分页列表</summary>
    Task<IPagedList<PurchaseRequisitionItemResponse>> GetRequisitionsAsync(PurchaseRequisitionRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取采购计划项分页列表</summary>
    Task<IPagedList<PurchasePlanItemsResponse>> GetPlanItemListAsync(PurchasePlanItemsRequest request, CancellationToken cancellationToken = default);

    /// <summary>采购需求深化</summary>
    Task<bool> DeepenAsync(PurchaseDeepenRequest request, CancellationToken cancellationToken = default);

    /// <summary>采购需求批量深化</summary>
    Task<bool> BatchDeepenAsync(IEnumerable<PurchaseDeepenRequest> request, CancellationToken cancellationToken = default);

    /// <summary>获取深化采购需求分页列表</summary>
    Task<IPagedList<PurchaseDeepenListItemResponse>> GetDeepenAsync(PurchaseDeepenListItemRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取当前用户的深化采购需求分页列表</summary>
    Task<IPagedList<PurchaseDeepenListItemResponse>> GetMyDeepenAsync(PurchaseDeepenListItemRequest request, CancellationToken cancellationToken = default);

    /// <summary>撤回采购需求深化</summary>
    Task<bool> WithdrawDeepenAsync(long id, CancellationToken cancellationToken = default);

    /// <summary>获取未下单采购需求详情</summary>
    Task<UnorderedProcurementDeepeningResponse> GetUnorderedProcurementDeepeningAsync(long providerId = 0, CancellationToken cancellationToken = default);

    /// <summary>重新发起后修改物料的信息</summary>
    Task<bool> SetReDeepenAsync(ReDeepenUpdateItemRequest request, CancellationToken cancellationToken = default);
}
