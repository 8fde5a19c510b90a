using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 还库记录服务接口
/// </summary>
public interface IBorrowRecordBackService : IDynamicApiController, ITransient
{
    /// <summary>获取还库记录分页列表</summary>
    Task<IPagedList<BorrowRecordBackItemResponse>> PageAsync(PageBorrowRecordBackRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取还库记录列表</summary>
    Task<IEnumerable<BorrowRecordBackItemResponse>> GetListAsync(ListBorrowRecordBackRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条还库记录</summary>
    Task<BorrowRecordBackResponse> GetAsync(KeyBorrowRecordBackRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置还库记录</summary>
    Task<bool> SetAsync(SetBorrowRecordBackRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步还库记录</summary>
    Task<bool> SyncAsync(SyncRequest<SetBorrowRecordBackRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除还库记录</summary>
    Task<bool> DeleteAsync(KeyBorrowRecordBackRequest request, CancellationToken cancellationToken = default);
}
