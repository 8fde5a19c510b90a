using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 操作流转记录服务接口
/// </summary>
public interface IWorkflowRecordService : IDynamicApiController, ITransient
{
    /// <summary>写入操作流转记录（状态为枚举值）</summary>
    Task<bool> WriteAsync<TStatus>(IEnumerable<WriteWorkflowRecordRequest<TStatus>> request, CancellationToken cancellationToken = default)
        where TStatus : Enum;

    /// <summary>写入操作流转记录（状态为原始值 + 枚举类型）</summary>
    Task<bool> WriteAsync(IEnumerable<WriteWorkflowRecordRequest> request, CancellationToken cancellationToken = default);

    /// <summary>获取操作流转记录分页列表</summary>
    Task<IPagedList<WorkflowRecordItemResponse>> PageAsync(PageWorkflowRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取操作流转记录列表</summary>
    Task<IEnumerable<WorkflowRecordItemResponse>> GetListAsync(ListWorkflowRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条操作流转记录</summary>
    Task<WorkflowRecordResponse> GetAsync(KeyWorkflowRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>新增/编辑操作流转记录</summary>
    Task<bool> SetAsync(SetWorkflowRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步操作流转记录</summary>
    Task<bool> SyncAsync(SyncRequest<SetWorkflowRecordRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除操作流转记录</summary>
    Task<bool> DeleteAsync(KeyWorkflowRecordRequest request, CancellationToken cancellationToken = default);
}
