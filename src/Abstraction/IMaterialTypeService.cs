using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 材料分类服务接口
/// </summary>
public interface IMaterialTypeService : IDynamicApiController, ITransient
{
    /// <summary>类型新增</summary>
    Task<bool> AddAsync(AddMaterialTypeRequest request, CancellationToken cancellationToken = default);

    /// <summary>更改物料类型状态</summary>
    Task<bool> ChangeStatusAsync(ChangeEnableRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取材料分类分页列表</summary>
    Task<IPagedList<MaterialTypeItemResponse>> PageAsync(PageMaterialTypeRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取材料分类列表</summary>
    Task<IEnumerable<MaterialTypeItemResponse>> GetListAsync(ListMaterialTypeRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条材料分类对象实例</summary>
    Task<MaterialTypeResponse> GetAsync(KeyMaterialTypeRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置材料分类</summary>
    Task<bool> SetAsync(SetMaterialTypeRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步材料分类</summary>
    Task<bool> SyncAsync(SyncRequest<SetMaterialTypeRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除材料分类</summary>
    Task<bool> DeleteAsync(KeyMaterialTypeRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取物料类型树形结构</summary>
    Task<IEnumerable<MaterialTypeTreeVoResponse>> GetTreeAsync(bool? state = null, CancellationToken cancellationToken = default);

    /// <summary>获取物料类型下拉列表</summary>
    Task<IEnumerable<MaterialTypeItemResponse>> GetMaterialTypeItemsAsync(CancellationToken cancellationToken = default);

    /// <summary>获取劳保用品/工器具物料类型</summary>
    Task<IEnumerable<SpecialMaterialTypeResponse>> GetSpecialMaterialTypeItemsAsync(bool isLabour, CancellationToken cancellationToken = default);

    /// <summary>获取指定物料分类及其所有级别子分类的 id</summary>
    Task<List<long>> GetAllLevelChildrenAsync(List<long> pIds, int? state = null, CancellationToken cancellationToken = default);

    /// <summary>获取指定物料分类的子分类树</summary>
    Task<List<Hierarchy>> GetChildrenAsync(List<long> pIds, int? state = null, CancellationToken cancellationToken = default);

    /// <summary>获取父级材料类型信息（从顶级到本级）</summary>
    Task<IReadOnlyDictionary<long, List<IdName>>> GetParentsAsync(List<long> ids, int? state = null, CancellationToken cancellationToken = default);

    /// <summary>获取物料类型 id 与名称</summary>
    Task<IEnumerable<ValueText<long, string>>> GetAllTypeNameAsync(IEnumerable<long> ids, CancellationToken cancellationToken = default);

    /// <summary>启动/禁用劳保用品</summary>
    Task<bool> SetLabourStateAsync(KeyValuePair<long, bool> request, CancellationToken cancellationToken = default);

    /// <summary>启动/禁用工器具</summary>
    Task<bool> SetToolStateAsync(KeyValuePair<long, bool> request, CancellationToken cancellationToken = default);

    /// <summary>设置物料分类类型（劳保用品/工器具）</summary>
    Task<bool> SetMaterialTypeAsync(SetSpecialMaterialTypeRequest request, CancellationToken cancellationToken = default);

    /// <summary>取消特殊物资类型标识（Value 为 true 取消劳保用品，false 取消工器具）</summary>
    Task<bool> CancelMaterialTypeAsync(KeyValuePair<long, bool> request, CancellationToken cancellationToken = default);
}
