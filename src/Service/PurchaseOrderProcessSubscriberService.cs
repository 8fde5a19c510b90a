/*
 * Relays CAP messages for purchase order process details to IPurchaseOrderProcessService. It
 * listens on four topics under the PurchaseOrderProcess prefix: Set, SetStatus, Sync and Delete.
 * The constructor only forwards the scope factory to BaseCapSubscribe. Each handler wraps one
 * service call in a lambda for ExecuteAsync, which supplies the service instance.
 */
using System.ComponentModel;

using DotNetCore.CAP;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

[Description("采购订单流程明细订阅服务类")]
[DisplayName("采购订单流程明细订阅服务类")]
public class PurchaseOrderProcessSubscriberService : BaseCapSubscribe<IPurchaseOrderProcessService>, IPurchaseOrderProcessSubscriberService
{
    public PurchaseOrderProcessSubscriberService(IServiceScopeFactory scopeFactory) : base(scopeFactory) { }

    [Description("设置采购订单流程明细")]
    [CapSubscribe("RenneVik.Warehouse.PurchaseOrderProcess:Set")]
    [Produces(typeof(SetPurchaseOrderProcessRequest))]
    public virtual Task SetAsync(SetPurchaseOrderProcessRequest request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.SetAsync(request, cancellationToken));

    /// <summary>
    /// SetStatus takes SetPurchaseOrderStatusRequest, the same type that
    /// PurchaseOrderSubscriberService.SetStatusAsync takes. Here it arrives on its own topic and
    /// goes to IPurchaseOrderProcessService.
    /// </summary>
    [Description("设置采购订单流程明细启/禁用状态")]
    [CapSubscribe("RenneVik.Warehouse.PurchaseOrderProcess:SetStatus")]
    [Produces(typeof(SetPurchaseOrderStatusRequest))]
    public virtual Task SetStatusAsync(SetPurchaseOrderStatusRequest request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.SetStatusAsync(request, cancellationToken));

    [DisplayName("同步采购订单流程明细")]
    [CapSubscribe("RenneVik.Warehouse.PurchaseOrderProcess:Sync")]
    [Produces(typeof(SyncRequest<SetPurchaseOrderProcessRequest>))]
    public virtual Task SyncAsync(SyncRequest<SetPurchaseOrderProcessRequest> request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.SyncAsync(request, cancellationToken));
    
    /// <summary>
    /// The cancellation token has a default, so direct callers may omit it. The lambda captures it
    /// and hands it to the service call.
    /// </summary>
    [Description("删除采购订单流程明细")]
    [CapSubscribe("RenneVik.Warehouse.PurchaseOrderProcess:Delete")]
    [Produces(typeof(KeyPurchaseOrderProcessRequest))]
    public virtual Task DeleteAsync(KeyPurchaseOrderProcessRequest request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.DeleteAsync(request, cancellationToken));
}
