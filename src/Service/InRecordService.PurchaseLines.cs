/*
 * Keeps purchase line statistics and the request lists linked to them in step with inbound
 * (stock-in) records, after goods are checked, stocked in or removed.
 * UpdatePurchaseDeepenStaticsAsync reloads a purchase deepen record and writes the caller's
 * delivery and pass counts onto it. It recomputes its in-stock and refund totals from InRecord and
 * InRecordRefund rows through the SetTotalNumAsync and SetRefundTotalNumAsync overloads, derives
 * the check and in states, saves, and then refreshes the parent batch. The stop-replenish helpers
 * clear the CanReplenish flag and return early when it is already cleared.
 * DeletePurchaseDeepenAsync removes a deepen record with its check-in and in records, then deletes
 * an emptied batch or recomputes it. UpdateApplyList2AlreadyInByInRecordIdAsync sends an inbound
 * record to order-detail or deepen processing, depending on which table its PurchaseDeepenId
 * matches, and then sends messages.
 */
using Furion.DataEncryption;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;
using RenneVik.Authentification;
using RenneVik.Caching;
using RenneVik.CBP.Abstraction;
using RenneVik.CBP.DataEntity;
using RenneVik.CBP.Request.CollaborativeBusiness;
using RenneVik.Core.Attributes;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Labor.Abstraction;
using RenneVik.Message.Abstraction;
using RenneVik.Message.DataType;
using RenneVik.Message.DtoModel;
using RenneVik.Message.Enums;
using RenneVik.Message.Request;
using RenneVik.Project.Abstraction;
using RenneVik.Utils;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Request.Response;
using YitIdHelper = NStandard.YitIdHelper;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 入库记录服务类
/// </summary>
public partial class InRecordService : BaseService, IInRecordService
{
    /// <summary>
    /// 验货后更新 仓库采购深化记录 的实体
    /// </summary>
    /// <param name="purchaseDeepenId"></param>
    /// <param name="deliveryNum"></param>
    /// <param name="passNum"></param>
    /// <param name="replenishNum"></param>
    /// <param name="canRefund"></param>
    /// <param name="canReplenish"></param>
    /// <param name="hasCheckinRecords"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<bool> UpdatePurchaseDeepenStaticsAsync(long purchaseDeepenId,
                                                            decimal deliveryNum,
                                                    decimal passNum,
                                                    decimal replenishNum,
                                                            int? canRefund,
                                                            int? canReplenish,
                                                            bool hasCheckinRecords,
                                                            CancellationToken cancellationToken = default)
    {
        // Repositories are resolved from _provider on each call. _repository is the one that
        // serves InRecord rows.
        var deepenRepository = _provider.GetRequiredService<ISqlSugarRepository<PurchaseDeepen>>();
        var purchaseDeepen = await deepenRepository.GetByIdAsync(purchaseDeepenId, cancellationToken)
            .ConfigureAwait(false);
        // When no record has this id, the method returns false and does not touch the batch.
        if (purchaseDeepen is null)
        {
            return false;
        }

        // Delivery and pass counts replace the stored values rather than adding to them.
        purchaseDeepen.DeliveryNum = deliveryNum;
        purchaseDeepen.PassNum = passNum;
        // This must run before InState is derived below, because that step reads the InTotalNum it
        // assigns.
        await SetTotalNumAsync(purchaseDeepen, cancellationToken);
        // AlreadyIn becomes 1 when at least one non-deleted purchase-type in record exists for
        // this id, and 0 otherwise.
        purchaseDeepen.AlreadyIn = await _repository.IsAnyAsync(it=>it.PurchaseDeepenId==purchaseDeepenId 
            && it.Type == InRecordType.采购入库 && it.IsDelete==0,cancellationToken) == true ? 1 : 0;
        // With check records the state becomes checked, and InState is pending when InTotalNum is
        // zero and partial otherwise. For example, InTotalNum 0 gives 待入库 and 5 gives 部分入库. This
        // method only ever sets one of those two in states.
        if (hasCheckinRecords)
        {
            purchaseDeepen.CheckinState = CheckInStatus.已验货;
            purchaseDeepen.InState = purchaseDeepen.InTotalNum == decimal.Zero ? InStatus.待入库 : InStatus.部分入库;
        }
        else
        {
            // Without check records both states are reset to pending, whatever the in totals are.
            purchaseDeepen.CheckinState = CheckInStatus.待验货;
            purchaseDeepen.InState = InStatus.待入库;
        }
        // The result is computed whether or not check records exist. For example, PassNum 8
        // against RealPurchaseNum 10 gives 不合格, and PassNum 10 gives 合格.
        purchaseDeepen.CheckinResult = purchaseDeepen.PassNum >= purchaseDeepen.RealPurchaseNum ?  CheckInResult.合格 : CheckInResult.不合格;
        // A null argument leaves the stored flag as it is. The same rule applies to canReplenish
        // below.
        if (canRefund != null)
        {
            purchaseDeepen.CanRefund = canRefund.Value;
        }
        // Recomputes RefundTotalNum from the refund rows before the entity is saved.
        await SetRefundTotalNumAsync(purchaseDeepen, cancellationToken);
        if (canReplenish != null)
        {
            purchaseDeepen.CanReplenish = canReplenish.Value;
        }
        // The replenish total is taken directly from the argument, while the in and refund totals
        // are recomputed from rows.
        purchaseDeepen.ReplenishTotalNum = replenishNum;

        //是否需要第二次质检 退货 1-可退货 0-不可
        purchaseDeepen.CanSecondCheckin = purchaseDeepen.CanRefund == 1 ? 1 : 0;
        var result = await deepenRepository.UpdateAsync(purchaseDeepen, cancellationToken)
            .ConfigureAwait(false);
        // The batch is refreshed only after a successful save and only when the record belongs to
        // a batch. The batch update's own result is discarded, so it never changes this method's
        // return value.
        if (result)
        {
            if (purchaseDeepen.PurchaseBatchId.HasValue)
            {
                await UpdatePurchaseBatchStaticsAsync(purchaseDeepen.PurchaseBatchId.Value, cancellationToken)
                    .ConfigureAwait(false);
            }
        }
        return result;
    }

    /// <summary>
    /// 设置已入库总数
    /// </summary>
    /// <param name="purchaseDeepen"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task SetTotalNumAsync(PurchaseOrderDetail purchaseDeepen, CancellationToken cancellationToken = default)
    {
        // InTotalNum sums Num over non-deleted in records of every type, and AlreadyInTotalNum
        // sums only the purchase-type ones. For example, a purchase row of 5 and another-type row
        // of 3 give 8 and 5. This overload matches InRecord.PurchaseDeepenId against an order
        // detail's Id.
        var repository = _provider.GetRequiredService<ISqlSugarRepository<InRecord>>();
        purchaseDeepen.InTotalNum = await repository.AsQueryable()
            .Where(it => it.PurchaseDeepenId == purchaseDeepen.Id && it.IsDelete == 0)
            .SumAsync(it => it.Num)
            .ConfigureAwait(false);

        purchaseDeepen.AlreadyInTotalNum = await repository.AsQueryable()
            .Where(it => it.PurchaseDeepenId == purchaseDeepen.Id && it.Type == InRecordType.采购入库 && it.IsDelete == 0)
            .SumAsync(it => it.Num)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// 设置已入库总数
    /// </summary>
    /// <param name="purchaseDeepen"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task SetTotalNumAsync(PurchaseDeepen purchaseDeepen, CancellationToken cancellationToken = default)
    {
        // Same sums for a PurchaseDeepen entity. Only the fields are assigned, so the caller must
        // save the entity.
        var repository = _provider.GetRequiredService<ISqlSugarRepository<InRecord>>();
        purchaseDeepen.InTotalNum = await repository.AsQueryable()
            .Where(it => it.PurchaseDeepenId == purchaseDeepen.Id && it.IsDelete == 0)
            .SumAsync(it => it.Num)
            .ConfigureAwait(false);

        purchaseDeepen.AlreadyInTotalNum = await repository.AsQueryable()
            .Where(it => it.PurchaseDeepenId == purchaseDeepen.Id && it.Type == InRecordType.采购入库 && it.IsDelete == 0)
            .SumAsync(it => it.Num)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Sums Num over all InRecordRefund rows whose PurchaseDeepenId equals the order detail's Id,
    /// and assigns the total without saving.
    /// </summary>
    private async Task SetRefundTotalNumAsync(PurchaseOrderDetail purchaseDeepen,
                                    CancellationToken cancellationToken = default)
    {
        var repository = _provider.GetRequiredService<ISqlSugarRepository<InRecordRefund>>();
        purchaseDeepen.RefundTotalNum = await repository.AsQueryable()
            .Where(it => it.PurchaseDeepenId == purchaseDeepen.Id)
            .SumAsync(it => it.Num)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Same refund sum for a PurchaseDeepen. UpdatePurchaseDeepenStaticsAsync calls it before
    /// saving.
    /// </summary>
    private async Task SetRefundTotalNumAsync(PurchaseDeepen purchaseDeepen,
                                CancellationToken cancellationToken = default)
    {
        var repository = _provider.GetRequiredService<ISqlSugarRepository<InRecordRefund>>();
        purchaseDeepen.RefundTotalNum = await repository.AsQueryable()
            .Where(it => it.PurchaseDeepenId == purchaseDeepen.Id)
            .SumAsync(it => it.Num)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Returns true without writing when the detail's boolean CanReplenish is already false, so
    /// repeated calls are harmless.
    /// </summary>
    private async Task<bool> StopReplenishOrderDetailAsync(long id, ISqlSugarRepository<PurchaseOrderDetail> repository,
                                                                CancellationToken cancellationToken = default)
    {
        if (await repository.IsAnyAsync(it => it.Id == id && it.CanReplenish == false, cancellationToken)
            .ConfigureAwait(false))
        {
            _logger.LogInformation("采购订单明细 {Id} 已经是拒绝入库状态，无需重复操作", id);
            return true;
        }

        // ExecuteCommandHasChangeAsync is true only when a row changed. An id with no row
        // therefore fails the check above and then changes nothing, which logs an error and
        // returns false.
        var result = await repository.AsUpdateable()
            .SetColumns(it => it.CanReplenish == false)
            .Where(it => it.Id == id)
            .ExecuteCommandHasChangeAsync(cancellationToken)
            .ConfigureAwait(false);
        if (!result)
        {
            _logger.LogError("更新采购订单明细 {Id} 为终止补货状态失败", id);
            return false;
        }

        _logger.LogInformation("采购订单明细 {Id} 已更新为终止补货状态", id);

        return result;
    }

    /// <summary>
    /// Same early return as for order details, except that here the flag is an integer and 0 means
    /// replenishment has stopped.
    /// </summary>
    private async Task<bool> StopReplenishPurchaseDeepenAsync(long id, ISqlSugarRepository<PurchaseDeepen> repository,
                                                                CancellationToken cancellationToken = default)
    {
        if (await repository.IsAnyAsync(it => it.Id == id && it.CanReplenish == 0, cancellationToken)
            .ConfigureAwait(false))
        {
            _logger.LogInformation("采购深化记录 {Id} 已经是终止补货状态，无需重复操作", id);
            return true;
        }

        // Sets the flag to 0 on the matching row. If no row has this id, nothing changes and the
        // method logs an error and returns false.
        var result = await repository.AsUpdateable()
            .SetColumns(it => it.CanReplenish == 0)
            .Where(it => it.Id == id)
            .ExecuteCommandHasChangeAsync(cancellationToken)
            .ConfigureAwait(false);
        if (!result)
        {
            _logger.LogError("更新采购深化记录 {Id} 为终止补货状态失败", id);
            return false;
        }
        _logger.LogInformation("采购深化记录 {Id} 已更新为终止补货状态", id);

        return result;
    }

    private async Task<bool> DeletePurchaseDeepenAsync(long id, ISqlSugarRepository<PurchaseDeepen> repository,
                                                        ISqlSugarRepository<PurchaseBatch> batchRepository,
                                                                CancellationToken cancellationToken = default)
    {
        // Only the batch id is read. A null batch id becomes 0, so nothing is deleted and the
        // method returns false when no positive batch id is found.
        var purchaseBatchId = await repository.AsQueryable().Where(it => it.Id == id)
                                .Select(it => it.PurchaseBatchId)
                                .FirstAsync(cancellationToken)
                                .ConfigureAwait(false) ?? 0L;
        if (purchaseBatchId <= 0)
        {
            _logger.LogError("采购深化记录 {Id} 未关联采购批次", id);
            return false;
        }
        // Deletion order is the deepen row, then its check-in records, then its in records. The
        // check-in deletion's result is not inspected.
        var result = await repository.DeleteByIdAsync(id, cancellationToken).ConfigureAwait(false);
        if (!result)
        {
            _logger.LogError("删除采购深化记录 {Id} 失败", id);
            return false;
        }

        await _provider.GetRequiredService<ISqlSugarRepository<CheckinRecord>>().DeleteAsync(d => d.PurchaseDeepenId == id, cancellationToken)
                .ConfigureAwait(false);
        // _repository removes the InRecord rows for this id. A false result returns false after
        // the deepen and check-in deletions have already run.
        var checkResult = await _repository.DeleteAsync(d => d.PurchaseDeepenId == id, cancellationToken).ConfigureAwait(false);
        if (!checkResult)
        {
            _logger.LogError("删除采购深化对应的物料入库记录 {Id} 失败", id);
            return false;
        }

        // If the batch has no deepen records left, the batch itself is deleted and no statistics
        // are recomputed. For example, deleting one of two records recomputes the batch, while
        // deleting the last record removes the batch.
        if (!await repository.IsAnyAsync(f => f.PurchaseBatchId == purchaseBatchId, cancellationToken)
            .ConfigureAwait(false))
        {
            var isDeleted = await batchRepository.DeleteByIdAsync(purchaseBatchId, cancellationToken)
                .ConfigureAwait(false);
            if (isDeleted)
            {
                _logger.LogInformation("采购深化记录 {Id} 已删除", id);
                return true;
            }
            _logger.LogError("删除采购批次记录 {Id} 失败", purchaseBatchId);
            return false;
        }

        _logger.LogInformation("采购深化记录 {Id} 已删除", id);

        // By this point the deletions are done, so false here means the record is gone but the
        // batch statistics were not refreshed.
        result = await UpdatePurchaseBatchStaticsAsync(purchaseBatchId, cancellationToken)
            .ConfigureAwait(false);
        if (!result)
        {
            _logger.LogWarning("采购深化记录 {Id} 删除成功，但更新统计信息失败", id);
        }

        return result;
    }


    /// <summary>
    /// 更新入库记录基础信息
    /// </summary>
    /// <param name="id">入库记录ID</param>
    /// <param name="batchNo"></param>
    /// <param name="inDate">入库日期</param>
    /// <param name="orderId">采购订单ID</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>是否更新成功</returns>
    private Task<bool> UpdateInRecordBasicInfoAsync(long id, string batchNo,
                                            DateTime inDate, long orderId, CancellationToken cancellationToken)
    {
        // Overwrites four columns and always sets Type to purchase stock-in. It returns false when
        // no row has this id.
        return _repository.AsUpdateable()
            .SetColumns(it => it.InDate == inDate)
            .SetColumns(it => it.Type == InRecordType.采购入库)
            .SetColumns(it => it.BatchNo == batchNo)
            .SetColumns(it => it.OrderId == orderId)
            .Where(it => it.Id == id)
            .ExecuteCommandHasChangeAsync(cancellationToken);
    }

    /// <summary>
    /// 获取跟踪的入库记录实体
    /// </summary>
    /// <param name="id">入库记录ID</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>入库记录实体</returns>
    private Task<InRecord?> GetInRecordWithTrackingAsync(long id, CancellationToken cancellationToken)
    {
        // The result type allows null, so callers must check it before use.
        return _repository.GetByIdAsync(id, cancellationToken);
    }

    /// <summary>
    /// 根据入库记录ID更新对应申请单的已入库状态和数量
    /// </summary>
    /// <param name="record">入库记录实体</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>是否更新成功</returns>
    private async Task<bool> UpdateApplyList2AlreadyInByInRecordIdAsync(InRecord record, CancellationToken cancellationToken = default)
    {
        // Null ids become 0. A zero deepen id matches neither branch below, so the method returns
        // true.
        var purchaseBatchId = record.PurchaseBatchId ?? 0L;
        var purchaseDeepenId = record.PurchaseDeepenId ?? 0L;
        var batchRepository = _provider.GetRequiredService<ISqlSugarRepository<PurchaseBatch>>();
        var deepenRepository = _provider.GetRequiredService<ISqlSugarRepository<PurchaseDeepen>>();
        var orderRepository = _provider.GetRequiredService<ISqlSugarRepository<PurchaseOrder>>();
        var detailRepository = _provider.GetRequiredService<ISqlSugarRepository<PurchaseOrderDetail>>();
        var applyRepository = _provider.GetRequiredService<ISqlSugarRepository<ApplyList>>();
        var messageService = _provider.GetRequiredService<IMessageService>();
        var result = false;
        try
        {

            // The order-detail lookup comes first. If an order detail and a deepen record share
            // this id, the order-detail branch wins.
            if (purchaseDeepenId > 0 && await detailRepository.IsAnyAsync(it => it.Id == purchaseDeepenId, cancellationToken))
            {
                result = await ProcessOrderDetailInAsync(detailRepository, applyRepository, purchaseDeepenId, cancellationToken);
                if (!result)
                {
                    return false;
                }
                // Request ids come from PurchaseDeepenOrder link rows for this order detail, and
                // only positive ones are kept.
                var applyIds = await _provider.GetRequiredService<ISqlSugarRepository<PurchaseDeepenOrder>>().AsQueryable()
                                    .Where(it => it.OrderDetailId == purchaseDeepenId && it.ApplyId > 0)
                                        .Select(it => it.ApplyId)
                                            .ToListAsync(cancellationToken);
                if (applyIds.HasVal())
                {
                    // Removing duplicates means each request id appears once in the message
                    // request.
                    applyIds = [.. applyIds.Distinct()];
                    // The send call does not change result, which stays as
                    // ProcessOrderDetailInAsync returned it.
                    await messageService.SendPurchaseOrderStockInToTakerAsync(new SendMessageRequest { 
                        Ids = applyIds,
                        ProjectId = record.ProjectId
                    }, cancellationToken).
                    ConfigureAwait(false);
                }
            }
            else if (purchaseDeepenId > 0 && await deepenRepository.IsAnyAsync(it => it.Id == purchaseDeepenId, cancellationToken))
            {
                // The processing runs before any message is sent. A failure here returns false
                // without messaging.
                result = await ProcessPurchaseDeepenInAsync(batchRepository, deepenRepository,
                applyRepository, purchaseBatchId, purchaseDeepenId, cancellationToken);
                if (!result)
                {
                    return false;
                }
                // A message is sent only when the record carries a positive ApplyListId, and a
                // null InSource defaults to 请购. A failed send returns false even though the
                // processing above has already run.
                if (record.ApplyListId.GetValueOrDefault() > 0)
                {
                    result = await messageService.SendAsync(new SendInRecordMessageRequest { 
                        ApplyId = record.ApplyListId.GetValueOrDefault(),
                        ProjectId = record.ProjectId,
                        InSource = record.InSource.GetValueOrDefault(GoodsSource.请购)
                    }, cancellationToken);
                    if (!result)
                    {
                        return false;
                    }
                }
            }
            else
            {
                // A record that matches neither table has nothing to update and counts as success.
                return true;
            }

            if (result)
            {
                _logger.LogInformation("成功更新入库记录ID={InRecordId}的关联申请单状态", record.Id);
            }
        }
        catch (Exception ex)
        {
            // Any exception, including cancellation, is logged and turned into false instead of
            // being rethrown.
            _logger.LogError(ex, "更新入库记录ID={InRecordId}关联申请单状态时发生异常", record.Id);
            result = false;
        }
        return result;
    }
}
