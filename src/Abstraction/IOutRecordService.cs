using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 出库记录服务接口
/// </summary>
public interface IOutRecordService : IDynamicApiController, ITransient
{
    /// <summary>获取出库记录分页列表</summary>
    Task<IPagedList<OutRecordItemResponse>> PageAsync(PageOutRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取出库记录列表</summary>
    Task<IEnumerable<OutRecordItemResponse>> GetListAsync(ListOutRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>以人为单位获取指定物料类型（Key）/指定班组（Value）的领用记录</summary>
    Task<IEnumerable<TakeUserOutRecordItemResponse>> GetTakeUserOutRecordItemAsync(KeyValuePair<long, IEnumerable<long>> request, CancellationToken cancellationToken = default);

    /// <summary>以班组为单位获取指定物料类型（Key）/指定班组（Value）的领用记录</summary>
    Task<IEnumerable<BaseTakeOutRecordItemResponse>> GetTakeTeamOutRecordItemAsync(KeyValuePair<long, IEnumerable<long>> request, CancellationToken cancellationToken = default);

    /// <summary>获取指定物资类型、班组的发放记录</summary>
    Task<IEnumerable<MaterialOutRecordResponse>> GetDistributionRecordAsync(TeamOutRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>确认出库（暂存转出库），返回出库单号</summary>
    Task<string> OutAsync(OutRequest request, CancellationToken cancellationToken = default);

    /// <summary>App 端——谁有工具</summary>
    Task<IPagedList<WhoHasToolVoResponse>> WhoHasToolPageAsync(WhoHasToolQueryParamRequest request, CancellationToken cancellationToken = default);

    /// <summary>待出库列表出库完成</summary>
    Task<bool> WaitingOutFinishAsync(WaitingOutRecordAddRequest request, CancellationToken cancellationToken = default);

    /// <summary>添加临时出库库存，返回新记录 id</summary>
    Task<long> AddTempAsync(OutRecordAddRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取出库价值明细</summary>
    Task<IPagedList<InventoryValueDetailResponse>> GetDetailItemsAsync(InventoryValueDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>导出出库价值明细</summary>
    Task<FileResult> ExportDetailItemsAsync(InventoryValueDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>分页获取指定班组下的物资统计信息</summary>
    Task<IPagedList<TeamMaterialStatResponse>> GetTeamMaterialStatAsync(TeamMaterialStatParamRequest request, CancellationToken cancellationToken = default);

    /// <summary>分页按人领取汇总获取物料出库流水</summary>
    Task<IPagedList<OutRecordByTakeUserItemResponse>> GetOutRecordByTakeUserItemPageAsync(OutRecordByTakeUserParamRequest request, CancellationToken cancellationToken = default);

    /// <summary>依据批次号获取出库记录列表</summary>
    Task<IEnumerable<OutListVoResponse>> GetOutListByBatchNoAsync(string batchNo, CancellationToken cancellationToken = default);

    /// <summary>获取暂存状态（待出库）的出库记录</summary>
    Task<IPagedList<OutListVoResponse>> GetTempListAsync(OutRecordTempListQueryParamRequest request, CancellationToken cancellationToken = default);

    /// <summary>依据 id 删除/恢复暂存状态的出库记录（Value 为 true 表示删除）</summary>
    Task<bool> SetDeleteAsync(KeyValuePair<long, bool> request, CancellationToken cancellationToken = default);

    /// <summary>分页获取以旧换新的出库记录</summary>
    Task<IPagedList<TradeInPageVoResponse>> GetTradeInPageAsync(TradeInPageRequest request, CancellationToken cancellationToken = default);

    /// <summary>导出以旧换新的出库记录</summary>
    Task<FileResult> ExportTradeInPageAsync(TradeInPageRequest request, CancellationToken cancellationToken = default);

    /// <summary>导出出库流水记录</summary>
    Task<FileResult> ExportOutRecordFlowAsync(PageOutRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取班组消耗详情分页列表</summary>
    Task<IPagedList<TeamConsumptionDetailResponse>> GetTeamConsumptionDetailPageAsync(MaterialConsumptionStatRequest request, CancellationToken cancellationToken = default);

    /// <summary>导出班组消耗详情列表</summary>
    Task<FileResult> ExportTeamConsumptionDetailAsync(MaterialConsumptionStatRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条出库记录</summary>
    Task<OutRecordResponse> GetAsync(KeyOutRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置出库记录</summary>
    Task<bool> SetAsync(SetOutRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步出库记录</summary>
    Task<bool> SyncAsync(SyncRequest<SetOutRecordRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除出库记录</summary>
    Task<bool> DeleteAsync(KeyOutRecordRequest request, CancellationToken cancellationToken = default);
}
