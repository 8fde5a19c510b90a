using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Enums;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 材料清单服务接口
/// </summary>
public interface IMaterialNameListService : IDynamicApiController, ITransient
{
    /// <summary>获取材料清单分页列表</summary>
    Task<IPagedList<MaterialNameListItemResponse>> PageAsync(PageMaterialNameListRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取材料清单列表</summary>
    Task<IEnumerable<MaterialNameListItemResponse>> GetListAsync(ListMaterialNameListRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条材料清单对象实例</summary>
    Task<MaterialNameListResponse> GetAsync(KeyMaterialNameListRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置材料清单</summary>
    Task<bool> SetAsync(SetMaterialNameListRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步材料清单</summary>
    Task<bool> SyncAsync(SyncRequest<SetMaterialNameListRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除材料清单</summary>
    Task<bool> DeleteAsync(KeyMaterialNameListRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取简单材料列表</summary>
    Task<IPagedList<SimpleMaterialItem>> GetSimplesAsync(SimpleMaterialRequest request, CancellationToken cancellationToken = default);

    /// <summary>根据物料类型获取关联的物料列表（仅启用）</summary>
    Task<IEnumerable<MaterialItemResponse>> GetListByMaterialTypeIdAsync(long materialTypeId, CancellationToken cancellationToken = default);

    /// <summary>物料定义-根据物料类型获取关联的物料列表</summary>
    Task<IEnumerable<MaterialItemResponse>> GetListByMaterialDefineAsync(long materialTypeId, CancellationToken cancellationToken = default);

    /// <summary>获取匹配到的钢筋列表</summary>
    Task<IEnumerable<BaseMaterialResponse>> GetMatchRebarItemsAsync(CancellationToken cancellationToken = default);

    /// <summary>获取匹配到的混凝土列表</summary>
    Task<IEnumerable<BaseMaterialResponse>> GetMatchConcreteItemsAsync(CancellationToken cancellationToken = default);

    /// <summary>获取指定物料的信息</summary>
    Task<IEnumerable<SpecialMaterialResponse>> GetIncludeMaterialsAsync(KeyMaterialRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取非指定项目的物资信息</summary>
    Task<IPagedList<SpecialMaterialResponse>> GetPageByNotIncludeMaterialsAsync(PageKeyMaterialRequest request, CancellationToken cancellationToken = default);

    /// <summary>根据编码获取对应的物资信息</summary>
    Task<IEnumerable<MaterialItemTypeResponse>> GetItemsByCodeAsync(IEnumerable<string> request, CancellationToken cancellationToken = default);

    /// <summary>获取指定物资信息</summary>
    Task<SyncMaterialRequest> GetMaterialDetailAsync(long id, long projectId, CancellationToken cancellationToken = default);

    /// <summary>根据物资编码获取物资信息</summary>
    Task<MaterialRealDetailResponse> GetDetailByCodeAsync(string code, CancellationToken cancellationToken = default);

    /// <summary>设置物资告警阈值</summary>
    Task<bool> SetWarningNumAsync(IEnumerable<SetWarningNumItemRequest> request, CancellationToken cancellationToken = default);

    /// <summary>根据条件获取物资列表</summary>
    Task<IPagedList<MaterialDetailResponse>> GetMaterialPageAsync(QueryMaterialListParamRequest request, CancellationToken cancellationToken = default);

    /// <summary>根据物料主键获取物料的大类</summary>
    Task<MaterialBigType> GetBigTypeAsync(long materialId, CancellationToken cancellationToken = default);

    /// <summary>依据编码查找详细信息</summary>
    Task<SummaryDetailVoResponse> FindByCodeAsync(string code, CancellationToken cancellationToken = default);

    /// <summary>更新物料清单状态</summary>
    Task<bool> SetStateAsync(KeyValuePair<long, bool> request, CancellationToken cancellationToken = default);

    /// <summary>更新物料图片</summary>
    Task<bool> SetPhotoUrlAsync(MaterialListUpdatePhotoRequest request, CancellationToken cancellationToken = default);

    /// <summary>根据物料类型获取物料列表（含图片与库存）</summary>
    Task<IEnumerable<MaterialItemPhotoResponse>> GetItemsByMaterialTypeIdAsync(long materialTypeId, CancellationToken cancellationToken = default);

    /// <summary>app-仓位盘点(分页获取仓位物料清单)</summary>
    Task<IPagedList<MaterialLocationItemResponse>> GetMaterialLocationPageAsync(LocationIdRequest request, CancellationToken cancellationToken = default);
}
