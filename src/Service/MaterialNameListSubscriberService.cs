/*
 * Routes CAP messages on the MaterialNameList topics to IMaterialNameListService through the base
 * class's ExecuteAsync. The Set, Sync and Delete handlers pass the request and token straight
 * through. The SysncMaterial handler works differently: it checks the request, loads the
 * material's detail for the given project, copies the request's values onto that detail and
 * republishes it on a HardCost topic. The injected publisher is used only by that handler.
 */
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
/// 【材料清单】订阅服务实现类
/// </summary>
[Description("材料清单订阅服务类")]
[DisplayName("材料清单订阅服务类")]
public class MaterialNameListSubscriberService : BaseCapSubscribe<IMaterialNameListService>, IMaterialNameListSubscriberService
{
    /// <summary>
    /// CAP发布者
    /// </summary>

    private readonly ICapPublisher _capPublisher;



    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="scopeFactory">服务范围工厂</param>
    public MaterialNameListSubscriberService(IServiceScopeFactory scopeFactory, ICapPublisher capPublisher) : base(scopeFactory)
    {
        // The publisher is kept so that SyncMaterialStatAsync can forward the filled-in detail to
        // another topic.
        _capPublisher = capPublisher;
    }
    #region 设置材料清单
    /// <summary>
    /// 设置材料清单
    /// </summary>
    [Description("设置材料清单")]
    [Produces(typeof(SetMaterialNameListRequest))]
    [CapSubscribe("RenneVik.Warehouse.MaterialNameList:Set")]
    public virtual Task SetAsync(SetMaterialNameListRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync((IMaterialNameListService service) => service.SetAsync(request, cancellationToken));


    /// <summary>
    /// 设置材料统计
    /// </summary>
    [Description("设置材料清单")]
    [Produces(typeof(BaseSyncMaterialRequest))]
    [CapSubscribe("RenneVik.Warehouse.MaterialNameList:SysncMaterial")]
    public virtual async Task SyncMaterialStatAsync(BaseSyncMaterialRequest request, CancellationToken cancellationToken = default)
    {
        // Messages lacking a value, or with any of the three ids at zero or below, are dropped
        // without calling the service. For example, ProjectId = 0 returns here. Quantity and
        // StatDate are not checked.
        if (!request.HasVal() || request.MaterialId <= 0 || request.ProjectId <= 0 || request.BMMId <= 0) return;
        await ExecuteAsync(async (IMaterialNameListService service) =>
            {
                // Looks up the detail by material and project, so ProjectId must already be valid.
                var ret = await service.GetMaterialDetailAsync(request.MaterialId, request.ProjectId,cancellationToken);
                // When no detail is found, nothing is published.
                if (!ret.HasVal()) return;
                // Overwrites the looked-up fields with the message's values, so the published
                // payload carries the caller's project, BMMId, quantity and date.
                ret.ProjectId = request.ProjectId;
                ret.BMMId = request.BMMId;
                ret.Quantity = request.Quantity;
                ret.StatDate = request.StatDate;


                // Runs only after every field above is set. The token also governs the publish.
                await _capPublisher.PublishAsync("RenneVik.HardCost.MonthStatOfMaterials:WriteMaterialStat", ret, cancellationToken: cancellationToken);

                return;
            });
    }

    #endregion

    #region 同步材料清单
    /// <summary>
    /// 同步材料清单
    /// </summary>
    [DisplayName("同步材料清单")]
    [Produces(typeof(SyncRequest<SetMaterialNameListRequest>))]
    [CapSubscribe("RenneVik.Warehouse.MaterialNameList:Sync")]
    public virtual Task SyncAsync(SyncRequest<SetMaterialNameListRequest> request, CancellationToken cancellationToken = default)
        => ExecuteAsync((IMaterialNameListService service) => service.SyncAsync(request, cancellationToken));
    #endregion

    #region 删除材料清单
    /// <summary>
    /// 删除材料清单
    /// </summary>
    [Description("删除材料清单")]
    [Produces(typeof(KeyMaterialNameListRequest))]
    [CapSubscribe("RenneVik.Warehouse.MaterialNameList:Delete")]
    public virtual Task DeleteAsync(KeyMaterialNameListRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync((IMaterialNameListService service) => service.DeleteAsync(request, cancellationToken));
    #endregion
}
