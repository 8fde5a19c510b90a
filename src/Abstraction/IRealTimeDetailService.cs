using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 实时库存明细服务接口
/// </summary>
public interface IRealTimeDetailService : IDynamicApiController, ITransient
{
    /// <summary>重置（初始化）实时库存统计数据</summary>
    Task<bool> InitStatsAsync(CancellationToken cancellationToken = default);

    /// <summary>按照类型获取各种事件记录</summary>
    Task<IPagedList<WarehouseRecordVoResponse>> GetEventLogByTypeAsync(BIGetEventLogByTypeParamRequest request, CancellationToken cancellationToken = default);

    /// <summary>按照条件分页获取实时库存明细</summary>
    Task<IPagedList<RealTimeDetailVoResponse>> GetRealTimeDetailAsync(QueryRealTimeDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>根据入库记录创建或更新库存明细</summary>
    Task<bool> AddDetailByInRecordAsync(InRecordResponse request, CancellationToken cancellationToken = default);

    /// <summary>根据出库记录更新库存明细</summary>
    Task<bool> AddDetailByOutRecordAsync(AddRealTimeDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>根据废旧记录更新库存明细</summary>
    Task<bool> AddDetailByDamageRecordAsync(AddRealTimeDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>根据取消废旧记录更新库存明细</summary>
    Task<bool> AddDetailByCancelDamageRecordAsync(AddRealTimeDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>根据盘点记录更新库存明细</summary>
    Task<bool> AddDetailByCheckRecordAsync(AddRealTimeDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>根据退库记录更新库存明细</summary>
    Task<bool> AddDetailByOutRecordBackAsync(AddRealTimeDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>根据退货记录更新库存明细</summary>
    Task<bool> AddDetailByInRecordRefundAsync(AddRealTimeDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取实时库存明细分页列表</summary>
    Task<IPagedList<RealTimeDetailItemResponse>> PageAsync(PageRealTimeDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取实时库存明细列表</summary>
    Task<IEnumerable<RealTimeDetailItemResponse>> GetListAsync(ListRealTimeDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条实时库存明细</summary>
    Task<RealTimeDetailResponse> GetAsync(KeyRealTimeDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置实时库存明细</summary>
    Task<bool> SetAsync(SetRealTimeDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步实时库存明细</summary>
    Task<bool> SyncAsync(SyncRequest<SetRealTimeDetailRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除实时库存明细</summary>
    Task<bool> DeleteAsync(KeyRealTimeDetailRequest request, CancellationToken cancellationToken = default);
}
