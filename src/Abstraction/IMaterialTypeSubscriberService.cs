using RenneVik.Request;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 材料分类订阅服务接口
/// </summary>
public interface IMaterialTypeSubscriberService
{
    /// <summary>设置材料分类</summary>
    Task SetAsync(SetMaterialTypeRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步材料分类</summary>
    Task SyncAsync(SyncRequest<SetMaterialTypeRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除材料分类</summary>
    Task DeleteAsync(KeyMaterialTypeRequest request, CancellationToken cancellationToken = default);
}
