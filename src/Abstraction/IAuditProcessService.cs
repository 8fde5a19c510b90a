using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 审核流程明细服务接口
/// </summary>
public interface IAuditProcessService : IDynamicApiController, ITransient
{
    /// <summary>获取审核流程明细分页列表</summary>
    Task<IPagedList<AuditProcessItemResponse>> PageAsync(PageAuditProcessRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取审核流程明细列表</summary>
    Task<IEnumerable<AuditProcessItemResponse>> GetListAsync(ListAuditProcessRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条审核流程明细</summary>
    Task<AuditProcessResponse> GetAsync(KeyAuditProcessRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置审核流程明细</summary>
    Task<bool> SetAsync(SetAuditProcessRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步审核流程明细</summary>
    Task<bool> SyncAsync(SyncRequest<SetAuditProcessRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除审核流程明细</summary>
    Task<bool> DeleteAsync(KeyAuditProcessRequest request, CancellationToken cancellationToken = default);
}
