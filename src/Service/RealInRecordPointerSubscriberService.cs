/*
 * Handles CAP messages for the real-time inbound record pointer by delegating them to
 * IRealInRecordPointerService. The three handlers differ only in topic suffix, request type and
 * service method. ExecuteAsync from BaseCapSubscribe runs each lambda with a service instance, and
 * the base class receives nothing but the scope factory.
 */
using System.ComponentModel;

using DotNetCore.CAP;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

[Description("实时入库指针订阅服务类")]
[DisplayName("实时入库指针订阅服务类")]
public class RealInRecordPointerSubscriberService : BaseCapSubscribe<IRealInRecordPointerService>, IRealInRecordPointerSubscriberService
{
    public RealInRecordPointerSubscriberService(IServiceScopeFactory scopeFactory) : base(scopeFactory) { }

    /// <summary>
    /// The Set request is passed through as received; this handler applies no checks of its own
    /// before forwarding it.
    /// </summary>
    [Description("设置实时入库指针")]
    [CapSubscribe("RenneVik.Warehouse.RealInRecordPointer:Set")]
    [Produces(typeof(SetRealInRecordPointerRequest))]
    public virtual Task SetAsync(SetRealInRecordPointerRequest request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.SetAsync(request, cancellationToken));

    /// <summary>
    /// A SyncRequest wrapping SetRealInRecordPointerRequest goes to SyncAsync.
    /// </summary>
    [DisplayName("同步实时入库指针")]
    [CapSubscribe("RenneVik.Warehouse.RealInRecordPointer:Sync")]
    [Produces(typeof(SyncRequest<SetRealInRecordPointerRequest>))]
    public virtual Task SyncAsync(SyncRequest<SetRealInRecordPointerRequest> request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.SyncAsync(request, cancellationToken));
    
    [Description("删除实时入库指针")]
    [CapSubscribe("RenneVik.Warehouse.RealInRecordPointer:Delete")]
    [Produces(typeof(KeyRealInRecordPointerRequest))]
    public virtual Task DeleteAsync(KeyRealInRecordPointerRequest request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.DeleteAsync(request, cancellationToken));
}
