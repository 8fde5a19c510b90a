using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 申领记录流程明细服务接口
/// </summary>
public interface IApplyListProcessService : IDynamicApiController, ITransient
{
    /// <summary>获取申领记录流程明细分页列表</summary>
    Task<IPagedList<ApplyListProcessItemResponse>> PageAsync(PageApplyListProcessRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取申领记录流程明细列表</summary>
    Task<IEnumerable<ApplyListProcessItemResponse>> GetListAsync(ListApplyListProcessRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条申领记录流程明细</summary>
    Task<ApplyListProcessResponse> GetAsync(KeyApplyListProcessRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置申领记录流程明细</summary>
    Task<bool> SetAsync(SetApplyListProcessRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步申领记录流程明细</summary>
    Task<bool> SyncAsync(SyncRequest<SetApplyListProcessRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除申领记录流程明细</summary>
    Task<bool> DeleteAsync(KeyApplyListProcessRequest request, CancellationToken cancellationToken = default);
}
