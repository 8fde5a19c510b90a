using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 采购深化合并为采购批次服务接口
/// </summary>
public interface IPurchaseBatchService : IDynamicApiController, ITransient
{
    /// <summary>获取采购深化合并为采购批次分页列表</summary>
    Task<IPagedList<PurchaseBatchItemResponse>> PageAsync(PagePurchaseBatchRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取采购深化合并为采购批次列表</summary>
    Task<IEnumerable<PurchaseBatchItemResponse>> GetListAsync(ListPurchaseBatchRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条采购深化合并为采购批次</summary>
    Task<PurchaseBatchResponse> GetAsync(KeyPurchaseBatchRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置采购深化合并为采购批次（新增或编辑）</summary>
    Task<bool> SetAsync(SetPurchaseBatchRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步采购深化合并为采购批次</summary>
    Task<bool> SyncAsync(SyncRequest<SetPurchaseBatchRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除采购深化合并为采购批次</summary>
    Task<bool> DeleteAsync(KeyPurchaseBatchRequest request, CancellationToken cancellationToken = default);

    /// <summary>编制计划</summary>
    Task<bool> CreatePlanAsync(CreatePlanRequest request, CancellationToken cancellationToken = default);

    /// <summary>我的计划</summary>
    Task<IPagedList<PurchasePlanItemResponse>> GetMyPlansAsync(MyPurchasePlanRequest request, CancellationToken cancellationToken = default);

    /// <summary>采购计划审核列表</summary>
    Task<IPagedList<PurchasePlanItemResponse>> GetPlansAsync(PurchasePlanRequest request, CancellationToken cancellationToken = default);

    /// <summary>重新发起计划</summary>
    Task<bool> ReinitiateAsync(ReinitiatePlanRequest request, CancellationToken cancellationToken = default);

    /// <summary>采购计划详情（merge 为 true 时按物料、单价、供应商、状态合并明细）</summary>
    Task<PurchasePlanResponse> GetDetailAsync(long id, bool merge = false, CancellationToken cancellationToken = default);

    /// <summary>审核主体类型</summary>
    SubjectType SubjectType { get; }

    /// <summary>状态枚举类型</summary>
    Type StatusType { get; }

    /// <summary>检查计划能否审核</summary>
    Task<bool> CheckAsync(long id, CancellationToken cancellationToken = default);

    /// <summary>驳回</summary>
    Task<(bool, int)> RejectAsync(RejectAuditRequest request, CancellationToken cancellationToken = default);

    /// <summary>通过</summary>
    Task<(bool, int)> AgreeAsync(AgreeAuditRequest request, CancellationToken cancellationToken = default);

    /// <summary>审核结束后的下一步（提交）</summary>
    Task<(bool, int)> NextAsync(NextAuditRequest request, CancellationToken cancellationToken = default);

    /// <summary>采购批次选项列表</summary>
    Task<IEnumerable<PurchaseBatchOptionsVoResponse>> GetBatchOptionsAsync(PurchaseBatchParamRequest request, CancellationToken cancellationToken = default);

    /// <summary>APP 我的采购审核分页列表</summary>
    Task<IPagedList<PurchaseDeepenMyListVoResponse>> QueryAppMyPurchaseAuditAsync(PagePurchaseDeepenRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取最新的计划头信息</summary>
    Task<PlanHeaderResponse> GetPlanHeaderAsync(CancellationToken cancellationToken = default);
}
