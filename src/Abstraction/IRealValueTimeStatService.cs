using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 实时库存统计服务接口
/// </summary>
public interface IRealValueTimeStatService : IDynamicApiController, ITransient
{
    /// <summary>获取实时库存统计分页列表</summary>
    Task<IPagedList<RealValueTimeStatItemResponse>> PageAsync(PageRealValueTimeStatRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取实时库存统计列表</summary>
    Task<IEnumerable<RealValueTimeStatItemResponse>> GetListAsync(ListRealValueTimeStatRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条实时库存统计</summary>
    Task<RealValueTimeStatResponse> GetAsync(KeyRealValueTimeStatRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置实时库存统计</summary>
    Task<bool> SetAsync(SetRealValueTimeStatRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步实时库存统计</summary>
    Task<bool> SyncAsync(SyncRequest<SetRealValueTimeStatRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除实时库存统计</summary>
    Task<bool> DeleteAsync(KeyRealValueTimeStatRequest request, CancellationToken cancellationToken = default);

    /// <summary>根据物料统计值更新实时统计</summary>
    Task<bool> SetMaterialRealTimeStatAsync(SetRealTimeMaterialStatRequest request, CancellationToken cancellationToken = default);

    /// <summary>汇总统计物料数据</summary>
    Task<bool> CollectMaterialStatAsync(DateTime dt, CancellationToken cancellationToken = default);

    /// <summary>获取库存分析页面统计信息</summary>
    Task<InventoryAnalysisResponse> GetInventoryAnalysisAsync(int top, CancellationToken cancellationToken = default);

    /// <summary>根据类型分页获取库存价值明细</summary>
    Task<IPagedList<InventoryValueDetailResponse>> GetDetailItemsAsync(InventoryValueDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>根据类型导出库存价值明细</summary>
    Task<FileResult> ExportDetailItemsAsync(InventoryValueDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取库存价值统计（开累库存价值/当前库存价值/入库价值量/出库价值量/废旧价值量）</summary>
    Task<StockAnalysisStatResponse> GetStockAnalysisStatAsync(CancellationToken cancellationToken = default);

    /// <summary>获取当月物料库存价值统计（当前库存中价值总额 Top 物料）</summary>
    Task<IEnumerable<ValueText<string, decimal>>> GetCurrentMonthStatAsync(int top, CancellationToken cancellationToken = default);

    /// <summary>当月常规类物料出库价值统计</summary>
    Task<IEnumerable<ValueText<string, decimal>>> GetCurrentMonthOutByRoutineStatAsync(int top, CancellationToken cancellationToken = default);

    /// <summary>当月钢筋类物料出库价值统计</summary>
    Task<IEnumerable<ValueText<string, decimal>>> GetCurrentMonthOutByRebarStatAsync(int top, CancellationToken cancellationToken = default);

    /// <summary>当月混凝土类物料出库价值统计</summary>
    Task<IEnumerable<ValueText<string, decimal>>> GetCurrentMonthOutByConcreteStatAsync(int top, CancellationToken cancellationToken = default);

    /// <summary>获取常用物资库存量统计（近一月出库量 Top 库存量及库存状态）</summary>
    Task<IEnumerable<MaterialInventoryStatItemResponse>> GetMaterialInventoryStatAsync(int top, CancellationToken cancellationToken = default);
}
