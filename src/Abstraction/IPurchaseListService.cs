using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 采购清单服务接口
/// </summary>
public interface IPurchaseListService : IDynamicApiController, ITransient
{
    /// <summary>获取采购清单分页列表</summary>
    Task<IPagedList<PurchaseListItemResponse>> PageAsync(PagePurchaseListRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取采购清单列表</summary>
    Task<IEnumerable<PurchaseListItemResponse>> GetListAsync(ListPurchaseListRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条采购清单</summary>
    Task<PurchaseListResponse> GetAsync(KeyPurchaseListRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置采购清单（新增或编辑）</summary>
    Task<bool> SetAsync(SetPurchaseListRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步采购清单</summary>
    Task<bool> SyncAsync(SyncRequest<SetPurchaseListRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除采购清单</summary>
    Task<bool> DeleteAsync(KeyPurchaseListRequest request, CancellationToken cancellationToken = default);
}
