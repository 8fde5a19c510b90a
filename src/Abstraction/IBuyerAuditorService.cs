using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 采购审核人员服务接口
/// </summary>
public interface IBuyerAuditorService : IDynamicApiController, ITransient
{
    /// <summary>获取采购审核人员分页列表</summary>
    Task<IPagedList<BuyerAuditorItemResponse>> PageAsync(PageBuyerAuditorRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取采购审核人员列表</summary>
    Task<IEnumerable<BuyerAuditorItemResponse>> GetListAsync(ListBuyerAuditorRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条采购审核人员</summary>
    Task<BuyerAuditorResponse> GetAsync(KeyBuyerAuditorRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置采购审核人员（新增或编辑）</summary>
    Task<bool> SetAsync(SetBuyerAuditorRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步采购审核人员</summary>
    Task<bool> SyncAsync(SyncRequest<SetBuyerAuditorRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除采购审核人员</summary>
    Task<bool> DeleteAsync(KeyBuyerAuditorRequest request, CancellationToken cancellationToken = default);
}
