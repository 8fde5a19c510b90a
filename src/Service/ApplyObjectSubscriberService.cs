using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

using System.ComponentModel;

using DotNetCore.CAP;

using RenneVik.CAP;
using RenneVik.Request;

using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// ApplyObject订阅服务类
/// </summary>
[Description("ApplyObject订阅服务类")]
[DisplayName("ApplyObject订阅服务类")]
public class ApplyObjectSubscriberService : BaseCapSubscribe<IApplyObjectService>, IApplyObjectSubscriberService
{

    /// <summary>
    /// ApplyObject订阅服务类构造函数
    /// </summary>
    /// <param name="scopeFactory"></param>
    public ApplyObjectSubscriberService(IServiceScopeFactory scopeFactory) : base(scopeFactory)
    {

    }

    /// <summary>
    /// 设置ApplyObject
    /// </summary>
    /// <param name = "request" ></ param >
    /// < param name="cancellationToken"></param >
    /// < returns ></ returns >
    [CapSubscribe("RenneVik.Warehouse.ApplyObject:Set", isPartial: false)]
    [Description("设置ApplyObject")]
    [Produces(typeof(SetApplyObjectRequest))]
    public virtual Task SetAsync(SetApplyObjectRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync(service => service.SetAsync(request, cancellationToken));

    /// <summary>
    /// 同步ApplyObject
    /// </summary>
    /// <param name = "request" ></ param >
    /// < param name="cancellationToken"></param >
    /// < returns ></ returns >
    [CapSubscribe("RenneVik.Warehouse.ApplyObject:Sync", isPartial: false)]
    [DisplayName("同步ApplyObject")]
    [Produces(typeof(SyncRequest<SetApplyObjectRequest>))]
    public virtual Task SyncAsync(SyncRequest<SetApplyObjectRequest> request, CancellationToken cancellationToken = default)
        => ExecuteAsync(service => service.SyncAsync(request, cancellationToken));

    /// <summary>
    /// 删除ApplyObject
    /// </summary>
    /// <param name = "request" ></ param >
    /// < param name="cancellationToken"></param >
    /// < returns ></ returns >
    [CapSubscribe("RenneVik.Warehouse.ApplyObject:Delete", isPartial: false)]
    [Description("删除ApplyObject")]
    [Produces(typeof(KeyApplyObjectRequest))]
    public virtual Task DeleteAsync(KeyApplyObjectRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync(service => service.DeleteAsync(request, cancellationToken));
}
