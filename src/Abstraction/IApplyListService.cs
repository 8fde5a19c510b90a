using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 申领记录服务接口
/// </summary>
public interface IApplyListService : IDynamicApiController, ITransient
{
    /// <summary>我的申领详情</summary>
    Task<ApplyListDetailResponse> GetDetailAsync(long id, CancellationToken cancellationToken = default);

    /// <summary>获取指定外部ID+物料ID的审核状态</summary>
    Task<ApplyListResponse> GetOuterAuditAsync(ValueText<string, long> request, CancellationToken cancellationToken = default);

    /// <summary>获取关联部分的物料统计</summary>
    Task<IEnumerable<MaterialsApplyStatResponse>> GetUseByDayStatAsync(DateTime dt, CancellationToken cancellationToken = default);

    /// <summary>以人为单位进行物料申领</summary>
    Task<bool> PersonApplyAsync(IEnumerable<MaterialApplyRequest> requests, CancellationToken cancellationToken = default);

    /// <summary>以班组为单位进行物料申领</summary>
    Task<bool> TeamApplyAsync(IEnumerable<MaterialApplyRequest> requests, CancellationToken cancellationToken = default);

    /// <summary>撤销申领</summary>
    Task<bool> WithdrawAsync(WithdrawApplyListRequest request, CancellationToken cancellationToken = default);

    /// <summary>发起提料</summary>
    Task<bool> InitiateMaterialAsync(InitiateMaterialRequest request, CancellationToken cancellationToken = default);

    /// <summary>拒绝发起提料</summary>
    Task<bool> RejectApplyAsync(RejectApplyListRequest request, CancellationToken cancellationToken = default);

    /// <summary>校验该记录是否可以被审核</summary>
    Task<bool> CheckAsync(long id, CancellationToken cancellationToken = default);

    /// <summary>审核驳回</summary>
    Task<(bool, int)> RejectAsync(RejectAuditRequest request, CancellationToken cancellationToken = default);

    /// <summary>审核同意</summary>
    Task<(bool, int)> AgreeAsync(AgreeAuditRequest request, CancellationToken cancellationToken = default);

    /// <summary>向下级审批</summary>
    Task<(bool, int)> NextAsync(NextAuditRequest request, CancellationToken cancellationToken = default);

    /// <summary>修改申请记录状态为已经出库</summary>
    Task<bool> SetApplyOutAsync(long applyListId, decimal outNum, CancellationToken cancellationToken = default);

