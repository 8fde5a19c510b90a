/*
 * Receives CAP messages about operation flow records and dispatches each one to
 * IWorkflowRecordService. Set, Sync and Delete map one-to-one onto the service methods of the same
 * names. ExecuteAsync, inherited from BaseCapSubscribe, calls the lambda with the service
 * instance, and its task is the one CAP awaits.
 */
using System.ComponentModel;

using DotNetCore.CAP;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

[Description("操作流转记录订阅服务类")]
[DisplayName("操作流转记录订阅服务类")]
public class WorkflowRecordSubscriberService : BaseCapSubscribe<IWorkflowRecordService>, IWorkflowRecordSubscriberService
{
    public WorkflowRecordSubscriberService(IServiceScopeFactory scopeFactory) : base(scopeFactory) { }

    [Description("设置操作流转记录")]
    [CapSubscribe("RenneVik.Warehouse.WorkflowRecord:Set")]
    [Produces(typeof(SetWorkflowRecordRequest))]
    public virtual Task SetAsync(SetWorkflowRecordRequest request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.SetAsync(request, cancellationToken));

    /// <summary>
    /// Sync arrives as a SyncRequest over SetWorkflowRecordRequest and is passed to the service
    /// still inside that wrapper.
    /// </summary>
    [DisplayName("同步操作流转记录")]
    [CapSubscribe("RenneVik.Warehouse.WorkflowRecord:Sync")]
    [Produces(typeof(SyncRequest<SetWorkflowRecordRequest>))]
    public virtual Task SyncAsync(SyncRequest<SetWorkflowRecordRequest> request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.SyncAsync(request, cancellationToken));
    
    [Description("删除操作流转记录")]
    [CapSubscribe("RenneVik.Warehouse.WorkflowRecord:Delete")]
    [Produces(typeof(KeyWorkflowRecordRequest))]
    public virtual Task DeleteAsync(KeyWorkflowRecordRequest request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.DeleteAsync(request, cancellationToken));
}
