using RenneVik.Request;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 入库记录订阅服务接口
/// </summary>
public interface IInRecordSubscriberService
{
    /// <summary>设置入库记录</summary>
    Task SetAsync(SetInRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步入库记录</summary>
    Task SyncAsync(SyncRequest<SetInRecordRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除入库记录</summary>
    Task DeleteAsync(KeyInRecordRequest request, CancellationToken cancellationToken = default);
}
