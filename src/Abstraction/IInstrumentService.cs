using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 工器具物资服务接口
/// </summary>
public interface IInstrumentService : IDynamicApiController, ITransient
{
    /// <summary>设置启用/禁用操作</summary>
    Task<bool> SetEnableAsync(KeyValuePair<long, bool> request, CancellationToken cancellationToken = default);

    /// <summary>分页获取工器具物资列表（含物料信息）</summary>
    Task<IPagedList<InstrumentPageResponse>> GetPageAsync(MaterialNameParamRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取工器具物资分页列表</summary>
    Task<IPagedList<InstrumentItemResponse>> PageAsync(PageInstrumentRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取工器具物资列表</summary>
    Task<IEnumerable<InstrumentItemResponse>> GetListAsync(ListInstrumentRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条工器具物资对象实例</summary>
    Task<InstrumentResponse> GetAsync(KeyInstrumentRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置工器具物资</summary>
    Task<bool> SetAsync(SetInstrumentRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步工器具物资</summary>
    Task<bool> SyncAsync(SyncRequest<SetInstrumentRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除工器具物资</summary>
    Task<bool> DeleteAsync(KeyInstrumentRequest request, CancellationToken cancellationToken = default);
}
