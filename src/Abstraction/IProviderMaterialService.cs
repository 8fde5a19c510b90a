using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 供应商物料服务接口
/// </summary>
public interface IProviderMaterialService : IDynamicApiController, ITransient
{
    /// <summary>获取供应商物料分页列表</summary>
    Task<IPagedList<ProviderMaterialItemResponse>> PageAsync(PageProviderMaterialRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取供应商物料列表</summary>
    Task<IEnumerable<ProviderMaterialItemResponse>> GetListAsync(ListProviderMaterialRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条供应商物料</summary>
    Task<ProviderMaterialResponse> GetAsync(KeyProviderMaterialRequest request, CancellationToken cancellationToken = default);

    /// <summary>新增/编辑供应商物料（供应商+物料已存在时更新该条）</summary>
    Task<bool> SetAsync(SetProviderMaterialRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步供应商物料</summary>
    Task<bool> SyncAsync(SyncRequest<SetProviderMaterialRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除供应商物料</summary>
    Task<bool> DeleteAsync(KeyProviderMaterialRequest request, CancellationToken cancellationToken = default);

    /// <summary>批量设置供应商物料</summary>
    Task<bool> SetRangeAsync(List<ProviderMaterial> items, CancellationToken cancellationToken = default);
}
