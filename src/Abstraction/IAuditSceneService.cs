using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 审核场景服务接口
/// </summary>
public interface IAuditSceneService : IDynamicApiController, ITransient
{
    /// <summary>获取审核场景分页列表</summary>
    Task<IPagedList<AuditSceneItemResponse>> PageAsync(PageAuditSceneRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取审核场景列表</summary>
    Task<IEnumerable<AuditSceneItemResponse>> GetListAsync(ListAuditSceneRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条审核场景</summary>
    Task<AuditSceneResponse> GetAsync(KeyAuditSceneRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置审核场景</summary>
    Task<bool> SetAsync(SetAuditSceneRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步审核场景</summary>
    Task<bool> SyncAsync(SyncRequest<SetAuditSceneRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除审核场景</summary>
    Task<bool> DeleteAsync(KeyAuditSceneRequest request, CancellationToken cancellationToken = default);
}
