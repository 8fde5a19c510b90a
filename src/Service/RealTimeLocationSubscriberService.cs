/*
 * Delivers RealTimeLocation topic messages from CAP to IRealTimeLocationService. Set, Sync and
 * Delete each forward their request and cancellation token through a lambda given to
 * BaseCapSubscribe's ExecuteAsync. Each returns that call's task without awaiting it. ExecuteAsync
 * calls the lambda with the service instance it uses.
 */
using System.ComponentModel;

using DotNetCore.CAP;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

[Description("物资仓储存储订阅服务类")]
[DisplayName("物资仓储存储订阅服务类")]
public class RealTimeLocationSubscriberService : BaseCapSubscribe<IRealTimeLocationService>, IRealTimeLocationSubscriberService
{
    public RealTimeLocationSubscriberService(IServiceScopeFactory scopeFactory) : base(scopeFactory) { }

    /// <summary>
    /// The part of the topic name after the colon selects the operation. The part before it is
    /// shared by all three handlers and selects the entity.
    /// </summary>
    [Description("设置物资仓储存储")]
    [CapSubscribe("RenneVik.Warehouse.RealTimeLocation:Set")]
    [Produces(typeof(SetRealTimeLocationRequest))]
    public virtual Task SetAsync(SetRealTimeLocationRequest request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.SetAsync(request, cancellationToken));

    [DisplayName("同步物资仓储存储")]
    [CapSubscribe("RenneVik.Warehouse.RealTimeLocation:Sync")]
    [Produces(typeof(SyncRequest<SetRealTimeLocationRequest>))]
    public virtual Task SyncAsync(SyncRequest<SetRealTimeLocationRequest> request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.SyncAsync(request, cancellationToken));
    
    [Description("删除物资仓储存储")]
    [CapSubscribe("RenneVik.Warehouse.RealTimeLocation:Delete")]
    [Produces(typeof(KeyRealTimeLocationRequest))]
    public virtual Task DeleteAsync(KeyRealTimeLocationRequest request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.DeleteAsync(request, cancellationToken));
}
