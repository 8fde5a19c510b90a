using RenneVik.Request;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 实时库存汇总订阅服务接口
/// </summary>
public interface IRealTimeSummarySubscriberService
{
    /// <summary>设置实时库存汇总</summary>
    Task SetAsync(SetRealTimeSummaryRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步实时库存汇总</summary>
    Task SyncAsync(SyncRequest<SetRealTimeSummaryRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除实时库存汇总</summary>
    Task DeleteAsync(KeyRealTimeSummaryRequest request, CancellationToken cancellationToken = default);
}
