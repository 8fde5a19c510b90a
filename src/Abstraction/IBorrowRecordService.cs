using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 借用记录服务接口
/// </summary>
public interface IBorrowRecordService : IDynamicApiController, ITransient
{
    /// <summary>获取借用记录分页列表</summary>
    Task<IPagedList<BorrowRecordItemResponse>> PageAsync(PageBorrowRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取借用记录列表</summary>
    Task<IEnumerable<BorrowRecordItemResponse>> GetListAsync(ListBorrowRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条借用记录</summary>
    Task<BorrowRecordResponse> GetAsync(KeyBorrowRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置借用记录</summary>
    Task<bool> SetAsync(SetBorrowRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步借用记录</summary>
    Task<bool> SyncAsync(SyncRequest<SetBorrowRecordRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除借用记录</summary>
    Task<bool> DeleteAsync(KeyBorrowRecordRequest request, CancellationToken cancellationToken = default);
}
