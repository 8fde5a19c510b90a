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
/// 【材料分类】订阅服务实现类
/// </summary>
[Description("材料分类订阅服务类")]
[DisplayName("材料分类订阅服务类")]
public class MaterialTypeSubscriberService : BaseCapSubscribe<IMaterialTypeService>, IMaterialTypeSubscriberService
{
    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="scopeFactory">服务范围工厂</param>
    public MaterialTypeSubscriberService(IServiceScopeFactory scopeFactory) : base(scopeFactory)
    {
    }
    #region 设置材料分类
    /// <summary>
    /// 设置材料分类
    /// </summary>
    [Description("设置材料分类")]
    [Produces(typeof(SetMaterialTypeRequest))]
    [CapSubscribe("RenneVik.Warehouse.MaterialType:Set")]
    public virtual Task SetAsync(SetMaterialTypeRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync((IMaterialTypeService service) => service.SetAsync(request, cancellationToken));
    #endregion

    #region 同步材料分类
    /// <summary>
    /// 同步材料分类
    /// </summary>
    [DisplayName("同步材料分类")]
    [Produces(typeof(SyncRequest<SetMaterialTypeRequest>))]
    [CapSubscribe("RenneVik.Warehouse.MaterialType:Sync")]
    public virtual Task SyncAsync(SyncRequest<SetMaterialTypeRequest> request, CancellationToken cancellationToken = default)
        => ExecuteAsync((IMaterialTypeService service) => service.SyncAsync(request, cancellationToken));
    #endregion

    #region 删除材料分类
    /// <summary>
    /// 删除材料分类
    /// </summary>
    [Description("删除材料分类")]
    [Produces(typeof(KeyMaterialTypeRequest))]
    [CapSubscribe("RenneVik.Warehouse.MaterialType:Delete")]
    public virtual Task DeleteAsync(KeyMaterialTypeRequest request, CancellationToken cancellationToken = default)
        => ExecuteAsync((IMaterialTypeService service) => service.DeleteAsync(request, cancellationToken));
    #endregion
}