    /// <summary>标记该申领已经被点击</summary>
    Task<bool> MarkApplyClickedAsync(KeyOutRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>发起申领</summary>
    Task<bool> AddApplyAsync(AddApplyRequest request, CancellationToken cancellationToken = default);

    /// <summary>批量新增物料申领</summary>
    Task<bool> BatchAddApplyAsync(IEnumerable<AddApplyRequest> request, CancellationToken cancellationToken = default);

    /// <summary>新增物料采购记录</summary>
    Task<bool> AddPurchaseAsync(BaseAddApplyRequest request, CancellationToken cancellationToken = default);

    /// <summary>重新领取</summary>
    Task<bool> RenewAsync(RenewRequest request, CancellationToken cancellationToken = default);

    /// <summary>确认领取</summary>
    Task<bool> TakeConfirmAsync(TakeConfirmRequest request, CancellationToken cancellationToken = default);

    /// <summary>根据申领ID 获取对应的领用人/班组列表</summary>
    Task<IEnumerable<ApplyNumResponse>> GetApplyObjectAsync(KeyValuePair<long, bool> request, CancellationToken cancellationToken = default);

    /// <summary>批量新增物料采购记录</summary>
    Task<bool> BatchAddPurchaseAsync(IEnumerable<BaseAddApplyRequest> request, CancellationToken cancellationToken = default);

    /// <summary>批量发起申领（更新申领记录的用途与使用部位）</summary>
    Task<bool> SetApplyMaterialAsync(WaitingOutRecordAddRequest request, CancellationToken cancellationToken = default);

    /// <summary>分页获取仓库审核列表</summary>
    Task<IPagedList<AuditAppliesResponse>> GetAuditAppliesAsync(GetAuditAppliesRequest request, CancellationToken cancellationToken = default);

    /// <summary>分页获取待出库列表</summary>
    Task<IPagedList<WaitingApplyItemResponse>> GetWaitingApplyItemsAsync(WaitingApplyItemRequest request, CancellationToken cancellationToken = default);

    /// <summary>依据状态获取整个项目的申领记录</summary>
    Task<IPagedList<AppApplyListVoResponse>> GetApplyListByStateAsync(ApplyStatusParamRequest request, CancellationToken cancellationToken = default);

    /// <summary>发起审核页面--查询列表</summary>
    Task<IPagedList<ApplyAllNewVoResponse>> QueryApplyAllNewAsync(ApplyAllNewQueryParamRequest request, CancellationToken cancellationToken = default);

    /// <summary>修正申领数量</summary>
    Task<bool> SetApplyNumAsync(KeyValuePair<long, decimal> request, CancellationToken cancellationToken = default);

    /// <summary>修正用途信息</summary>
    Task<bool> SetUsageAsync(KeyValuePair<long, string> request, CancellationToken cancellationToken = default);

    /// <summary>获取申领记录分页列表</summary>
    Task<IPagedList<ApplyListItemResponse>> PageAsync(PageApplyListRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取申领记录列表</summary>
    Task<IEnumerable<ApplyListItemResponse>> GetListAsync(ListApplyListRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条申领记录</summary>
    Task<ApplyListResponse> GetAsync(KeyApplyListRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置申领记录</summary>
    Task<bool> SetAsync(SetApplyListRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步申领记录</summary>
    Task<bool> SyncAsync(SyncRequest<SetApplyListRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除申领记录</summary>
    Task<bool> DeleteAsync(KeyApplyListRequest request, CancellationToken cancellationToken = default);

    /// <summary>同意审核（仓库审核）</summary>
    Task<(bool, int)> AgreeAuditAsync(AgreeAuditRequest request, CancellationToken cancellationToken = default);

    /// <summary>批量查询领取对象的申领数量</summary>
    Task<IEnumerable<ApplyNumResponse>> GetApplyNumsByIds(KeyValuePair<long, bool> request, CancellationToken cancellationToken = default);

    /// <summary>申领领用笔数</summary>
    Task<int> QueryCountByDateForMaterialApplyListAsync(QueryByPageMaterialApplyListRequest request);

    /// <summary>申领领用统计</summary>
    Task<IEnumerable<MaterialsApplyStatResponse>> QueryByPageMaterialApplyListStatAsync(QueryByPageMaterialApplyListRequest request, CancellationToken cancellationToken);

    /// <summary>获取项目待申领物品数据并分页</summary>
    Task<IPagedList<WaitingApplyItemResponse>> GetWaitingApplyItemByPageAsync(WaitingApplyItemRequest request, CancellationToken cancellationToken = default);

    /// <summary>依据申领结果更新上层流程状态</summary>
    Task<bool> UpdateApplyStatusAsync(long applyId, bool isRejected, CancellationToken cancellationToken = default);

    /// <summary>拒绝审批操作</summary>
    Task<(bool, int)> RejectAuditAsync(RejectAuditRequest request, CancellationToken cancellationToken = default);

    /// <summary>进入下一个审核环节</summary>
    Task<(bool, int)> NextAuditAsync(NextAuditRequest request, CancellationToken cancellationToken = default);

    /// <summary>释放申领锁定的库存</summary>
    Task<bool> BatchWithdraw(long applyId, CancellationToken cancellationToken);

    /// <summary>按出库单号更新申领状态（已出库）</summary>
    Task<bool> UpdateApplyApplyState(string orderNo, CancellationToken cancellationToken = default);
}
