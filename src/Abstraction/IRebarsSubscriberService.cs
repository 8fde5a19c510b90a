using RenneVik.Request;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 钢筋物资订阅服务接口
/// </summary>
public interface IRebarsSubscriberService
{
    /// <summary>设置钢筋物资</summary>
    Task SetAsync(SetRebarsRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步钢筋物资</summary>
    Task SyncAsync(SyncRequest<SetRebarsRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除钢筋物资</summary>
    Task DeleteAsync(KeyRebarsRequest request, CancellationToken cancellationToken = default);
}
