using RenneVik.Request;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 申领记录流程明细订阅服务接口
/// </summary>
public interface IApplyListProcessSubscriberService
{
    /// <summary>设置申领记录流程明细</summary>
    Task SetAsync(SetApplyListProcessRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步申领记录流程明细</summary>
    Task SyncAsync(SyncRequest<SetApplyListProcessRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除申领记录流程明细</summary>
    Task DeleteAsync(KeyApplyListProcessRequest request, CancellationToken cancellationToken = default);
}
