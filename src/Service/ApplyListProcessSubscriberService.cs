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
/// 申领记录流程明细订阅服务类
/// </summary>
[Description("申领记录流程明细订阅服务类")]
[DisplayName("申领记录流程明细订阅服务类")]
public class ApplyListProcessSubscriberService : BaseCapSubscribe<IApplyListProcessService>, IApplyListProcessSubscriberService
{

    /// <summary>
    /// 申领记录流程明细订阅服务类构造函数
    /// </summary>
    /// <param name="scopeFactory"></param>
    public ApplyListProcessSubscriberService(IServiceScopeFactory scopeFactory) : base(scopeFactory)
    {

    }

    /// <summary>
    /// 设置申领记录流程明细
    /// </summary>
    /// <param name = "request" ></ param >
    /// < param name="cancellationToken"></param >
    /// < returns ></ returns >
    [CapSubscribe("RenneVik.Warehouse.ApplyListProcess:Set", isPartial: false)]
    [Description("设置申领记录流程明细")]
    [Produces(typeof(SetApplyListProcessRequest))]
    public virtual Task SetAsync(SetApplyListProcessRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync(service => service.SetAsync(request, cancellationToken));

    /// <summary>
    /// 同步申领记录流程明细
    /// </summary>
    /// <param name = "request" ></ param >
    /// < param name="cancellationToken"></param >
    /// < returns ></ returns >
    [CapSubscribe("RenneVik.Warehouse.ApplyListProcess:Sync", isPartial: false)]
    [DisplayName("同步申领记录流程明细")]
    [Produces(typeof(SyncRequest<SetApplyListProcessRequest>))]
    public virtual Task SyncAsync(SyncRequest<SetApplyListProcessRequest> request, CancellationToken cancellationToken = default)
        => ExecuteAsync(service => service.SyncAsync(request, cancellationToken));

    /// <summary>
    /// 删除申领记录流程明细
    /// </summary>
    /// <param name = "request" ></ param >
    /// < param name="cancellationToken"></param >
    /// < returns ></ returns >
    [CapSubscribe("RenneVik.Warehouse.ApplyListProcess:Delete", isPartial: false)]
    [Description("删除申领记录流程明细")]
    [Produces(typeof(KeyApplyListProcessRequest))]
    public virtual Task DeleteAsync(KeyApplyListProcessRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync(service => service.DeleteAsync(request, cancellationToken));
}
