using RenneVik.Request;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 实时库存统计订阅服务接口
/// </summary>
public interface IRealValueTimeStatSubscriberService
{
    /// <summary>汇总统计物料数据（上月）</summary>
    Task CollectMaterialStatAsync(CancellationToken cancellationToken = default);

    /// <summary>设置实时库存统计</summary>
    Task SetAsync(SetRealValueTimeStatRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步实时库存统计</summary>
    Task SyncAsync(SyncRequest<SetRealValueTimeStatRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除实时库存统计</summary>
    Task DeleteAsync(KeyRealValueTimeStatRequest request, CancellationToken cancellationToken = default);
}
