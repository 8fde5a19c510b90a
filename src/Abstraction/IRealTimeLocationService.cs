using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 物资仓储存储服务接口
/// </summary>
public interface IRealTimeLocationService : IDynamicApiController, ITransient
{
    /// <summary>合并位置信息（isAdd 为 true 时累加，否则扣减）</summary>
    Task<bool> SetCombineLocationAsync(long materialId, string materialInfo, List<LocationItem> newLocation, bool isAdd, CancellationToken cancellationToken = default);

    /// <summary>移动指定物料的仓储</summary>
    Task<bool> MoveByMaterialAsync(MoveInventoryDataRequest request, CancellationToken cancellationToken = default);

    /// <summary>移动仓位：源仓位（Key）的库存全部移到目标仓位（Value）</summary>
    Task<bool> MoveByLocationAsync(KeyValuePair<long, long> request, CancellationToken cancellationToken = default);

    /// <summary>获取物资仓储存储分页列表</summary>
    Task<IPagedList<RealTimeLocationItemResponse>> PageAsync(PageRealTimeLocationRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取物资仓储存储列表</summary>
    Task<IEnumerable<RealTimeLocationItemResponse>> GetListAsync(ListRealTimeLocationRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条物资仓储存储对象实例</summary>
    Task<RealTimeLocationResponse> GetAsync(KeyRealTimeLocationRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置物资仓储存储</summary>
    Task<bool> SetAsync(SetRealTimeLocationRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步物资仓储存储</summary>
    Task<bool> SyncAsync(SyncRequest<SetRealTimeLocationRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除物资仓储存储</summary>
    Task<bool> DeleteAsync(KeyRealTimeLocationRequest request, CancellationToken cancellationToken = default);
}
