using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 出库单服务接口
/// </summary>
public interface IOutOrderService : IDynamicApiController, ITransient
{
    /// <summary>获取出库单分页列表</summary>
    Task<RenneVik.IPagedList<OutOrderItemResponse>> PageAsync(PageOutOrderRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取出库单列表</summary>
    Task<IEnumerable<OutOrderItemResponse>> GetListAsync(ListOutOrderRequest request, CancellationToken cancellationToken = default);

    /// <summary>依据出库记录创建出库单，返回 出库记录 id → (出库单 id, 出库单编号)</summary>
    Task<IReadOnlyDictionary<long, RenneVik.Request.KeyValue<long, string>>?> AddWithRecordIdAsync(IEnumerable<long> ids, CancellationToken cancellationToken = default);

    /// <summary>出库单是否处于未通过审核状态</summary>
    Task<bool> CheckAsync(long id, CancellationToken cancellationToken = default);

    /// <summary>审核拒绝</summary>
    Task<(bool, int)> RejectAsync(RejectAuditRequest request, CancellationToken cancellationToken = default);

    /// <summary>审核同意</summary>
    Task<(bool, int)> AgreeAsync(AgreeAuditRequest request, CancellationToken cancellationToken = default);

    /// <summary>审核进入下一步</summary>
    Task<(bool, int)> NextAsync(NextAuditRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步出库单</summary>
    Task<bool> SyncAsync(SyncRequest<SetOutOrderRequest> request, CancellationToken cancellationToken = default);

    /// <summary>获取单条出库单</summary>
    Task<RenneVik.Warehouse.Response.OutOrderResponse> GetAsync(KeyOutOrderRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置出库单</summary>
    Task<bool> SetAsync(SetOutOrderRequest request, CancellationToken cancellationToken = default);

    /// <summary>删除出库单</summary>
    Task<bool> DeleteAsync(KeyOutOrderRequest request, CancellationToken cancellationToken = default);
}
