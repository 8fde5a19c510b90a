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
/// 【入库单】订阅服务实现类
/// </summary>
[Description("入库单订阅服务类")]
[DisplayName("入库单订阅服务类")]
public class InOrderSubscriberService : BaseCapSubscribe<IInOrderService>, IInOrderSubscriberService
{
    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="scopeFactory">服务范围工厂</param>
    public InOrderSubscriberService(IServiceScopeFactory scopeFactory) : base(scopeFactory)
    {
    }
    #region 设置入库单
    /// <summary>
    /// 设置入库单
    /// </summary>
    [Description("设置入库单")]
    [Produces(typeof(SetInOrderRequest))]
    [CapSubscribe("RenneVik.Warehouse.InOrder:Set")]
    public virtual Task SetAsync(SetInOrderRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync((IInOrderService service) => service.SetAsync(request, cancellationToken));
    #endregion

    #region 同步入库单
    /// <summary>
    /// 同步入库单
    /// </summary>
    [DisplayName("同步入库单")]
    [Produces(typeof(SyncRequest<SetInOrderRequest>))]
    [CapSubscribe("RenneVik.Warehouse.InOrder:Sync")]
    public virtual Task SyncAsync(SyncRequest<SetInOrderRequest> request, CancellationToken cancellationToken = default)
        => ExecuteAsync((IInOrderService service) => service.SyncAsync(request, cancellationToken));
    #endregion

    #region 删除入库单
    /// <summary>
    /// 删除入库单
    /// </summary>
    [Description("删除入库单")]
    [Produces(typeof(KeyInOrderRequest))]
    [CapSubscribe("RenneVik.Warehouse.InOrder:Delete")]
    public virtual Task DeleteAsync(KeyInOrderRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync((IInOrderService service) => service.DeleteAsync(request, cancellationToken));
    #endregion
}
