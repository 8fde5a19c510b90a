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
/// 【入库记录】订阅服务实现类
/// </summary>
[Description("入库记录订阅服务类")]
[DisplayName("入库记录订阅服务类")]
public class InRecordSubscriberService : BaseCapSubscribe<IInRecordService>, IInRecordSubscriberService
{
    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="scopeFactory">服务范围工厂</param>
    public InRecordSubscriberService(IServiceScopeFactory scopeFactory) : base(scopeFactory)
    {
    }
    #region 设置入库记录
    /// <summary>
    /// 设置入库记录
    /// </summary>
    [Description("设置入库记录")]
    [Produces(typeof(SetInRecordRequest))]
    [CapSubscribe("RenneVik.Warehouse.InRecord:Set")]
    public virtual Task SetAsync(SetInRecordRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync((IInRecordService service) => service.SetAsync(request, cancellationToken));
    #endregion

    #region 同步入库记录
    /// <summary>
    /// 同步入库记录
    /// </summary>
    [DisplayName("同步入库记录")]
    [Produces(typeof(SyncRequest<SetInRecordRequest>))]
    [CapSubscribe("RenneVik.Warehouse.InRecord:Sync")]
    public virtual Task SyncAsync(SyncRequest<SetInRecordRequest> request, CancellationToken cancellationToken = default)
        => ExecuteAsync((IInRecordService service) => service.SyncAsync(request, cancellationToken));
    #endregion

    #region 删除入库记录
    /// <summary>
    /// 删除入库记录
    /// </summary>
    [Description("删除入库记录")]
    [Produces(typeof(KeyInRecordRequest))]
    [CapSubscribe("RenneVik.Warehouse.InRecord:Delete")]
    public virtual Task DeleteAsync(KeyInRecordRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync((IInRecordService service) => service.DeleteAsync(request, cancellationToken));
    #endregion
}
