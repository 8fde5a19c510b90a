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
/// 【实时锁定数据】订阅服务实现类
/// </summary>
[Description("实时锁定数据订阅服务类")]
[DisplayName("实时锁定数据订阅服务类")]
public class LockRealtimeSubscriberService : BaseCapSubscribe<ILockRealtimeService>, ILockRealtimeSubscriberService
{
    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="scopeFactory">服务范围工厂</param>
    public LockRealtimeSubscriberService(IServiceScopeFactory scopeFactory) : base(scopeFactory)
    {
    }
    #region 设置实时锁定数据
    /// <summary>
    /// 设置实时锁定数据
    /// </summary>
    [Description("设置实时锁定数据")]
    [Produces(typeof(SetLockRealtimeRequest))]
    [CapSubscribe("RenneVik.Warehouse.LockRealtime:Set")]
    public virtual Task SetAsync(SetLockRealtimeRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync((ILockRealtimeService service) => service.SetAsync(request, cancellationToken));
    #endregion

    #region 同步实时锁定数据
    /// <summary>
    /// 同步实时锁定数据
    /// </summary>
    [DisplayName("同步实时锁定数据")]
    [Produces(typeof(SyncRequest<SetLockRealtimeRequest>))]
    [CapSubscribe("RenneVik.Warehouse.LockRealtime:Sync")]
    public virtual Task SyncAsync(SyncRequest<SetLockRealtimeRequest> request, CancellationToken cancellationToken = default)
        => ExecuteAsync((ILockRealtimeService service) => service.SyncAsync(request, cancellationToken));
    #endregion

    #region 删除实时锁定数据
    /// <summary>
    /// 删除实时锁定数据
    /// </summary>
    [Description("删除实时锁定数据")]
    [Produces(typeof(KeyLockRealtimeRequest))]
    [CapSubscribe("RenneVik.Warehouse.LockRealtime:Delete")]
    public virtual Task DeleteAsync(KeyLockRealtimeRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync((ILockRealtimeService service) => service.DeleteAsync(request, cancellationToken));
    #endregion
}
