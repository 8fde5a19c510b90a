using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 退货记录服务接口
/// </summary>
public interface IInRecordRefundService : IDynamicApiController, ITransient
{
    /// <summary>确认退货</summary>
    Task<bool> AddInRecordRefundAsync(InRecordRefundAddRequest request, CancellationToken cancellationToken = default);

    /// <summary>分页获取退货流水记录</summary>
    Task<IPagedList<InRecordRefundVoResponse>> QueryInRecordRefundItemsAsync(InRecordRefundRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取退货记录分页列表</summary>
    Task<IPagedList<InRecordRefundItemResponse>> PageAsync(PageInRecordRefundRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取退货记录列表</summary>
    Task<IEnumerable<InRecordRefundItemResponse>> GetListAsync(ListInRecordRefundRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条退货记录对象实例</summary>
    Task<InRecordRefundResponse> GetAsync(KeyInRecordRefundRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置退货记录</summary>
    Task<bool> SetAsync(SetInRecordRefundRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步退货记录</summary>
    Task<bool> SyncAsync(SyncRequest<SetInRecordRefundRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除退货记录</summary>
    Task<bool> DeleteAsync(KeyInRecordRefundRequest request, CancellationToken cancellationToken = default);
}
