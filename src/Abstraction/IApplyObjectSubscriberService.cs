using RenneVik.Request;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 领取对象订阅服务接口
/// </summary>
public interface IApplyObjectSubscriberService
{
    /// <summary>设置领取对象</summary>
    Task SetAsync(SetApplyObjectRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步领取对象</summary>
    Task SyncAsync(SyncRequest<SetApplyObjectRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除领取对象</summary>
    Task DeleteAsync(KeyApplyObjectRequest request, CancellationToken cancellationToken = default);
}
