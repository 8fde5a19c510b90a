using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 领取对象服务接口
/// </summary>
public interface IApplyObjectService : IDynamicApiController, ITransient
{
    /// <summary>获取领取对象分页列表</summary>
    Task<IPagedList<ApplyObjectItemResponse>> PageAsync(PageApplyObjectRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取领取对象列表</summary>
    Task<IEnumerable<ApplyObjectItemResponse>> GetListAsync(ListApplyObjectRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条领取对象</summary>
    Task<ApplyObjectResponse> GetAsync(KeyApplyObjectRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置领取对象</summary>
    Task<bool> SetAsync(SetApplyObjectRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步领取对象</summary>
    Task<bool> SyncAsync(SyncRequest<SetApplyObjectRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除领取对象</summary>
    Task<bool> DeleteAsync(KeyApplyObjectRequest request, CancellationToken cancellationToken = default);
}
