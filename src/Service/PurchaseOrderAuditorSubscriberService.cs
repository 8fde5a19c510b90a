/*
 * Routes CAP messages about purchase order auditors to IPurchaseOrderAuditorService. The scope
 * factory goes only to BaseCapSubscribe. Each handler gives the base ExecuteAsync a lambda, and
 * ExecuteAsync calls it with a service instance. The request CAP deserialized and the cancellation
 * token are forwarded unchanged, and the handler returns ExecuteAsync's task without awaiting it.
 */
using System.ComponentModel;

using DotNetCore.CAP;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

[Description("采购订单审核人员订阅服务类")]
[DisplayName("采购订单审核人员订阅服务类")]
public class PurchaseOrderAuditorSubscriberService : BaseCapSubscribe<IPurchaseOrderAuditorService>, IPurchaseOrderAuditorSubscriberService
{
    public PurchaseOrderAuditorSubscriberService(IServiceScopeFactory scopeFactory) : base(scopeFactory) { }

    /// <summary>
    /// CAP routes messages published under exactly this name to this method, so renaming it stops
    /// delivery from publishers that still use the old name.
    /// </summary>
    [Description("设置采购订单审核人员")]
    [CapSubscribe("RenneVik.Warehouse.PurchaseOrderAuditor:Set")]
    [Produces(typeof(SetPurchaseOrderAuditorRequest))]
    public virtual Task SetAsync(SetPurchaseOrderAuditorRequest request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.SetAsync(request, cancellationToken));

    [DisplayName("同步采购订单审核人员")]
    [CapSubscribe("RenneVik.Warehouse.PurchaseOrderAuditor:Sync")]
    [Produces(typeof(SyncRequest<SetPurchaseOrderAuditorRequest>))]
    public virtual Task SyncAsync(SyncRequest<SetPurchaseOrderAuditorRequest> request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.SyncAsync(request, cancellationToken));
    
    /// <summary>
    /// Delete carries only the key request type, not the Set payload.
    /// </summary>
    [Description("删除采购订单审核人员")]
    [CapSubscribe("RenneVik.Warehouse.PurchaseOrderAuditor:Delete")]
    [Produces(typeof(KeyPurchaseOrderAuditorRequest))]
    public virtual Task DeleteAsync(KeyPurchaseOrderAuditorRequest request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.DeleteAsync(request, cancellationToken));
}
