using RenneVik.Request;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 工器具物资订阅服务接口
/// </summary>
public interface IInstrumentSubscriberService
{
    /// <summary>设置工器具物资</summary>
    Task SetAsync(SetInstrumentRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步工器具物资</summary>
    Task SyncAsync(SyncRequest<SetInstrumentRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除工器具物资</summary>
    Task DeleteAsync(KeyInstrumentRequest request, CancellationToken cancellationToken = default);
}
