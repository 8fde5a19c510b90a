/*
 * Handles two warehouse in-record operations: guarded deletion keyed by a purchase-detail id, and
 * an Excel export of stock-in value. Deletion runs its checks in order and passes work to
 * DeletePurchaseDeepenAsync only when a matching purchase-detail row exists. Export joins records
 * to material names and types, applies optional filters, then sorts and returns the rows as a
 * file.
 */
using Furion.FriendlyException;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SqlSugar;
using System.Threading;
using System.Threading.Tasks;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

public partial class InRecordService : BaseService, IInRecordService
{
    /// <summary>
    /// 删除
    /// </summary>
    public async Task<bool> DeleteInRecordIn(long id, CancellationToken cancellationToken)
    {
        // Non-positive ids fail before any database query.
        if (id <= 0)
            throw Oops.Oh(ErrorCode.D3001);
        // The id is matched against PurchaseDeepenId, not the record's own Id, and this check runs
        // first, so a record that is both formally stored and purchase-sourced gets this message.
        if (await _repository.IsAnyAsync(it => it.PurchaseDeepenId == id && it.Type == InRecordType.入库,
                cancellationToken))
            throw Oops.Oh("该明细记录已正式入库，无法删除");
        if (await _repository.IsAnyAsync(it => it.PurchaseDeepenId == id && it.InSource == GoodsSource.采购商品,
                cancellationToken))
            throw Oops.Oh("采购订单明细，无法删除");
        //采购订单业务
        var purchaseDeepenRepository = _provider.GetRequiredService<ISqlSugarRepository<PurchaseDeepen>>();
        // Both repositories are resolved from the provider on each call and passed on, so the
        // helper works with these same instances.
        var purchaseBatchRepository = _provider.GetRequiredService<ISqlSugarRepository<PurchaseBatch>>();


        // Only an existing purchase-detail row with this id continues; every other id falls
        // through to the warning and the not-found error.
        if (await purchaseDeepenRepository.IsAnyAsync(it => it.Id == id, cancellationToken))
            return await DeletePurchaseDeepenAsync(id, purchaseDeepenRepository, purchaseBatchRepository,
                cancellationToken); // 处理采购订单相关业务
        _logger.LogWarning("删除操作失败，未找到ID为 {Id} 的记录", id);
        throw Oops.Oh(ErrorCode.D1002);
    }

    /// <summary>
    /// 导出库存价值明细
    /// </summary>
    public async Task<FileResult> ExportInventoryValueDetailDataAsync(InventoryValueDetailRequest request,
        CancellationToken cancellationToken)
    {
        // Optional filters apply only when set: a type id above zero, a month, or a non-empty
        // keyword. The month filter compares InDate formatted as yyyyMM, so any day in the
        // requested month matches. TotalValue is Num times SinglePrice, e.g. 4 units at 2.5 give
        // 10.
        var list =
            await _repository.AsQueryable().InnerJoin<MaterialNameList>((r, m) => m.Id == r.MaterialNameListId)
                    .InnerJoin<MaterialType>((r, m, t) => t.Id == m.MaterialTypeId)
                    .Where((r) => r.IsDelete == 0 && r.Type == InRecordType.入库)
                    .WhereIF(request.MaterialTypeId > 0, (r, m) => m.MaterialTypeId == request.MaterialTypeId)
                    .WhereIF(request.FilterMonth.HasValue,
                        (r) => r.InDate.ToString("yyyyMM") == request.FilterMonth.Value.ToString("yyyyMM"))
                    .WhereIF(!request.KeyWord.IsEmpty(), (r, m) => m.Name.Contains(request.KeyWord))
                    .Select((r, m, t) => new InventoryValueDetailResponse()
                    {
                        Id = r.Id,
                        Name = m.Name,
                        MaterialType = t.Name,
                        Time = r.InDate,
                        Num = r.Num,
                        Unit = m.UnitName,
                        TotalValue = r.Num * r.SinglePrice.Value
                    })
                    .OrderBuilder(request)
                    .ToListAsync(cancellationToken)
            ;
        return Excel(list, sheetName: "");
    }
}
