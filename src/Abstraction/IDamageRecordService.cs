using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 废旧物资流水服务接口
/// </summary>
public interface IDamageRecordService : IDynamicApiController, ITransient
{
    /// <summary>获取废旧物资流水分页列表</summary>
    Task<IPagedList<DamageRecordItemResponse>> PageAsync(PageDamageRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取废旧物资流水列表</summary>
    Task<IEnumerable<DamageRecordItemResponse>> GetListAsync(ListDamageRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条废旧物资流水</summary>
    Task<DamageRecordResponse> GetAsync(KeyDamageRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>新增/编辑废旧物资流水</summary>
    Task<bool> SetAsync(SetDamageRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步废旧物资流水</summary>
    Task<bool> SyncAsync(SyncRequest<SetDamageRecordRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除废旧物资流水</summary>
    Task<bool> DeleteAsync(KeyDamageRecordRequest request, CancellationToken cancellationToken = default);

    /// <summary>新增废旧物资</summary>
    Task<bool> AddDamageRecordAsync(DamageRecordAddRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取废旧价值明细</summary>
    Task<IPagedList<InventoryValueDetailResponse>> GetDetailItemsAsync(InventoryValueDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>导出废旧价值明细</summary>
    Task<Microsoft.AspNetCore.Mvc.FileResult> ExportDetailItemsAsync(InventoryValueDetailRequest request, CancellationToken cancellationToken = default);

    /// <summary>分页获取废旧流水</summary>
    Task<IPagedList<DamageRecordVoResponse>> GetPagedListAsync(DamageRecordQueryRequest request, CancellationToken cancellationToken = default);

    /// <summary>确认废旧物资</summary>
    Task<bool> VerifyDamageRecordAsync(MaterialListUpdatePhotoRequest request, CancellationToken cancellationToken = default);

    /// <summary>撤销废旧物资</summary>
    Task<bool> RepealDamageRecordAsync(KeyDamageRecordRequest request, CancellationToken cancellationToken = default);
}
