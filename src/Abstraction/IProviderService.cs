using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 供应商服务接口
/// </summary>
public interface IProviderService : IDynamicApiController, ITransient
{
    /// <summary>依据 id 设置删除标记（Value 为 true 表示删除）</summary>
    Task<bool> DeleteByIdAsync(KeyValuePair<long, bool> request, CancellationToken cancellationToken = default);

    /// <summary>依据 id 启用、禁用</summary>
    Task<bool> SetStateAsync(KeyValuePair<long, bool> request, CancellationToken cancellationToken = default);

    /// <summary>依据 id 更新备注</summary>
    Task<bool> SetRemarkAsync(KeyValuePair<long, string> request, CancellationToken cancellationToken = default);

    /// <summary>获取供应商分页列表</summary>
    Task<IPagedList<ProviderItemResponse>> PageAsync(PageProviderRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取供应商列表</summary>
    Task<IEnumerable<ProviderItemResponse>> GetListAsync(ListProviderRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条供应商</summary>
    Task<ProviderResponse> GetAsync(KeyProviderRequest request, CancellationToken cancellationToken = default);

    /// <summary>新增/编辑供应商</summary>
    Task<bool> SetAsync(SetProviderRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步供应商</summary>
    Task<bool> SyncAsync(SyncRequest<SetProviderRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除供应商</summary>
    Task<bool> DeleteAsync(KeyProviderRequest request, CancellationToken cancellationToken = default);
}
