using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Enums;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 钢筋物资服务接口
/// </summary>
public interface IRebarsService : IDynamicApiController, ITransient
{
    /// <summary>批量添加钢筋物资信息</summary>
    Task<bool> BatchCreateAsync(IEnumerable<AddRebarsRequest> request, CancellationToken cancellationToken = default);

    /// <summary>设置启用/禁用操作</summary>
    Task<bool> SetEnableAsync(KeyValuePair<long, bool> request, CancellationToken cancellationToken = default);

    /// <summary>获取启用的钢筋规格</summary>
    Task<IEnumerable<string>> GetSpecificationItemsAsync(CancellationToken cancellationToken = default);

    /// <summary>分页获取钢筋物资列表（含物料信息）</summary>
    Task<IPagedList<RebarsPageResponse>> GetPageAsync(MaterialNameParamRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取特定物料统计数据</summary>
    Task<IEnumerable<ValueText<MaterialBigType, int>>> GetSpecificMaterialStatAsync(CancellationToken cancellationToken = default);

    /// <summary>修改指定钢筋的使用状态</summary>
    Task<bool> SetUseStateAsync(KeyValuePair<long, bool> request, CancellationToken cancellationToken);

    /// <summary>根据物资ID获取关联的钢筋参数</summary>
    Task<IEnumerable<RebarPartDetailResponse>> GetRebarPartDetailAsync(List<long> request, CancellationToken cancellationToken = default);

    /// <summary>根据物资ID获取单条关联的钢筋参数</summary>
    Task<RebarPartDetailResponse> GetOnlyRebarPartDetailAsync(long id, CancellationToken cancellationToken = default);

    /// <summary>获取指定范围内已启用的钢筋物料 id</summary>
    Task<IEnumerable<long>> GetEnableMaterialAsync(List<long> request, CancellationToken cancellationToken = default);

    /// <summary>指定物料是否已启用为钢筋</summary>
    Task<bool> GetEnableMaterialAsync(long request, CancellationToken cancellationToken = default);

    /// <summary>获取钢筋定义的类型目录树</summary>
    Task<IEnumerable<MaterialTypeTreeResponse>> GetMaterialTypeTreeAsync(CancellationToken cancellationToken = default);

    /// <summary>查询当前物料是否被启用为钢筋</summary>
    Task<bool> IsAsync(long materialId, CancellationToken cancellationToken = default);

    /// <summary>获取钢筋物资分页列表</summary>
    Task<IPagedList<RebarsItemResponse>> PageAsync(PageRebarsRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取钢筋物资列表</summary>
    Task<IEnumerable<RebarsItemResponse>> GetListAsync(ListRebarsRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条钢筋物资对象实例</summary>
    Task<RebarsResponse> GetAsync(KeyRebarsRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置钢筋物资</summary>
    Task<bool> SetAsync(SetRebarsRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步钢筋物资</summary>
    Task<bool> SyncAsync(SyncRequest<SetRebarsRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除钢筋物资</summary>
    Task<bool> DeleteAsync(KeyRebarsRequest request, CancellationToken cancellationToken = default);
}
