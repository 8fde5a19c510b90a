using RenneVik.Request;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 材料清单订阅服务接口
/// </summary>
public interface IMaterialNameListSubscriberService
{
    /// <summary>设置材料清单</summary>
    Task SetAsync(SetMaterialNameListRequest request, CancellationToken cancellationToken = default);

    /// <summary>转发物资使用量统计</summary>
    Task SyncMaterialStatAsync(BaseSyncMaterialRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步材料清单</summary>
    Task SyncAsync(SyncRequest<SetMaterialNameListRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除材料清单</summary>
    Task DeleteAsync(KeyMaterialNameListRequest request, CancellationToken cancellationToken = default);
}
