using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 盘点记录服务接口
/// </summary>
public interface ICheckRecordService : IDynamicApiController, ITransient
{
    /// <summary>批量新增盘点</summary>
    Task<bool> BatchAddCheckRecordAsync(IEnumerable<AddCheckRecordRequest> request, CancellationToken cancellationToken = default);

    /// <summary>新增盘点</summary>
    Task<bool> AddCheckRecordAsync(AddCheckRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>分页获取盘点流水记录</summary>
    Task<IPagedList<CheckRecordVoResponse>> GetPagedListAsync(CheckRecordQueryRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取盘点记录列表</summary>
    Task<IEnumerable<CheckRecordItemResponse>> GetListAsync(ListCheckRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取盘点记录分页列表</summary>
    Task<IPagedList<CheckRecordItemResponse>> PageAsync(PageCheckRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条盘点记录</summary>
    Task<CheckRecordResponse> GetAsync(KeyCheckRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>新增/编辑盘点记录</summary>
    Task<bool> SetAsync(SetCheckRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步盘点记录</summary>
    Task<bool> SyncAsync(SyncRequest<SetCheckRecordRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除盘点记录</summary>
    Task<bool> DeleteAsync(KeyCheckRecordRequest request, CancellationToken cancellationToken = default);
}
