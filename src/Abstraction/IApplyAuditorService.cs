using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 申领审核人员服务接口
/// </summary>
public interface IApplyAuditorService : IDynamicApiController, ITransient
{
    /// <summary>获取申领审核人员分页列表</summary>
    Task<IPagedList<ApplyAuditorItemResponse>> PageAsync(PageApplyAuditorRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取申领审核人员列表</summary>
    Task<IEnumerable<ApplyAuditorItemResponse>> GetListAsync(ListApplyAuditorRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条申领审核人员</summary>
    Task<ApplyAuditorResponse> GetAsync(KeyApplyAuditorRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置申领审核人员</summary>
    Task<bool> SetAsync(SetApplyAuditorRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步申领审核人员</summary>
    Task<bool> SyncAsync(SyncRequest<SetApplyAuditorRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除申领审核人员</summary>
    Task<bool> DeleteAsync(KeyApplyAuditorRequest request, CancellationToken cancellationToken = default);
}
