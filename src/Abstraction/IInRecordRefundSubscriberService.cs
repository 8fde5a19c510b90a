using RenneVik.Request;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 退货记录订阅服务接口
/// </summary>
public interface IInRecordRefundSubscriberService
{
    /// <summary>设置退货记录</summary>
    Task SetAsync(SetInRecordRefundRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步退货记录</summary>
    Task SyncAsync(SyncRequest<SetInRecordRefundRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除退货记录</summary>
    Task DeleteAsync(KeyInRecordRefundRequest request, CancellationToken cancellationToken = default);
}
