/*
 * Connects the RealTimeSummary CAP topics to IRealTimeSummaryService for real-time stock
 * summaries. The constructor stores nothing itself and passes the scope factory to
 * BaseCapSubscribe. Each handler calls the base ExecuteAsync with a lambda that invokes one
 * service method, so the service is reached only inside ExecuteAsync.
 */
using System.ComponentModel;

using DotNetCore.CAP;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

[Description("实时库存汇总订阅服务类")]
[DisplayName("实时库存汇总订阅服务类")]
public class RealTimeSummarySubscriberService : BaseCapSubscribe<IRealTimeSummaryService>, IRealTimeSummarySubscriberService
{
    public RealTimeSummarySubscriberService(IServiceScopeFactory scopeFactory) : base(scopeFactory) { }

    [Description("设置实时库存汇总")]
    [CapSubscribe("RenneVik.Warehouse.RealTimeSummary:Set")]
    [Produces(typeof(SetRealTimeSummaryRequest))]
    public virtual Task SetAsync(SetRealTimeSummaryRequest request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.SetAsync(request, cancellationToken));

    /// <summary>
    /// Sync's payload is a SyncRequest over the Set request type, and it is forwarded whole to
    /// SyncAsync.
    /// </summary>
    [DisplayName("同步实时库存汇总")]
    [CapSubscribe("RenneVik.Warehouse.RealTimeSummary:Sync")]
    [Produces(typeof(SyncRequest<SetRealTimeSummaryRequest>))]
    public virtual Task SyncAsync(SyncRequest<SetRealTimeSummaryRequest> request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.SyncAsync(request, cancellationToken));
    
    /// <summary>
    /// Delete needs only the key request, which is forwarded together with the token.
    /// </summary>
    [Description("删除实时库存汇总")]
    [CapSubscribe("RenneVik.Warehouse.RealTimeSummary:Delete")]
    [Produces(typeof(KeyRealTimeSummaryRequest))]
    public virtual Task DeleteAsync(KeyRealTimeSummaryRequest request, CancellationToken cancellationToken = default) => ExecuteAsync(service => service.DeleteAsync(request, cancellationToken));
}
