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
/// 【工器具物资】订阅服务实现类
/// </summary>
[Description("工器具物资订阅服务类")]
[DisplayName("工器具物资订阅服务类")]
public class InstrumentSubscriberService : BaseCapSubscribe<IInstrumentService>, IInstrumentSubscriberService
{
    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="scopeFactory">服务范围工厂</param>
    public InstrumentSubscriberService(IServiceScopeFactory scopeFactory) : base(scopeFactory)
    {
    }
    #region 设置工器具物资
    /// <summary>
    /// 设置工器具物资
    /// </summary>
    [Description("设置工器具物资")]
    [Produces(typeof(SetInstrumentRequest))]
    [CapSubscribe("RenneVik.Warehouse.Instrument:Set")]
    public virtual Task SetAsync(SetInstrumentRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync((IInstrumentService service) => service.SetAsync(request, cancellationToken));
    #endregion

    #region 同步工器具物资
    /// <summary>
    /// 同步工器具物资
    /// </summary>
    [DisplayName("同步工器具物资")]
    [Produces(typeof(SyncRequest<SetInstrumentRequest>))]
    [CapSubscribe("RenneVik.Warehouse.Instrument:Sync")]
    public virtual Task SyncAsync(SyncRequest<SetInstrumentRequest> request, CancellationToken cancellationToken = default)
        => ExecuteAsync((IInstrumentService service) => service.SyncAsync(request, cancellationToken));
    #endregion

    #region 删除工器具物资
    /// <summary>
    /// 删除工器具物资
    /// </summary>
    [Description("删除工器具物资")]
    [Produces(typeof(KeyInstrumentRequest))]
    [CapSubscribe("RenneVik.Warehouse.Instrument:Delete")]
    public virtual Task DeleteAsync(KeyInstrumentRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync((IInstrumentService service) => service.DeleteAsync(request, cancellationToken));
    #endregion
}
