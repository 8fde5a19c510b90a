using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 验收记录服务接口
/// </summary>
public interface ICheckinRecordService : IDynamicApiController, ITransient
{
    /// <summary>获取验收记录分页列表</summary>
    Task<IPagedList<CheckinRecordItemResponse>> PageAsync(PageCheckinRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>分页获取验收流水</summary>
    Task<CheckinRecordPageSummaryVoResponse> GetPageAsync(CheckinPageParamRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取验收记录列表</summary>
    Task<IEnumerable<CheckinRecordItemResponse>> GetListAsync(ListCheckinRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条验收记录对象实例</summary>
    Task<CheckinRecordResponse> GetAsync(KeyCheckinRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置验收记录</summary>
    Task<bool> SetAsync(SetCheckinRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步验收记录</summary>
    Task<bool> SyncAsync(SyncRequest<SetCheckinRecordRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除验收记录</summary>
    Task<bool> DeleteAsync(KeyCheckinRecordRequest request, CancellationToken cancellationToken = default);
}
