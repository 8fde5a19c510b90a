using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

using DotNetCore.CAP;
using Furion.DependencyInjection;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

using RenneVik.Request;
using RenneVik.Warehouse.Abstraction;
using RenneVik.Warehouse.Request;


namespace RenneVik.Warehouse.Service;

/// <summary>
/// 【库位】订阅服务实现类
/// </summary>
[Description("库位订阅服务类")]
[DisplayName("库位订阅服务类")]
public class LocationSubscriberService : BaseCapSubscribe<ILocationService>, ILocationSubscriberService
{
    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="scopeFactory">服务范围工厂</param>
    public LocationSubscriberService(IServiceScopeFactory scopeFactory) : base(scopeFactory)
    {
    }
    #region 设置库位
    /// <summary>
    /// 设置库位
    /// </summary>
    [Description("设置库位")]
    [Produces(typeof(SetLocationRequest))]
    [CapSubscribe("RenneVik.Warehouse.Location:Set")]
    public virtual Task SetAsync(SetLocationRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync((ILocationService service) => service.SetAsync(request, cancellationToken));
    #endregion

    #region 同步库位
    /// <summary>
    /// 同步库位
    /// </summary>
    [DisplayName("同步库位")]
    [Produces(typeof(SyncRequest<SetLocationRequest>))]
    [CapSubscribe("RenneVik.Warehouse.Location:Sync")]
    public virtual Task SyncAsync(SyncRequest<SetLocationRequest> request, CancellationToken cancellationToken = default)
        => ExecuteAsync((ILocationService service) => service.SyncAsync(request, cancellationToken));
    #endregion

    #region 删除库位
    /// <summary>
    /// 删除库位
    /// </summary>
    [Description("删除库位")]
    [Produces(typeof(KeyLocationRequest))]
    [CapSubscribe("RenneVik.Warehouse.Location:Delete")]
    public virtual Task DeleteAsync(KeyLocationRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync((ILocationService service) => service.DeleteAsync(request, cancellationToken));
    #endregion
}
