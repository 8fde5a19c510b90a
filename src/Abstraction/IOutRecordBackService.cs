using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 退库记录服务接口
/// </summary>
public interface IOutRecordBackService : IDynamicApiController, ITransient
{
    /// <summary>新增退库</summary>
    Task<bool> AddBackAsync(OutRecordBackAddRequest request, CancellationToken cancellationToken = default);

    /// <summary>根据申领人员进行退库</summary>
    Task<bool> AddBackByApplyUserAsync(OutRecordBackByApplyUserAddRequest request, CancellationToken cancellationToken = default);

    /// <summary>分页获取退库流水</summary>
    Task<IPagedList<OutBackListVoResponse>> GetPagedListAsync(OutRecordBackPageRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取退库记录分页列表</summary>
    Task<IPagedList<OutRecordBackItemResponse>> PageAsync(PageOutRecordBackRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取退库记录列表</summary>
    Task<IEnumerable<OutRecordBackItemResponse>> GetListAsync(ListOutRecordBackRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条退库记录</summary>
    Task<OutRecordBackResponse> GetAsync(KeyOutRecordBackRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置退库记录</summary>
    Task<bool> SetAsync(SetOutRecordBackRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步退库记录</summary>
    Task<bool> SyncAsync(SyncRequest<SetOutRecordBackRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除退库记录</summary>
    Task<bool> DeleteAsync(KeyOutRecordBackRequest request, CancellationToken cancellationToken = default);
}
