/*
 * Consumes purchase order detail messages from CAP and relays each one to
 * IPurchaseOrderDetailService. Every handler is a one-line pass-through. ExecuteAsync, inherited
 * from BaseCapSubscribe, calls the lambda with a service instance, and the lambda hands on the
 * request exactly as CAP deserialized it.
 */
using System.ComponentModel;

using DotNetCore.CAP;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

[Description("采购订单明细订阅服务类")]
[DisplayName("采购订单明细订阅服务类")]
public class PurchaseOrderDetailSubscriberService : BaseCapSubscribe<IPurchaseOrderDetailService>, IPurchaseOrderDetailSubscriberService
{
    public PurchaseOrderDetailSubscriberService(IServiceScopeFactory scopeFactory) : base(scopeFactory) { }

    /// <summary>
    /// The Produces attribute only records the request type as MVC metadata. It does not change
    /// what the handler returns, which is ExecuteAsync's task.
    /// </summary>
    [Description("设置采购订单明细")]
    [CapSubscribe("RenneVik.Warehouse.PurchaseOrderDetail:Set")]
    [Produces(typeof(SetPurchaseOrderDetailRequest))]
    public virtual Task SetAsync(SetPurchaseOrderDetailRequest request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.SetAsync(request, cancellationToken));

    /// <summary>
    /// Sync takes a SyncRequest that is generic over the same type Set takes.
    /// </summary>
    [DisplayName("同步采购订单明细")]
    [CapSubscribe("RenneVik.Warehouse.PurchaseOrderDetail:Sync")]
    [Produces(typeof(SyncRequest<SetPurchaseOrderDetailRequest>))]
    public virtual Task SyncAsync(SyncRequest<SetPurchaseOrderDetailRequest> request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.SyncAsync(request, cancellationToken));
    
    [Description("删除采购订单明细")]
    [CapSubscribe("RenneVik.Warehouse.PurchaseOrderDetail:Delete")]
    [Produces(typeof(KeyPurchaseOrderDetailRequest))]
    public virtual Task DeleteAsync(KeyPurchaseOrderDetailRequest request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.DeleteAsync(request, cancellationToken));
}
