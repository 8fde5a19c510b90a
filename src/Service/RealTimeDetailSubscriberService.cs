/*
 * Subscribes to the real-time stock detail topics on CAP and passes each message to
 * IRealTimeDetailService. Each handler builds a lambda over the request and the cancellation token
 * and hands it to BaseCapSubscribe's ExecuteAsync. ExecuteAsync calls the lambda with a service
 * instance. The scope factory from the constructor is the only value this class gives the base
 * class.
 */
using System.ComponentModel;

using DotNetCore.CAP;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// Description and DisplayName at class level carry the same label.
/// </summary>
[Description("实时库存明细订阅服务类")]
[DisplayName("实时库存明细订阅服务类")]
public class RealTimeDetailSubscriberService : BaseCapSubscribe<IRealTimeDetailService>, IRealTimeDetailSubscriberService
{
    public RealTimeDetailSubscriberService(IServiceScopeFactory scopeFactory) : base(scopeFactory) { }

    [Description("设置实时库存明细")]
    [CapSubscribe("RenneVik.Warehouse.RealTimeDetail:Set")]
    [Produces(typeof(SetRealTimeDetailRequest))]
    public virtual Task SetAsync(SetRealTimeDetailRequest request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.SetAsync(request, cancellationToken));

    [DisplayName("同步实时库存明细")]
    [CapSubscribe("RenneVik.Warehouse.RealTimeDetail:Sync")]
    [Produces(typeof(SyncRequest<SetRealTimeDetailRequest>))]
    public virtual Task SyncAsync(SyncRequest<SetRealTimeDetailRequest> request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.SyncAsync(request, cancellationToken));
    
    /// <summary>
    /// If this topic name or request type changes, whoever publishes RealTimeDetail:Delete must
    /// make the same change.
    /// </summary>
    [Description("删除实时库存明细")]
    [CapSubscribe("RenneVik.Warehouse.RealTimeDetail:Delete")]
    [Produces(typeof(KeyRealTimeDetailRequest))]
    public virtual Task DeleteAsync(KeyRealTimeDetailRequest request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.DeleteAsync(request, cancellationToken));
}
