using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 入库单服务接口
/// </summary>
public interface IInOrderService : IDynamicApiController, ITransient, IAuditSubjectService
{
    /// <summary>获取入库单列表</summary>
    Task<IEnumerable<InOrderItemResponse>> GetListAsync(ListInOrderRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条入库单对象实例</summary>
    Task<InOrderResponse?> GetAsync(KeyInOrderRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置入库单</summary>
    Task<bool> SetAsync(SetInOrderRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步入库单</summary>
    Task<bool> SyncAsync(SyncRequest<SetInOrderRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除入库单</summary>
    Task<bool> DeleteAsync(KeyInOrderRequest request, CancellationToken cancellationToken = default);
}
