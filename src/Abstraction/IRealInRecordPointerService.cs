using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 实时入库指针服务接口
/// </summary>
public interface IRealInRecordPointerService : IDynamicApiController, ITransient
{
    /// <summary>获取实时入库指针分页列表</summary>
    Task<IPagedList<RealInRecordPointerItemResponse>> PageAsync(PageRealInRecordPointerRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取实时入库指针列表</summary>
    Task<IEnumerable<RealInRecordPointerItemResponse>> GetListAsync(ListRealInRecordPointerRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条实时入库指针</summary>
    Task<RealInRecordPointerResponse> GetAsync(KeyRealInRecordPointerRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置实时入库指针</summary>
    Task<bool> SetAsync(SetRealInRecordPointerRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步实时入库指针</summary>
    Task<bool> SyncAsync(SyncRequest<SetRealInRecordPointerRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除实时入库指针</summary>
    Task<bool> DeleteAsync(KeyRealInRecordPointerRequest request, CancellationToken cancellationToken = default);
}
