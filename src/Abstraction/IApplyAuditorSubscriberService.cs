using RenneVik.Request;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 申领审核人员订阅服务接口
/// </summary>
public interface IApplyAuditorSubscriberService
{
    /// <summary>设置申领审核人员</summary>
    Task SetAsync(SetApplyAuditorRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步申领审核人员</summary>
    Task SyncAsync(SyncRequest<SetApplyAuditorRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除申领审核人员</summary>
    Task DeleteAsync(KeyApplyAuditorRequest request, CancellationToken cancellationToken = default);
}
