using RenneVik.Request;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 实时入库指针订阅服务接口
/// </summary>
public interface IRealInRecordPointerSubscriberService
{
    /// <summary>设置实时入库指针</summary>
    Task SetAsync(SetRealInRecordPointerRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步实时入库指针</summary>
    Task SyncAsync(SyncRequest<SetRealInRecordPointerRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除实时入库指针</summary>
    Task DeleteAsync(KeyRealInRecordPointerRequest request, CancellationToken cancellationToken = default);
}
