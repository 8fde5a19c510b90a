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
/// 【废旧物资流水】订阅服务实现类
/// </summary>
[Description("废旧物资流水订阅服务类")]
[DisplayName("废旧物资流水订阅服务类")]
public class DamageRecordSubscriberService : BaseCapSubscribe<IDamageRecordService>, IDamageRecordSubscriberService
{
    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="scopeFactory">服务范围工厂</param>
    public DamageRecordSubscriberService(IServiceScopeFactory scopeFactory) : base(scopeFactory)
    {
    }
    #region 设置废旧物资流水
    /// <summary>
    /// 设置废旧物资流水
    /// </summary>
    [Description("设置废旧物资流水")]
    [Produces(typeof(SetDamageRecordRequest))]
    [CapSubscribe("RenneVik.Warehouse.DamageRecord:Set")]
    public virtual Task SetAsync(SetDamageRecordRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync((IDamageRecordService service) => service.SetAsync(request, cancellationToken));
    #endregion

    #region 同步废旧物资流水
    /// <summary>
    /// 同步废旧物资流水
    /// </summary>
    [DisplayName("同步废旧物资流水")]
    [Produces(typeof(SyncRequest<SetDamageRecordRequest>))]
    [CapSubscribe("RenneVik.Warehouse.DamageRecord:Sync")]
    public virtual Task SyncAsync(SyncRequest<SetDamageRecordRequest> request, CancellationToken cancellationToken = default)
        => ExecuteAsync((IDamageRecordService service) => service.SyncAsync(request, cancellationToken));
    #endregion

    #region 删除废旧物资流水
    /// <summary>
    /// 删除废旧物资流水
    /// </summary>
    [Description("删除废旧物资流水")]
    [Produces(typeof(KeyDamageRecordRequest))]
    [CapSubscribe("RenneVik.Warehouse.DamageRecord:Delete")]
    public virtual Task DeleteAsync(KeyDamageRecordRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync((IDamageRecordService service) => service.DeleteAsync(request, cancellationToken));
    #endregion
}
