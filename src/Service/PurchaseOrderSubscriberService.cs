/*
 * Forwards CAP messages about purchase orders to IPurchaseOrderService. Each of the four handlers
 * is bound to one topic name and passes ExecuteAsync a lambda that calls the matching service
 * method. The base class, created with the injected scope factory, provides the service instance,
 * and each handler returns ExecuteAsync's task directly.
 */
using System.ComponentModel;

using DotNetCore.CAP;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

[Description("采购订单订阅服务类")]
[DisplayName("采购订单订阅服务类")]
public class PurchaseOrderSubscriberService : BaseCapSubscribe<IPurchaseOrderService>, IPurchaseOrderSubscriberService
{
    /// <summary>
    /// No state is kept in this class; the scope factory is handed straight to BaseCapSubscribe.
    /// </summary>
    public PurchaseOrderSubscriberService(IServiceScopeFactory scopeFactory) : base(scopeFactory) { }

    [Description("设置采购订单")]
    [CapSubscribe("RenneVik.Warehouse.PurchaseOrder:Set")]
    [Produces(typeof(SetPurchaseOrderRequest))]
    public virtual Task SetAsync(SetPurchaseOrderRequest request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.SetAsync(request, cancellationToken));

    /// <summary>
    /// Handlers are virtual, so a derived class may override how any single topic is forwarded.
    /// </summary>
    [Description("设置采购订单启/禁用状态")]
    [CapSubscribe("RenneVik.Warehouse.PurchaseOrder:SetStatus")]
    [Produces(typeof(SetPurchaseOrderStatusRequest))]
    public virtual Task SetStatusAsync(SetPurchaseOrderStatusRequest request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.SetStatusAsync(request, cancellationToken));

    [DisplayName("同步采购订单")]
    [CapSubscribe("RenneVik.Warehouse.PurchaseOrder:Sync")]
    [Produces(typeof(SyncRequest<SetPurchaseOrderRequest>))]
    public virtual Task SyncAsync(SyncRequest<SetPurchaseOrderRequest> request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.SyncAsync(request, cancellationToken));
    
    [Description("删除采购订单")]
    [CapSubscribe("RenneVik.Warehouse.PurchaseOrder:Delete")]
    [Produces(typeof(KeyPurchaseOrderRequest))]
    public virtual Task DeleteAsync(KeyPurchaseOrderRequest request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.DeleteAsync(request, cancellationToken));
}
