using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 库位服务接口
/// </summary>
public interface ILocationService : IDynamicApiController, ITransient
{
    /// <summary>读取物料位置并设置</summary>
    Task SetLocationValueAsync<TResult, TItem>(IEnumerable<TItem> items, Func<IEnumerable<LocationItem>, TResult> setFunc, CancellationToken cancellationToken = default)
        where TItem : ILocationDesc<TResult>;

    /// <summary>获取库位完整名称</summary>
    Task<List<ValueText<long, List<LocationItem>>>> GetLocationDescAsync(List<ValueText<long, List<LocationItem>>> request, CancellationToken cancellationToken = default);

    /// <summary>获取库位分页列表</summary>
    Task<IPagedList<LocationItemResponse>> PageAsync(PageLocationRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取库位列表</summary>
    Task<IEnumerable<LocationItemResponse>> GetListAsync(ListLocationRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取仓库位置树形结构</summary>
    Task<IEnumerable<LocationTreeVoResponse>> GetLocationTreeAsync(bool? state = null, CancellationToken cancellationToken = default);

    /// <summary>app 盘点：获取仓位物料统计结构</summary>
    Task<IEnumerable<LocationTreeStatVoResponse>> GetLocationStatTreeAsync(bool? state = null, CancellationToken cancellationToken = default);

    /// <summary>新增仓位（Key 为父级 id，Value 为名称）</summary>
    Task<bool> AddAsync(KeyValuePair<long, string> request, CancellationToken cancellationToken = default);

    /// <summary>设置仓位启用/禁用状态</summary>
    Task<bool> SetStateAsync(KeyValuePair<long, bool> request, CancellationToken cancellationToken = default);

    /// <summary>移动仓库</summary>
    Task<bool> MoveAsync(KeyValuePair<long, long> request, CancellationToken cancellationToken = default);

    /// <summary>获取单条库位对象实例</summary>
    Task<LocationResponse> GetAsync(KeyLocationRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置库位</summary>
    Task<bool> SetAsync(SetLocationRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步库位</summary>
    Task<bool> SyncAsync(SyncRequest<SetLocationRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除库位</summary>
    Task<bool> DeleteAsync(KeyLocationRequest request, CancellationToken cancellationToken = default);
}
