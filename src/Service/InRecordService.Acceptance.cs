/*
 * Records acceptance (checkin) results and turns them into inbound stock records for purchase
 * details. ProcessCheckinLogicAsync picks one of three paths. With a detail id, a record whose
 * RealPurchaseNum equals the stored quantity replaces the detail's earlier checkins and
 * soft-deletes its live 采购 in-records; a differing quantity is appended as a second checkin.
 * Without a detail id, the outer-system path inserts the record, finds or creates a batch, creates
 * a PurchaseDeepen and links the record to it. AddInRecordAsync then writes the in-record and
 * pushes quantity into real-time stock, and UpdatePurchaseDeepenStaticsAsync rebuilds a detail's
 * totals from all of its checkin records.
 */
using Furion.DynamicApiController;
using Mapster;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using NStandard;
using System.ComponentModel.DataAnnotations;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Service.Attributes;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Generic;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Strategy;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 入库记录服务类
/// </summary>
public partial class InRecordService : BaseService, IInRecordService
{
    /// <summary>
    /// 处理验收逻辑
    /// </summary>
    /// <param name="record">验收记录</param>
    /// <param name="purchaseDeepenId">采购订单详情ID</param>
    /// <param name="purchaseBatchId">批次ID</param>
    /// <param name="inSource">来源</param>
    /// <param name="checkinRecordRepository">验收记录仓库</param>
    /// <param name="deepenRepository">采购订单详情仓库</param>
    /// <param name="orderDetailRepository">订单详情仓库</param>
    /// <param name="purchaseBatchRepository">采购批次仓库</param>
    /// <param name="purchaseDeepenCache">采购订单详情缓存</param>
    /// <param name="purchaseDeepenObjects">采购明细对象缓存</param>
    /// <param name="purchaseBatchCache">采购批次缓存</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>处理结果元组：(是否成功, 是否需要更新统计, 采购批次对象, 采购批次明细对象)</returns>
    async Task<(bool Success, bool NeedStatsUpdate, PurchaseBatch PurchaseBatch, DataEntity.PurchaseDeepen PurchaseDeepen)> ProcessCheckinLogicAsync(
        CheckinRecord record,
        long purchaseDeepenId,
        long purchaseBatchId,
        GoodsSource inSource,
        ISqlSugarRepository<CheckinRecord> checkinRecordRepository,
        ISqlSugarRepository<PurchaseDeepen> deepenRepository,
        ISqlSugarRepository<PurchaseOrderDetail> orderDetailRepository,
        ISqlSugarRepository<PurchaseBatch> purchaseBatchRepository,
        Dictionary<long, (bool IsSystemInternal, decimal RealPurchaseNum)> purchaseDeepenCache,
        Dictionary<long, PurchaseDeepen> purchaseDeepenObjects,
        Dictionary<long, PurchaseBatch> purchaseBatchCache,
        CancellationToken cancellationToken = default)
    {
        // A positive id means the record belongs to an existing detail. Zero or a negative value
        // takes the outer-system path, which creates the detail itself.
        if (purchaseDeepenId > 0)
        {
            // The dictionary is only read here and never filled, so on a miss the quantity comes
            // from the database and is not stored back for later records.
            if (!purchaseDeepenCache.TryGetValue(purchaseDeepenId, out var cacheInfo))
            {
                var realPurchaseNum = await GetRealPurchaseNumAsync(purchaseDeepenId, inSource, deepenRepository, orderDetailRepository, cancellationToken).ConfigureAwait(false);
                // The match is exact. With a stored quantity of 100, a record carrying 100 is
                // handled as a first checkin that replaces earlier ones, while a record carrying
                // 60 is appended as a replenishment checkin.
                return record.RealPurchaseNum == realPurchaseNum
                    ? await HandleSystemInternalCheckinAsync(record, purchaseDeepenId, realPurchaseNum, checkinRecordRepository, cancellationToken).ConfigureAwait(false)
                    : await HandleReplenishmentCheckinAsync(record, checkinRecordRepository, cancellationToken).ConfigureAwait(false);
            }
            else
            {
                // This is the same comparison against the cached quantity; the cached
                // IsSystemInternal flag is not consulted.
                return record.RealPurchaseNum == cacheInfo.RealPurchaseNum
                    ? await HandleSystemInternalCheckinAsync(record, purchaseDeepenId, cacheInfo.RealPurchaseNum, checkinRecordRepository, cancellationToken).ConfigureAwait(false)
                    : await HandleReplenishmentCheckinAsync(record, checkinRecordRepository, cancellationToken).ConfigureAwait(false);
            }
        }
        else
        {
            // purchaseBatchId may be zero here, in which case the batch is located by the record's
            // batch number and source instead.
            return await HandleOuterSystemCheckinAsync(record, purchaseBatchId, purchaseBatchRepository, deepenRepository, checkinRecordRepository, purchaseDeepenObjects, purchaseBatchCache, cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// 获取实际采购数量
    /// </summary>
    /// <param name="purchaseDeepenId">明细ID</param>
    /// <param name="inSource">来源</param>
    /// <param name="deepenRepository">采购明细仓库</param>
    /// <param name="orderDetailRepository">订单明细仓库</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>实际采购数量</returns>
    private async Task<decimal> GetRealPurchaseNumAsync(long purchaseDeepenId, GoodsSource inSource, ISqlSugarRepository<PurchaseDeepen> deepenRepository, ISqlSugarRepository<PurchaseOrderDetail> orderDetailRepository, CancellationToken cancellationToken = default)
    {
        var realPurchaseNum = 0m;
        // For InnerPurchaseOrder the id refers to a PurchaseOrderDetail row; for any other source
        // it refers to a PurchaseDeepen row.
        if (inSource == GoodsSource.InnerPurchaseOrder)
        {
            realPurchaseNum = await orderDetailRepository.AsQueryable().Where(it => it.Id == purchaseDeepenId).Select(it => it.PurchaseNum).FirstAsync(cancellationToken).ConfigureAwait(false);
        }
        else
        {
            // A null RealPurchaseNum falls back to PurchaseNum, so a row with null and 80 yields
            // 80.
            realPurchaseNum = await deepenRepository.AsQueryable().Where(it => it.Id == purchaseDeepenId).Select(it => it.RealPurchaseNum ?? it.PurchaseNum).FirstAsync(cancellationToken).ConfigureAwait(false);
        }
        return realPurchaseNum;
    }

    #region 私有方法 - Checkin按类型处理方法

    /// <summary>
    /// 处理系统内验收
    /// </summary>
    /// <param name="record">验收记录</param>
    /// <param name="purchaseDeepenId">采购订单详情ID</param>
    /// <param name="realPurchaseNum">实际采购数量</param>
    /// <param name="checkinRecordRepository">验收记录仓库</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>处理结果</returns>
    private async Task<(bool Success, bool NeedStatsUpdate, PurchaseBatch PurchaseBatch, DataEntity.PurchaseDeepen PurchaseDeepen)> HandleSystemInternalCheckinAsync(
        CheckinRecord record,
        long purchaseDeepenId,
        decimal realPurchaseNum,
        ISqlSugarRepository<CheckinRecord> checkinRecordRepository,
        CancellationToken cancellationToken = default)
    {
        // 先删除该明细ID以前存在的验收记录
        if (await checkinRecordRepository.IsAnyAsync(it => it.PurchaseDeepenId == purchaseDeepenId, cancellationToken))
        {
            // Every earlier checkin of the detail is removed, so the record inserted below becomes
            // its only first checkin. If the delete reports no change, the method stops before
            // inserting.
            var deleteCheckinRecord = await checkinRecordRepository.DeleteAsync(it => it.PurchaseDeepenId == purchaseDeepenId, cancellationToken).ConfigureAwait(false);
            if (!deleteCheckinRecord)
            {
                return (false, false, null, null);
            }
        }

        // The record is flagged as a first checkin. This keeps its PassNum out of the
        // replenishment total computed in UpdatePurchaseDeepenStaticsAsync.
        record.IsSecondCheckin = (int)IsSecondCheckin.No;
        
        // The insert must come after the delete, because the delete filter matches on the same
        // PurchaseDeepenId and would otherwise remove this record too.
        var insertCheckinResult = await checkinRecordRepository.InsertAsync(record, cancellationToken).ConfigureAwait(false);
        if (!insertCheckinResult)
        {
            return (false, false, null, null);
        }

        // 删除已有的采购入库数据
        var deleteInRecords = await _repository.IsAnyAsync(it => it.PurchaseDeepenId == purchaseDeepenId && it.Type == InRecordType.采购 && it.IsDelete == (int)IsDelete.No, cancellationToken).ConfigureAwait(false);
        // Earlier in-records are soft-deleted by setting IsDelete rather than removing rows. Only
        // live 采购 rows are touched, so the next AddInRecordAsync for this detail finds none and
        // inserts a fresh record.
        if (deleteInRecords)
        {
            // 将原有的入库记录设置为无效
            var updateCheckinResult1 = await _repository.AsUpdateable().SetColumns(it => it.IsDelete == (int)IsDelete.Yes).Where(it => it.PurchaseDeepenId == purchaseDeepenId && it.Type == InRecordType.采购 && it.IsDelete == (int)IsDelete.No).ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
            // A false result means no row changed, even though the existence check above found
            // one; the failure tuple is returned.
            if (!updateCheckinResult1)
            {
                return (false, false, null, null);
            }
        }
        // No batch or detail is returned on this path, because the caller already holds the detail
        // id.
        return (true, false, null, null);
    }

    /// <summary>
    /// 处理补采验收
    /// </summary>
    /// <param name="record">验收记录</param>
    /// <param name="checkinRecordRepository">验收记录仓库</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>处理结果</returns>
    private async Task<(bool Success, bool NeedStatsUpdate, PurchaseBatch PurchaseBatch, DataEntity.PurchaseDeepen PurchaseDeepen)> HandleReplenishmentCheckinAsync(
        CheckinRecord record,
        ISqlSugarRepository<CheckinRecord> checkinRecordRepository,
        CancellationToken cancellationToken = default)
    {
        // Earlier checkins are kept, and this one is appended alongside them.
        // UpdatePurchaseDeepenStaticsAsync sums the PassNum of records flagged
        // CheckIsSecondCheckin.是 into the replenishment total.
        record.IsSecondCheckin = (int)IsSecondCheckin.Yes;
        var insertCheckinResult = await checkinRecordRepository.InsertAsync(record, cancellationToken).ConfigureAwait(false);
        // The insert result alone decides success; nothing else is written on this path.
        return (insertCheckinResult, false, null, null);
    }

    /// <summary>
    /// 处理外系统验收
    /// </summary>
    /// <param name="record">验收记录</param>
    /// <param name="purchaseBatchId">批次ID</param>
    /// <param name="purchaseBatchRepository">采购批次仓库</param>
    /// <param name="deepenRepository">采购明细仓库</param>
    /// <param name="checkinRecordRepository">验收记录仓库</param>
    /// <param name="purchaseDeepenObjects">采购明细对象缓存</param>
    /// <param name="purchaseBatchCache">采购批次缓存</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>处理结果</returns>
    private async Task<(bool Success, bool NeedStatsUpdate, PurchaseBatch PurchaseBatch, DataEntity.PurchaseDeepen PurchaseDeepen)> HandleOuterSystemCheckinAsync(
        CheckinRecord record,
        long purchaseBatchId,
        ISqlSugarRepository<PurchaseBatch> purchaseBatchRepository,
        ISqlSugarRepository<PurchaseDeepen> deepenRepository,
        ISqlSugarRepository<CheckinRecord> checkinRecordRepository,
        Dictionary<long, PurchaseDeepen> purchaseDeepenObjects,
        Dictionary<long, PurchaseBatch> purchaseBatchCache,
        CancellationToken cancellationToken = default)
    {
        // The record is inserted before its batch and detail exist, so it has a row whose
        // PurchaseDeepenId is patched further down once the detail is created.
        record.IsSecondCheckin = (int)IsSecondCheckin.No;
        var insertCheckinResult = await checkinRecordRepository.InsertAsync(record, cancellationToken).ConfigureAwait(false);
        if (!insertCheckinResult)
        {
            // Every failure on this path reports NeedStatsUpdate as true, unlike the other two
            // paths.
            return (false, true, null, null);
        }

        PurchaseBatch outerSystemPurchaseBatch = null;
        // 使用缓存避免重复查询
        var cacheKey = purchaseBatchId > 0 ? purchaseBatchId : HashCode.Combine(record.PurchaseBatchNo, record.InSource);
        if (!purchaseBatchCache.TryGetValue(cacheKey, out outerSystemPurchaseBatch))
        {
            // Only a non-null batch is cached, so a failed lookup or creation is retried for the
            // next record with the same key.
            outerSystemPurchaseBatch = await GetOrCreateOutSystemPurchaseBatchAsync(record, purchaseBatchId, purchaseBatchRepository, cancellationToken).ConfigureAwait(false);
            if (outerSystemPurchaseBatch != null)
            {
                purchaseBatchCache[cacheKey] = outerSystemPurchaseBatch;
            }
        }

        if (outerSystemPurchaseBatch == null)
        {
            return (false, true, null, null);
        }

        // A new PurchaseDeepen is created for each outer-system record; the method never looks for
        // an existing one to reuse.
        var purchaseDeepen = await CreatePurchaseDeepenAsync(record, outerSystemPurchaseBatch, deepenRepository, cancellationToken).ConfigureAwait(false);
        if (purchaseDeepen == null)
        {
            return (false, true, null, null);
        }

        // The link is written to the stored checkin row, then mirrored on the in-memory record so
        // the caller sees the new detail id.
        await checkinRecordRepository.AsUpdateable().SetColumns(it => it.PurchaseDeepenId == purchaseDeepen.Id).Where(it => it.Id == record.Id).ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
        record.PurchaseDeepenId = purchaseDeepen.Id;
        
        // The created detail is stored under its id, so the caller can pass it on without reading
        // it back from the database.
        purchaseDeepenObjects[purchaseDeepen.Id] = purchaseDeepen;
        
        // The batch and detail are returned for AddInRecordAsync, which uses the batch id when
        // isOuterSystemCheckin is set.
        return (true, true, outerSystemPurchaseBatch, purchaseDeepen);
    }

    #endregion

    #region 公用私有辅助方法 - Checkin通用方法

    /// <summary>
    /// 添加入库记录
    /// </summary>
    /// <param name="request">请求参数</param>
    /// <param name="item">计数项</param>
    /// <param name="purchaseDeepenId">采购订单详情ID</param>
    /// <param name="purchaseBatchId">批次ID</param>
    /// <param name="isOuterSystemCheckin">是否为外系统验收</param>
    /// <param name="outerSystemPurchaseBatch">外系统采购批次</param>
    /// <param name="purchaseDeepen">采购订单详情</param>
    /// <param name="deepenRepository">采购订单详情仓库</param>
    /// <param name="orderDetailRepository">订单详情仓库</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>添加结果</returns>
    private async Task<bool> AddInRecordAsync(
        CheckinRecordAddBatchRequest request,
        WaitingCheckAndAcceptNumItem item,
        long purchaseDeepenId,
        long purchaseBatchId,
        bool isOuterSystemCheckin,
        PurchaseBatch outerSystemPurchaseBatch,
        PurchaseDeepen purchaseDeepen,
        ISqlSugarRepository<PurchaseDeepen> deepenRepository,
        ISqlSugarRepository<PurchaseOrderDetail> orderDetailRepository,
        CancellationToken cancellationToken = default)
    {
        // The material and batch are taken from the stored detail rather than from the request
        // item.
        long materialId = 0;
        long? applyListId = null;

        // For inner purchase orders, the id names a PurchaseOrderDetail. Its OrderId replaces the
        // purchaseBatchId argument.
        if (request.InSource == GoodsSource.InnerPurchaseOrder)
        {
            var detail = await orderDetailRepository.GetByIdAsync(purchaseDeepenId, cancellationToken).ConfigureAwait(false);
            if (detail == null) return false;

            materialId = detail.MaterialId;
            purchaseBatchId = detail.OrderId;
        }
        else
        {
            // A detail passed in, such as the one the outer-system path creates, avoids a second
            // read; otherwise it is loaded by id.
            if (purchaseDeepen == null)
                purchaseDeepen = await deepenRepository.GetByIdAsync(purchaseDeepenId, cancellationToken).ConfigureAwait(false);

            // A missing detail aborts before any in-record or stock change is made.
            if (purchaseDeepen == null) return false;

            materialId = purchaseDeepen.MaterialNameListId;
            applyListId = purchaseDeepen.ApplyListId;
            // A null batch id on the detail becomes 0.
            purchaseBatchId = purchaseDeepen.PurchaseBatchId.GetValueOrDefault();
        }

        // Only the item's PassNum enters stock as Num. For outer-system checkins,
        // outerSystemPurchaseBatch must be non-null here, because its Id is read without a check.
        var entity = new InRecord
        {
            ApplyListId = applyListId,
            PurchaseDeepenId = purchaseDeepenId,
            MaterialNameListId = materialId,
            Num = item.PassNum,
            LocationDesc = item.LocationDesc,
            ProviderId = request.ProviderId,
            No = request.No,
            SeaTransportationBatchNo = request.SeaTransportationBatchNo,
            PurchaseCode = request.PurchaseCode,
            PlateNo = request.PlateNo,
            SinglePrice = item.SinglePrice,
            InSource = request.InSource,
            OpType = OpType.Manual,
            PurchaseBatchId = isOuterSystemCheckin ? outerSystemPurchaseBatch.Id : purchaseBatchId
        };

        // The helper returns the record id, so any positive value counts as success.
        return await AddInRecordAsync(entity, cancellationToken).ConfigureAwait(false) > 0;
    }

    /// <summary>
    /// 获取或创建外系统采购批次
    /// </summary>
    /// <param name="record">验收记录</param>
    /// <param name="purchaseBatchId">采购批次ID</param>
    /// <param name="repository">仓储</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>采购批次对象</returns>
    private async Task<PurchaseBatch> GetOrCreateOutSystemPurchaseBatchAsync(CheckinRecord record, long purchaseBatchId, ISqlSugarRepository<PurchaseBatch> repository, CancellationToken cancellationToken = default)
    {
        PurchaseBatch purchaseBatch = null;

        // A positive id is looked up by primary key; otherwise the batch is matched by batch
        // number together with source.
        if (purchaseBatchId > 0)
        {
            purchaseBatch = await repository.GetByIdAsync(purchaseBatchId, cancellationToken).ConfigureAwait(false);
        }
        else
        {
            purchaseBatch = await repository.AsQueryable().Where(it => it.BatchNo == record.PurchaseBatchNo && it.InSource == record.InSource).FirstAsync(cancellationToken).ConfigureAwait(false);
        }

        // When nothing is found, a new batch is inserted already in the 已采购 state, marked 未入库 and
        // not checked in. A failed insert yields null, which the caller treats as failure.
        if (purchaseBatch == null)
        {
            // 创建虚拟的采购批次对象
            purchaseBatch = new PurchaseBatch
            {
                BatchNo = record.PurchaseBatchNo,
                InSource = record.InSource,
                CheckinState = CheckInStatus.No,
                InState = InStatus.未入库,
                PurchaseState = PurchasePlanStatus.已采购,
                SortNum = 0,
            };

            if (!await repository.InsertAsync(purchaseBatch, cancellationToken).ConfigureAwait(false))
            {
                return null;
            }
        }
        else if (purchaseBatch.PurchaseState != PurchasePlanStatus.已采购)
        {
            // 更新采购批次状态
            if (!await repository.AsUpdateable().SetColumns(it => it.PurchaseState == PurchasePlanStatus.已采购).Where(it => it.Id == purchaseBatch.Id).ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false))
            {
                // A failed state update returns null even though the batch exists.
                return null;
            }

            // The in-memory object is brought in line with the database because it is cached and
            // reused for later records of the same batch.
            purchaseBatch.PurchaseState = PurchasePlanStatus.已采购;
        }

        return purchaseBatch;
    }

    /// <summary>
    /// 创建采购深度记录
    /// </summary>
    /// <param name="record">验收记录</param>
    /// <param name="outerSystemPurchaseBatch">外系统采购批次</param>
    /// <param name="repository">仓储</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>采购深度对象</returns>
    private async Task<PurchaseDeepen> CreatePurchaseDeepenAsync(CheckinRecord record, PurchaseBatch outerSystemPurchaseBatch, ISqlSugarRepository<PurchaseDeepen> repository, CancellationToken cancellationToken = default)
    {
        // All three purchase quantities copy the record's RealPurchaseNum, and the detail starts
        // out checked in, 已入库 and 完成. InTotalNum and RefundTotalNum begin at zero.
        var purchaseDeepen = new PurchaseDeepen
        {
            PurchaseBatchId = outerSystemPurchaseBatch.Id,
            MaterialNameListId = record.MaterialNameListId,
            PurchaseNum = record.RealPurchaseNum,
            RealPurchaseNum = record.RealPurchaseNum,
            AuditPurchaseNum = record.RealPurchaseNum,
            DeliveryNum = record.DeliveryNum,
            PassNum = record.PassNum,
            InTotalNum = 0,
            CanRefund = record.CanRefund,
            RefundTotalNum = 0,
            CanReplenish = record.CanReplenish,
            BatchNo = record.PurchaseBatchNo,
            ProviderId = record.ProviderId,
            ApplyState = ApplyStatus.已审核,
            CheckinState = CheckInStatus.Yes,
            InState = InStatus.已入库,
            CheckinResult = CheckInResult.完成,
            CanSecondCheckin = record.CanReplenish,
        };

        // The inserted object is returned so its Id can be linked to the checkin record; null
        // signals that the insert failed.
        return await repository.InsertAsync(purchaseDeepen, cancellationToken).ConfigureAwait(false) ? purchaseDeepen : null;
    }

    /// <summary>
    /// 添加入库记录
    /// </summary>
    /// <param name="record">入库记录</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>入库记录ID</returns>
    private async Task<long> AddInRecordAsync(InRecord record, CancellationToken cancellationToken = default)
    {
        // 入库记录的入库操作时，计算入库完成后的库存数量和可退货数量
        var realTimeSummary = await _provider.GetRequiredService<ISqlSugarRepository<RealTimeSummary>>().AsQueryable().Where(it => it.MaterialNameListId == record.MaterialNameListId).FirstAsync(cancellationToken).ConfigureAwait(false);
        // AfterNum takes the summary quantity as read now, before this record's quantity is added,
        // and 0 when the material has no summary row. For example, a summary of 50 with 20
        // arriving stores 50.
        record.AfterNum = realTimeSummary != null ? realTimeSummary.Num : 0;
        // 如果是采购入库单则存储可退货数量
        record.CanRefundNum = record.Num;
        // The type is forced to 采购 whatever the caller set, which is also what the existing-record
        // lookup below filters on.
        record.Type = InRecordType.采购;
        
        // 检查是否已存在相同PurchaseDeepenId的入库记录，如果存在则更新，否则插入
        var purchaseDeepenId = record.PurchaseDeepenId.GetValueOrDefault();
        // An existing record is looked up only for a positive detail id; records without one are
        // always inserted.
        if (purchaseDeepenId > 0)
        {
            // Only a live 采购 row counts. After HandleSystemInternalCheckinAsync soft-deletes the
            // old rows, nothing matches and the record is inserted.
            var existingRecord = await _repository.AsQueryable().Where(it => it.PurchaseDeepenId == purchaseDeepenId && it.Type == InRecordType.采购 &&it.IsDelete==0).FirstAsync(cancellationToken).ConfigureAwait(false);
            if (existingRecord != null)
            {
                // 更新现有记录
                var change = record.Num - existingRecord.Num;
                // Only Num and LocationDesc are overwritten on the existing row; its other fields,
                // including AfterNum and CanRefundNum, keep their earlier values.
                existingRecord.Num = record.Num;
                existingRecord.LocationDesc = record.LocationDesc;
                await _repository.UpdateAsync(existingRecord, cancellationToken).ConfigureAwait(false);
                // Only an increase is pushed to stock. An existing 30 raised to 50 adds 20, while
                // lowering 50 to 30 gives a change of -20 and no stock call. The update path
                // returns without refreshing the apply list.
                if (change > 0) await AddStockAsync(existingRecord, change, cancellationToken).ConfigureAwait(false);
                return existingRecord.Id;
            }
        }
        
        // 不存在相同PurchaseDeepenId的记录，直接插入
        await _repository.InsertAsync(record, cancellationToken).ConfigureAwait(false);
        // A new record puts its full Num into stock, and then the apply list is updated from it.
        await AddStockAsync(record, record.Num, cancellationToken).ConfigureAwait(false);
        await UpdateApplyList2AlreadyInByInRecordIdAsync(record, cancellationToken).ConfigureAwait(false);
        return record.Id;
    }

    /// <summary>
    /// 把入库记录的数量（或其变化）计入实时库存
    /// </summary>
    private Task<bool> AddStockAsync(InRecord record, decimal num, CancellationToken cancellationToken)
    {
        // The record is mapped to a response and its Num overridden, so the stock service receives
        // the amount to add rather than the record's total.
        var response = record.Adapt<InRecordResponse>();
        response.Num = num;
        return _provider.GetRequiredService<IRealTimeDetailService>().AddDetailByInRecordAsync(response, cancellationToken);
    }

    /// <summary>
    /// 修改仓储模块的采购订单详情的相关统计数据和状态
    /// </summary>
    /// <param name="source"></param>
    /// <param name="purchaseDeepenId">采购订单详情ID</param>
    /// <param name="canRefund">能否退货（0=false、1=true，为null时不对字段进行修改）</param>
    /// <param name="canReplenish">能否补采（0=false、1=true，为null时不对字段进行修改）</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>修改结果</returns>
    private async Task<bool> UpdatePurchaseDeepenStaticsAsync(GoodsSource source, long purchaseDeepenId, int? canRefund, int? canReplenish, CancellationToken cancellationToken = default)
    {

        //读取验收记录 查询送货数量DeliveryNum和通过数量PassNum
        var checkinRecordRepository = _provider.GetRequiredService<ISqlSugarRepository<CheckinRecord>>();
        // The list covers every checkin of the detail, both first and replenishment checkins.
        var checkinRecords = await checkinRecordRepository.GetListAsync(it => it.PurchaseDeepenId == purchaseDeepenId, cancellationToken).ConfigureAwait(false);

        var deliveryNum = 0m;
        var passNum = 0m;
        var replenishNum = 0m;
        // Given records (delivery 100, pass 90, first) and (delivery 20, pass 15, second), the
        // sums are deliveryNum 120, passNum 105 and replenishNum 15. With no records, all three
        // sums stay 0.
        if (checkinRecords?.Count > 0)
        {
            foreach (var recordData in checkinRecords)
            {
                deliveryNum += recordData.DeliveryNum;
                passNum += recordData.PassNum;
                if (recordData.IsSecondCheckin == (int)CheckIsSecondCheckin.是)
                {
                    replenishNum += recordData.PassNum;
                }
            }
        }
        // Inner purchase orders keep their statistics on PurchaseOrderDetail; every other source
        // goes to the overload that takes the computed sums.
        if (source == GoodsSource.InnerPurchaseOrder)
        {
            return await UpdatePurchaseOrderDetailStaticsAsync(purchaseDeepenId, deliveryNum, passNum, replenishNum, canRefund, canReplenish, checkinRecords?.Count>0, cancellationToken);
        }
        else
        {
            return await UpdatePurchaseDeepenStaticsAsync(purchaseDeepenId, deliveryNum, passNum, replenishNum, canRefund, canReplenish, checkinRecords?.Count>0, cancellationToken);
        }
    }

    /// <summary>
    /// 更新采购订单详情统计
    /// </summary>
    /// <param name="purchaseDeepenId">采购订单详情ID</param>
    /// <param name="deliveryNum">送货数量</param>
    /// <param name="passNum">通过数量</param>
    /// <param name="replenishNum">补采数量</param>
    /// <param name="canRefund">能否退货</param>
    /// <param name="canReplenish">能否补采</param>
    /// <param name="hasCheckinRecords">是否有验收记录</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>更新结果</returns>
    private async Task<bool> UpdatePurchaseOrderDetailStaticsAsync(long purchaseDeepenId, decimal deliveryNum, decimal passNum, decimal replenishNum, int? canRefund, int? canReplenish, bool hasCheckinRecords, CancellationToken cancellationToken = default)
    {
        // The variable is named purchaseDeepen below, but it holds a PurchaseOrderDetail row.
        var orderDetailRepository = _provider.GetRequiredService<ISqlSugarRepository<PurchaseOrderDetail>>();
        var purchaseDeepen = await orderDetailRepository.GetByIdAsync(purchaseDeepenId, cancellationToken).ConfigureAwait(false);
        if (purchaseDeepen == null)
        {
            return false;
        }

        // Both fields are replaced by the recomputed sums, not incremented, so repeating the call
        // gives the same values.
        purchaseDeepen.DeliveryNum = deliveryNum;
        purchaseDeepen.PassNum = passNum;
        // 添加入库总数量
        await  SetTotalNumAsync(purchaseDeepen, cancellationToken);
        // AlreadyIn is true when any live 返库 in-record exists for this id.
        purchaseDeepen.AlreadyIn = await _repository.IsAnyAsync(it => it.PurchaseDeepenId == purchaseDeepenId && it.Type == InRecordType.返库 && it.IsDelete==0, cancellationToken);

        // InStatus is read from InTotalNum as it stands after SetTotalNumAsync runs above, so that
        // call must come first.
        if (hasCheckinRecords)
        {
            purchaseDeepen.CheckInStatus = CheckInStatus.Yes;
            purchaseDeepen.InStatus = purchaseDeepen.InTotalNum == 0 ? InStatus.未入库 : InStatus.已入库;
        }
        else
        {
            purchaseDeepen.CheckInStatus = CheckInStatus.No;
            purchaseDeepen.InStatus = InStatus.未入库;
        }
        // With PurchaseNum 100, a PassNum of 105 or 100 gives 完成 and 90 gives 未验货.
        purchaseDeepen.CheckInResult = purchaseDeepen.PassNum >= purchaseDeepen.PurchaseNum ? CheckInResult.完成 : CheckInResult.未验货;
        //字段为空的时候不设置
        if (canRefund != null)
        {
            // A value of 1 sets true, and any other non-null value sets false.
            purchaseDeepen.CanRefund = canRefund.GetValueOrDefault() == 1;
        }
        // This runs after CanRefund is applied, so it sees the new flag.
        await SetRefundTotalNumAsync(purchaseDeepen, cancellationToken);
        if (canReplenish != null)
        {
            purchaseDeepen.CanReplenish = canReplenish.GetValueOrDefault() == 1;
        }
        
        // The replenishment total is replaced by the sum of second-checkin pass quantities.
        purchaseDeepen.ReplenishTotalNum = replenishNum;
        purchaseDeepen.CanSecondCheckIn = purchaseDeepen.CanRefund;
        // Order-level statistics are refreshed only when this update succeeds and the detail
        // carries a positive OrderId.
        var result = await orderDetailRepository.UpdateAsync(purchaseDeepen, cancellationToken).ConfigureAwait(false);
        // 更新采购订单统计
        if (result && purchaseDeepen.OrderId > 0)
        {
            await UpdatePurchaseOrderStaticsAsync(purchaseDeepen.OrderId, cancellationToken).ConfigureAwait(false);
        }

        return result;
    }

    #endregion
}
