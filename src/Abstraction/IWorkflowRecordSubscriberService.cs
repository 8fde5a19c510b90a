using RenneVik.Request;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 操作流转记录订阅服务接口
/// </summary>
public interface IWorkflowRecordSubscriberService
{
    /// <summary>设置操作流转记录</summary>
    Task SetAsync(SetWorkflowRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步操作流转记录</summary>
    Task SyncAsync(SyncRequest<SetWorkflowRecordRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除操作流转记录</summary>
    Task DeleteAsync(KeyWorkflowRecordRequest request, CancellationToken cancellationToken = default);
}
