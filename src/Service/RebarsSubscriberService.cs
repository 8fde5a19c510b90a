/*
 * Forwards CAP messages about rebar materials to IRebarsService through three handlers on the
 * Rebars topics. Each handler wraps a single service call in a lambda for BaseCapSubscribe's
 * ExecuteAsync, which supplies the service instance. The request is passed on unchanged.
 */
using System.ComponentModel;

using DotNetCore.CAP;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

[Description("钢筋物资订阅服务类")]
[DisplayName("钢筋物资订阅服务类")]
public class RebarsSubscriberService : BaseCapSubscribe<IRebarsService>, IRebarsSubscriberService
{
    /// <summary>
    /// The scope factory is the only constructor argument, and it goes straight to the base class.
    /// </summary>
    public RebarsSubscriberService(IServiceScopeFactory scopeFactory) : base(scopeFactory) { }

    [Description("设置钢筋物资")]
    [CapSubscribe("RenneVik.Warehouse.Rebars:Set")]
    [Produces(typeof(SetRebarsRequest))]
    public virtual Task SetAsync(SetRebarsRequest request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.SetAsync(request, cancellationToken));

    [DisplayName("同步钢筋物资")]
    [CapSubscribe("RenneVik.Warehouse.Rebars:Sync")]
    [Produces(typeof(SyncRequest<SetRebarsRequest>))]
    public virtual Task SyncAsync(SyncRequest<SetRebarsRequest> request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.SyncAsync(request, cancellationToken));
    
    /// <summary>
    /// KeyRebarsRequest is the body type CAP must deserialize for this topic.
    /// </summary>
    [Description("删除钢筋物资")]
    [CapSubscribe("RenneVik.Warehouse.Rebars:Delete")]
    [Produces(typeof(KeyRebarsRequest))]
    public virtual Task DeleteAsync(KeyRebarsRequest request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.DeleteAsync(request, cancellationToken));
}
