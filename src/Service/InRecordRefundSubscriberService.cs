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
/// 【退货记录】订阅服务实现类
/// </summary>
[Description("退货记录订阅服务类")]
[DisplayName("退货记录订阅服务类")]
public class InRecordRefundSubscriberService : BaseCapSubscribe<IInRecordRefundService>, IInRecordRefundSubscriberService
{
    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="scopeFactory">服务范围工厂</param>
    public InRecordRefundSubscriberService(IServiceScopeFactory scopeFactory) : base(scopeFactory)
    {
    }
    #region 设置退货记录
    /// <summary>
    /// 设置退货记录
    /// </summary>
    [Description("设置退货记录")]
    [Produces(typeof(SetInRecordRefundRequest))]
    [CapSubscribe("RenneVik.Warehouse.InRecordRefund:Set")]
    public virtual Task SetAsync(SetInRecordRefundRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync((IInRecordRefundService service) => service.SetAsync(request, cancellationToken));
    #endregion

    #region 同步退货记录
    /// <summary>
    /// 同步退货记录
    /// </summary>
    [DisplayName("同步退货记录")]
    [Produces(typeof(SyncRequest<SetInRecordRefundRequest>))]
    [CapSubscribe("RenneVik.Warehouse.InRecordRefund:Sync")]
    public virtual Task SyncAsync(SyncRequest<SetInRecordRefundRequest> request, CancellationToken cancellationToken = default)
        => ExecuteAsync((IInRecordRefundService service) => service.SyncAsync(request, cancellationToken));
    #endregion

    #region 删除退货记录
    /// <summary>
    /// 删除退货记录
    /// </summary>
    [Description("删除退货记录")]
    [Produces(typeof(KeyInRecordRefundRequest))]
    [CapSubscribe("RenneVik.Warehouse.InRecordRefund:Delete")]
    public virtual Task DeleteAsync(KeyInRecordRefundRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync((IInRecordRefundService service) => service.DeleteAsync(request, cancellationToken));
    #endregion
}
