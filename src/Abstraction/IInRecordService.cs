using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Request;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 入库记录服务接口
/// </summary>
public interface IInRecordService : IDynamicApiController, ITransient
{
    /// <summary>入库流水</summary>
    Task<IPagedList<InRecordFlowsResponse>> GetFlowsAsync(InRecordFlowsRequest request, CancellationToken cancellationToken = default);

    /// <summary>导出入库流水记录</summary>
    Task<FileResult> ExportFlowsAsync(InRecordFlowsRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取入库列表</summary>
    Task<IEnumerable<InRecordVoResponse>> GetInRecordHoldAsync(CancellationToken cancellationToken = default);

    /// <summary>获取待入库批次统计信息</summary>
    Task<WaitingInBatchStatsResponse> WaitingInBatchStatsAsync(WaitingInBatchStatsRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取待入库批次分页列表</summary>
    Task<IPagedList<WaitingInBatchItemResponse>> WaitingInBatchListAsync(WaitingInBatchRequest request, CancellationToken cancellationToken = default);

    /// <summary>待入库批次列表元素详情</summary>
    Task<WaitingInBatchItemResponse> WaitingInBatchDetailById(long id, CancellationToken cancellationToken = default);

    /// <summary>根据物料ID获取含当前物料的待验收的采购订单列表</summary>
    Task<IPagedList<WaitingInBatchItem>> WaitingCheckInByMaterialAsync(WaitingCheckInMaterialRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取待入库批次-验收明细列表</summary>
    Task<IEnumerable<WaitingInBatchCheckInResponse>> WaitingInBatchCheckInDetailByIdAsync(long id, CancellationToken cancellationToken = default);

    /// <summary>批量新增入库验收记录（配送-验收）</summary>
    Task<bool> WaitingCheckAndAcceptNumAsync(CheckinRecordAddBatchRequest request, CancellationToken cancellationToken = default);

    /// <summary>拒绝入库</summary>
    Task<bool> RejectInAsync(long id, CancellationToken cancellationToken = default);

    /// <summary>终止补货</summary>
    Task<bool> StopReplenishAsync(long id, CancellationToken cancellationToken = default);

    /// <summary>待入库批次明细-删除</summary>
    Task<bool> DeleteBatchDetailByIdAsync(long id, CancellationToken cancellationToken = default);

    /// <summary>入库暂存状态列表删除</summary>
    Task<bool> DeleteInRecordHoldAsync(long id, CancellationToken cancellationToken = default);

    /// <summary>入库进库(暂存状态变更为已入库)</summary>
    Task<string> AddInRecordInAsync(AddInRecordInRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取入库价值明细</summary>
    Task<IPagedList<InventoryValueDetailResponse>> GetDetailItemsAsync(InventoryValueDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>导出入库价值明细</summary>
    Task<FileResult> ExportDetailItemsAsync(InventoryValueDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>更新打印次数</summary>
    Task<bool> UpdatePrintTimesAsync(IEnumerable<long> ids, CancellationToken cancellationToken = default);

    /// <summary>获取材料验收单</summary>
    Task<IEnumerable<InRecordSucceedVoResponse>> GetInRecordSucceed(string batchNo, CancellationToken cancellationToken = default);

    /// <summary>入库单（采购批次）统计</summary>
    Task<bool> UpdatePurchaseBatchStaticsAsync(long purchaseBatchId, CancellationToken cancellationToken = default);

    /// <summary>采购单统计</summary>
    Task<bool> UpdatePurchaseOrderStaticsAsync(long purchaseBatchId, CancellationToken cancellationToken = default);

    /// <summary>获取入库记录分页列表</summary>
    Task<IPagedList<InRecordItemResponse>> PageAsync(PageInRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取入库记录列表</summary>
    Task<IEnumerable<InRecordItemResponse>> GetListAsync(ListInRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条入库记录对象实例</summary>
    Task<InRecordResponse> GetAsync(KeyInRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置入库记录</summary>
    Task<bool> SetAsync(SetInRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步入库记录</summary>
    Task<bool> SyncAsync(SyncRequest<SetInRecordRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除入库记录</summary>
    Task<bool> DeleteAsync(KeyInRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>删除入库明细（按采购深化记录id）</summary>
    Task<bool> DeleteInRecordIn(long id, CancellationToken cancellationToken);

    /// <summary>导出库存价值明细</summary>
    Task<FileResult> ExportInventoryValueDetailDataAsync(InventoryValueDetailRequest request, CancellationToken cancellationToken);

    /// <summary>通过入库日期获取入库记录流水</summary>
    Task<IPagedList<InRecordFlowsResponse>> GetFlowsByDateAsync(InRecordFlowsRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取入库记录流水 excel 文件</summary>
    Task<FileResult> GetFlowsByDateFileAsync(InRecordFlowsRequest request, CancellationToken cancellationToken = default);

    /// <summary>库存价值明细</summary>
    Task<IPagedList<InventoryValueDetailResponse>> InventoryValueDetailAsync(InventoryValueDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>拒绝入库（采购订单明细）并更新状态</summary>
    Task<bool> RejectInboundAsync(long id, ISqlSugarRepository<PurchaseOrderDetail> repository, ISqlSugarRepository<CheckinRecord> checkinRepository, CancellationToken cancellationToken = default);

    /// <summary>批量入库获取待入库列表</summary>
    Task<IPagedList<WaitingInBatchItem>> GetWaitingCheckInMaterialListAsync(WaitingCheckInMaterialRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取批次下待验收的采购深化列表</summary>
    Task<IEnumerable<WaitingInBatchCheckInResponse>> GetBatchCheckInPurchaseDeepenListAsync(long id, CancellationToken cancellationToken = default);

    /// <summary>拒绝入库（采购深化记录）并更新状态</summary>
    Task<bool> RejectInbound(long id, ISqlSugarRepository<PurchaseDeepen> repository, ISqlSugarRepository<CheckinRecord> checkinRepository, CancellationToken cancellationToken = default);
}
