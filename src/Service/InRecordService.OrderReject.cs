/*
 * Marks a purchase order detail as rejected at inbound and preloads purchase quantities into
 * caller-owned caches. PreloadPurchaseDeepenCacheAsync fills two dictionaries passed in by the
 * caller; which table it reads depends on the goods source. RejectInboundAsync runs three steps in
 * order within one unit of work: it sets the detail's status, inserts a rejected check-in record,
 * then refreshes statistics through UpdatePurchaseDeepenStaticsAsync. It stops with false at the
 * first failing write.
 */
using Furion.DatabaseAccessor;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using SqlSugar;
using RenneVik.Abstractions;
using RenneVik.CBP.Abstraction.Attributes;
using RenneVik.CBP.Abstraction.Authentification;
using RenneVik.Core;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Labor.Abstraction;
using RenneVik.Localization.Resources;
using RenneVik.Warehouse.Abstraction;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Model;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 入库记录服务类
/// </summary>
public partial class InRecordService : BaseService, IInRecordService, IDynamicApiController, ITransient
{
    /// <summary>
    /// 预加载采购深化数量及对象缓存
    /// </summary>
    /// <param name="purchaseDeepenIds"></param>
    /// <param name="inSource"></param>
    /// <param name="orderDetailRepository"></param>
    /// <param name="deepenRepository"></param>
    /// <param name="purchaseDeepenCache"></param>
    /// <param name="purchaseDeepenObjects"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private static async Task PreloadPurchaseDeepenCacheAsync(List<long> purchaseDeepenIds, GoodsSource inSource,
        ISqlSugarRepository<PurchaseOrderDetail> orderDetailRepository, ISqlSugarRepository<PurchaseDeepen> deepenRepository,
        Dictionary<long, (bool, decimal)> purchaseDeepenCache, Dictionary<long, PurchaseDeepen> purchaseDeepenObjects,
        CancellationToken cancellationToken = default)
    {
        // With no ids, both dictionaries are left untouched and no query runs.
        if (purchaseDeepenIds.Count == 0)
        {
            return;
        }

        // For ReceiptAndWarehouse, the ids are read as purchase order detail ids. Only the
        // quantity cache is filled, and the object dictionary gets nothing.
        if (Equals(inSource, GoodsSource.ReceiptAndWarehouse))
        {
            var fromOrderDetailRecords = await orderDetailRepository.AsQueryable()
                .Where(it => purchaseDeepenIds.Contains(it.Id)).Select(it => new
                    { it.Id, it.PurchaseNum })
                .ToListAsync(cancellationToken);

            foreach (var value in fromOrderDetailRecords)
            {
                // Indexer assignment overwrites any existing entry, so repeated ids or repeated
                // calls keep the latest value. Ids with no matching row get no entry at all.
                purchaseDeepenCache[value.Id] = (true, value.PurchaseNum);
            }

            return;
        }

        // For every other source, the ids are PurchaseDeepen ids. The actual purchased quantity is
        // preferred over the planned one.
        var fromDeepenRecords = await deepenRepository.AsQueryable().Where(it => purchaseDeepenIds.Contains(it.Id))
            .Select(it => new
            {
                it.Id
                , it.RealPurchaseNum, it.PurchaseNum
            }).ToListAsync(cancellationToken);
        foreach (var value in fromDeepenRecords)
        {
            // If RealPurchaseNum is 48 and PurchaseNum is 50, the cache stores (true, 48). If
            // RealPurchaseNum is null, it stores (true, 50).
            purchaseDeepenCache[value.Id] = (true,
                value.RealPurchaseNum ?? value.PurchaseNum);
            // Each row triggers a separate fetch of the full entity, so n ids cost one projection
            // query plus n lookups.
            var purchaseDeepen = await deepenRepository.GetByIdAsync(value.Id, cancellationToken);
            if (purchaseDeepen != null)
            {
                purchaseDeepenObjects[value.Id] = purchaseDeepen;
            }
        }
    }

    /// <summary>
    /// 拒绝入库并更新状态
    /// 状态更新 + 创建拒收记录 + 更新统计信息
    /// </summary>
    [UnitOfWork]
    public async Task<bool> RejectInboundAsync(long id, [FromServices] ISqlSugarRepository<PurchaseOrderDetail> repository,
        [FromServices] ISqlSugarRepository<CheckinRecord> checkinRepository, CancellationToken cancellationToken = default)
    {
        // The left join pulls the order number and provider from the parent order for the check-in
        // record built below.
        var detail = await repository.AsQueryable()
            .LeftJoin<PurchaseOrder>((it, po) => po.Id == it.OrderId)
            .Where((it, po) => it.Id == id)
            .Select((it, po) => new
            {
                it.Id, it.Status, po.OrderNo, it.MaterialId, it.PurchaseUnitPrice, po.ProviderId, it.PurchaseNum
            })
            .FirstAsync(cancellationToken);

        // A missing detail is logged and reported as false. Nothing is written.
        if (detail == null)
        {
            _logger.LogError("采购订单明细 {Id} 不存在", id);
            return false;
        }

        // Rejecting an already rejected detail writes nothing and reports success, so repeated
        // calls are idempotent.
        if (detail.Status == ApplyStatus.Rejected)
        {
            _logger.LogInformation("采购订单明细 {Id} 已经是拒绝入库状态，无需重复操作", id);
            return true;
        }

        // The status is written before the check-in record; if the insert below fails the unit of
        // work rolls the status back, so a retry creates the record instead of taking the early return.
        var updatedRows = await repository.AsUpdateable()
            .SetColumns(it => it.Status == ApplyStatus.Rejected)
            .Where(it => it.Id == id)
            .ExecuteCommandAsync(cancellationToken);

        // Zero affected rows means the detail could not be updated. The method stops before any
        // check-in record is created.
        if (updatedRows <= 0)
        {
            _logger.LogError("更新采购订单明细 {Id} 为拒绝入库状态失败", id);
            return false;
        }

        _logger.LogInformation("采购订单明细 {Id} 已更新为拒绝入库状态", id);

        // PurchaseDeepenId holds the order detail id, matching how the ReceiptAndWarehouse branch
        // of the preload reads ids. The ordered quantity goes into RealPurchaseNum, while the
        // delivered and passed counts stay at 0. LocationDesc is an empty JSON array rather than
        // an empty string.
        var record = new CheckinRecord
        {
            PurchaseDeepenId = detail.Id,
            InSource = GoodsSource.ReceiptAndWarehouse,
            PurchaseBatchNo = detail.OrderNo,
            MaterialNameListId = detail.MaterialId,
            SinglePrice = detail.PurchaseUnitPrice,
            ProviderId = detail.ProviderId,
            PlateNo = string.Empty,
            No = string.Empty,
            SeaTransportationBatchNo = string.Empty,
            PurchaseCode = detail.OrderNo,
            RealPurchaseNum = detail.PurchaseNum,
            DeliveryNum = 0,
            PassNum = 0,
            CanRefund = 0,
            CanReplenish = 0,
            SizeMatch = 0,
            LocationDesc = "[]",
            AppearanceDesc = string.Empty,
            MaterialPhotoUrl = string.Empty,
            NoPhotoUrl = string.Empty,
            CheckinPhotoUrl = string.Empty,
            OtherPhotoUrl = string.Empty,
            CheckinResult = CheckInResult.Rejected
        };

        // A failed insert returns false after the status write. Whether that write persists is
        // left to the unit of work.
        if (!await checkinRepository.InsertAsync(record, cancellationToken))
        {
            _logger.LogError("插入采购订单明细 {Id} 的拒收验收记录失败", id);
            return false;
        }

        // Statistics are recalculated for this detail under the ReceiptAndWarehouse source,
        // passing null for both optional values.
        var statusUpdated = await UpdatePurchaseDeepenStaticsAsync(GoodsSource.ReceiptAndWarehouse, id, null, null, cancellationToken: cancellationToken);
        if (!statusUpdated)
        {
            _logger.LogWarning("采购订单明细 {Id} 拒绝入库成功，但更新统计信息失败", id);
        }

        // The caller receives false when only the statistics step fails, even though the warning
        // logs the rejection itself as done.
        return statusUpdated;
    }
}
