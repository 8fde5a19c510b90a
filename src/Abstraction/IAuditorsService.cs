using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 审核人员服务接口
/// </summary>
public interface IAuditorsService : IDynamicApiController, ITransient
{
    /// <summary>获取指定场景的审核人员列表</summary>
    Task<IEnumerable<Auditor>> GetListAsync(long sceneId, CancellationToken cancellationToken = default);

    /// <summary>修正数据有效状态（Value 为 true 表示禁用）</summary>
    Task<bool> SetDisabledAsync(KeyValuePair<long, bool> request, CancellationToken cancellationToken = default);

    /// <summary>修正关键审核人状态</summary>
    Task<bool> SetApproverAsync(KeyValuePair<long, bool> request, CancellationToken cancellationToken = default);

    /// <summary>获取审核人员分页列表</summary>
    Task<IPagedList<AuditorsItemResponse>> PageAsync(PageAuditorsRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取审核人员列表</summary>
    Task<IEnumerable<AuditorsItemResponse>> GetListAsync(ListAuditorsRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条审核人员</summary>
    Task<AuditorsResponse> GetAsync(KeyAuditorsRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置审核人员</summary>
    Task<bool> SetAsync(SetAuditorsRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步审核人员</summary>
    Task<bool> SyncAsync(SyncRequest<SetAuditorsRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除审核人员</summary>
    Task<bool> DeleteAsync(KeyAuditorsRequest request, CancellationToken cancellationToken = default);
}
