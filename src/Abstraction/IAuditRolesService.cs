using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 审核人员角色服务接口
/// </summary>
public interface IAuditRolesService : IDynamicApiController, ITransient
{
    /// <summary>获取审核人员角色分页列表</summary>
    Task<IPagedList<AuditRolesItemResponse>> PageAsync(PageAuditRolesRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取审核人员角色列表</summary>
    Task<IEnumerable<AuditRolesItemResponse>> GetListAsync(ListAuditRolesRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条审核人员角色</summary>
    Task<AuditRolesResponse> GetAsync(KeyAuditRolesRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置审核人员角色</summary>
    Task<bool> SetAsync(SetAuditRolesRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步审核人员角色</summary>
    Task<bool> SyncAsync(SyncRequest<SetAuditRolesRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除审核人员角色</summary>
    Task<bool> DeleteAsync(KeyAuditRolesRequest request, CancellationToken cancellationToken = default);
}
