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
/// 申领审核人员订阅服务类
/// </summary>
[Description("申领审核人员订阅服务类")]
[DisplayName("申领审核人员订阅服务类")]
public class ApplyAuditorSubscriberService : BaseCapSubscribe<IApplyAuditorService>, IApplyAuditorSubscriberService
{

    /// <summary>
    /// 申领审核人员订阅服务类构造函数
    /// </summary>
    /// <param name="scopeFactory"></param>
    public ApplyAuditorSubscriberService(IServiceScopeFactory scopeFactory) : base(scopeFactory)
    {

    }

    /// <summary>
    /// 设置申领审核人员
    /// </summary>
    /// <param name = "request" ></ param >
    /// < param name="cancellationToken"></param >
    /// < returns ></ returns >
    [CapSubscribe("RenneVik.Warehouse.ApplyAuditor:Set", isPartial: false)]
    [Description("设置申领审核人员")]
    [Produces(typeof(SetApplyAuditorRequest))]
    public virtual Task SetAsync(SetApplyAuditorRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync(service => service.SetAsync(request, cancellationToken));

    /// <summary>
    /// 同步申领审核人员
    /// </summary>
    /// <param name = "request" ></ param >
    /// < param name="cancellationToken"></param >
    /// < returns ></ returns >
    [CapSubscribe("RenneVik.Warehouse.ApplyAuditor:Sync", isPartial: false)]
    [DisplayName("同步申领审核人员")]
    [Produces(typeof(SyncRequest<SetApplyAuditorRequest>))]
    public virtual Task SyncAsync(SyncRequest<SetApplyAuditorRequest> request, CancellationToken cancellationToken = default)
        => ExecuteAsync(service => service.SyncAsync(request, cancellationToken));

    /// <summary>
    /// 删除申领审核人员
    /// </summary>
    /// <param name = "request" ></ param >
    /// < param name="cancellationToken"></param >
    /// < returns ></ returns >
    [CapSubscribe("RenneVik.Warehouse.ApplyAuditor:Delete", isPartial: false)]
    [Description("删除申领审核人员")]
    [Produces(typeof(KeyApplyAuditorRequest))]
    public virtual Task DeleteAsync(KeyApplyAuditorRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync(service => service.DeleteAsync(request, cancellationToken));
}
