using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 实时库存汇总服务接口
/// </summary>
public interface IRealTimeSummaryService : IDynamicApiController, ITransient
{
    /// <summary>获取实时库存汇总分页列表</summary>
    Task<IPagedList<RealTimeSummaryItemResponse>> PageAsync(PageRealTimeSummaryRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取实时库存汇总列表</summary>
    Task<IEnumerable<RealTimeSummaryItemResponse>> GetListAsync(ListRealTimeSummaryRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取开累/当前库存价值明细</summary>
    Task<IPagedList<InventoryValueDetailResponse>> GetDetailItemsAsync(InventoryValueDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>导出开累/当前库存价值明细</summary>
    Task<FileResult> ExportDetailItemsAsync(InventoryValueDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取实时库存汇总分页数据</summary>
    Task<IPagedList<InventoryDataVoResponse>> GetMaterialSummaryPageAsync(QueryInventoryDataRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取特殊物资实时库存汇总分页数据</summary>
    Task<IPagedList<ApplyForDataVoResponse>> GetSpecialMaterialForSummaryPageAsync(QueryApplyDataRequest request, CancellationToken cancellationToken = default);

    /// <summary>移动仓库</summary>
    Task<bool> MoveAsync(MoveInventoryDataRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条实时库存汇总</summary>
    Task<RealTimeSummaryResponse> GetAsync(KeyRealTimeSummaryRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置实时库存汇总</summary>
    Task<bool> SetAsync(SetRealTimeSummaryRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步实时库存汇总</summary>
    Task<bool> SyncAsync(SyncRequest<SetRealTimeSummaryRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除实时库存汇总</summary>
    Task<bool> DeleteAsync(KeyRealTimeSummaryRequest request, CancellationToken cancellationToken = default);
}
