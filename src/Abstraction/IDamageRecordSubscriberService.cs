using RenneVik.Request;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 废旧物资流水订阅服务接口
/// </summary>
public interface IDamageRecordSubscriberService
{
    /// <summary>设置废旧物资流水</summary>
    Task SetAsync(SetDamageRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步废旧物资流水</summary>
    Task SyncAsync(SyncRequest<SetDamageRecordRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除废旧物资流水</summary>
    Task DeleteAsync(KeyDamageRecordRequest request, CancellationToken cancellationToken = default);
}
