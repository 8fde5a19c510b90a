using System;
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
/// 【实时库存统计】订阅服务实现类
/// </summary>
[Description("实时库存统计订阅服务类")]
[DisplayName("实时库存统计订阅服务类")]
public class RealValueTimeStatSubscriberService : BaseCapSubscribe<IRealValueTimeStatService>, IRealValueTimeStatSubscriberService
{
    /// <summary>
    /// 汇总统计物料数据
    /// </summary>
    [Description("汇总统计物料数据")]
    [CapSubscribe("RenneVik.Warehouse.RealValueTimeStat:CollectMaterialStat")]
    public virtual Task CollectMaterialStatAsync(CancellationToken cancellationToken = default)
        => ExecuteAsync((IRealValueTimeStatService service) => service.CollectMaterialStatAsync(DateTime.Now.AddMonths(-1), cancellationToken));

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="scopeFactory">服务范围工厂</param>
    public RealValueTimeStatSubscriberService(IServiceScopeFactory scopeFactory) : base(scopeFactory)
    {
    }
    #region 设置实时库存统计
    /// <summary>
    /// 设置实时库存统计
    /// </summary>
    [Description("设置实时库存统计")]
    [Produces(typeof(SetRealValueTimeStatRequest))]
    [CapSubscribe("RenneVik.Warehouse.RealValueTimeStat:Set")]
    public virtual Task SetAsync(SetRealValueTimeStatRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync((IRealValueTimeStatService service) => service.SetAsync(request, cancellationToken));
    #endregion

    #region 同步实时库存统计
    /// <summary>
    /// 同步实时库存统计
    /// </summary>
    [DisplayName("同步实时库存统计")]
    [Produces(typeof(SyncRequest<SetRealValueTimeStatRequest>))]
    [CapSubscribe("RenneVik.Warehouse.RealValueTimeStat:Sync")]
    public virtual Task SyncAsync(SyncRequest<SetRealValueTimeStatRequest> request, CancellationToken cancellationToken = default)
        => ExecuteAsync((IRealValueTimeStatService service) => service.SyncAsync(request, cancellationToken));
    #endregion

    #region 删除实时库存统计
    /// <summary>
    /// 删除实时库存统计
    /// </summary>
    [Description("删除实时库存统计")]
    [Produces(typeof(KeyRealValueTimeStatRequest))]
    [CapSubscribe("RenneVik.Warehouse.RealValueTimeStat:Delete")]
    public virtual Task DeleteAsync(KeyRealValueTimeStatRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync((IRealValueTimeStatService service) => service.DeleteAsync(request, cancellationToken));
    #endregion
}
