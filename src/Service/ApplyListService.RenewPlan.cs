/*
 * Reserves stock for requisitions and changes the quantity of an existing requisition. LockStock
 * moves a Collect-type requisition's quantity from AvailableNum to LockNum on the material's
 * summary row and records an ApplyBatch lock row, so a repeat call finds that row and changes
 * nothing. RenewPlan finds the requisition tied to the current user's task card, reserves the new
 * quantity the same way, rewrites the requisition's ApplyNum and flag, records the change as a
 * PurchaseDeepen row and publishes the resulting state over CAP. Stock is reserved before the
 * requisition rows are changed, so a failed reservation throws before any requisition update.
 */
using System.Linq.Expressions;
using DotNetCore.CAP;
using Mapster;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using SqlSugar;
using RenneVik.Authentification.Abstraction;
using RenneVik.AspNetCore;
using RenneVik.CBP.Abstraction;
using RenneVik.Core;
using RenneVik.DataAccess;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Logging;
using RenneVik.Message.Abstraction;
using RenneVik.Message.Abstraction.Message;
using RenneVik.Project.Abstraction;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;
using RenneVik.Warehouse.ThridPart;
using RenneVik.CAP.Abstraction;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 申领记录服务类
/// </summary>
public partial class ApplyListService : RenneVik.BaseService, IDynamicApiController, IApplyListService, RenneVik.Service.IService, ITransient, IPrivateDependency, IAuditSubjectService
{
    /// <summary>
    /// 锁定材料库存-事件10关联“批次申领单”
    /// </summary>
    /// <param name="applyId"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<bool> LockStock(long applyId, CancellationToken cancellationToken)
    {
        var db = _provider.GetRequiredService<ISqlSugarRepository<RealTimeSummary>>();

        // 1. 获取申请记录和材料信息
        var applyItem = await _repository.AsQueryable()
            .Where(it => it.Id == applyId && (int)it.ApplyType == (int)ApplyType.Collect)
            .Select(it => new
            { MaterialId = it.MaterialNameListId, ApplyNum = it.ApplyNum, it.OuterId, CreateUserId = it.CreateUserId, CreateUserName = it.CreateUserName, CreateTime = it.CreateTime })
            .FirstAsync(cancellationToken).ConfigureAwait(false);

        // Returns false without touching stock when no requisition of type Collect has this Id, or
        // when its material Id or quantity is not positive.
        if (applyItem == null || applyItem.MaterialId <= 0 || applyItem.ApplyNum <= 0)
            return false;
        var materialId = applyItem.MaterialId;
        var applyNum = applyItem.ApplyNum;

        var repository = _provider.GetRequiredService<ISqlSugarRepository<LockRealtime>>();
        // 避免重复锁定
        var exists = await repository.IsAnyAsync(it => it.OriginId == applyId && it.EventType == SummaryDetailEventType.ApplyBatch, cancellationToken).ConfigureAwait(false);
        // An existing ApplyBatch lock row for this requisition means stock was already reserved,
        // so the method returns true without reserving a second time.
        if (!exists)
        {
            // 2. 查找并更新实时表（使用乐观更新）
            var real = await db.AsUpdateable()
                .SetColumns(it => it.AvailableNum == it.AvailableNum - applyNum)
                .SetColumns(it => it.LockNum == it.LockNum + applyNum)
                .Where(it => it.MaterialNameListId == materialId && it.AvailableNum >= applyNum)
                .ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);

            // The WHERE clause requires AvailableNum >= applyNum, so the whole quantity moves or
            // nothing does. For example, with 5 available and 8 requested no row changes and false
            // is returned, which also happens when the material has no summary row.
            if (!real) return false;

            // The lock row names the requisition and material that hold the reservation.
            // LocationId stays at its default and the creator fields are copied from the
            // requisition.
            var lockRealtime = new LockRealtime
            {
                EventType = SummaryDetailEventType.ApplyBatch,
                OriginId = applyId,
                LocationId = default,
                MaterialNameListId = applyItem.MaterialId,
                CreateUserId = applyItem.CreateUserId,
                CreateUserName = applyItem.CreateUserName,
                CreateTime = applyItem.CreateTime,
            };
            // The insert's result becomes the method's result, and by this point the summary row
            // has already been updated.
            return await repository.InsertAsync(lockRealtime, cancellationToken).ConfigureAwait(false);
        }
        return true;
    }

    /// <summary>
    /// 变更材料申领计划
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [TaskStatusFilter]
    public async Task<bool> RenewPlan(RenewRequest request, CancellationToken cancellationToken)
    {
        var repository = _provider.GetRequiredService<ISqlSugarRepository<ApplyListProcess>>();
        // The requisition to mark as processed is found by matching the current user's CBPTaskId
        // against CardId, which is separate from request.Id used below.
        var cardId = Convert.ToInt64(_user.CBPTaskId);
        var apply = await _repository.GetFirstAsync(c => c.CardId == cardId, GlobalCancellationToken).ConfigureAwait(false);
        if (apply is null)
            throw Oops.Bah("变更计划故障");

        var status = await _repository.AsQueryable().Where(t => t.Id == request.Id).Select(t => t.ApplyState).FirstAsync(cancellationToken).ConfigureAwait(false);
        // Exchanged requisitions cannot enter the change flow.
        if (status == Enums.ApplyStatus.Exchanged) throw Oops.Bah("已兑换的记录不能发起变更流程");

        OutRecord? response = null;
        // Only a positive Id that some OutRecord references reaches the change steps. Every other
        // case ends in the exception at the end of the method.
        if (request != null && request.Id > 0)
        {
            var db = _provider.GetRequiredService<ISqlSugarRepository<OutRecord>>();
            response = await db.GetFirstAsync(t => t.ApplyListId == request.Id, cancellationToken);

            if (response != null)
            {
                var real = await _provider.GetRequiredService<ISqlSugarRepository<RealTimeSummary>>()
                    .GetFirstAsync(t => t.MaterialNameListId == request.MaterialId, cancellationToken).ConfigureAwait(false);
                if (real == null)
                    throw Oops.Bah("库存记录异常，请稍后再试");

                //此时需要判断
                if (real.AvailableNum < request.ApplyCount)
                    throw Oops.Bah("需变更数量大于当前此次申领可用数量");

                // These stock and requisition updates use CancellationToken.None, so cancelling
                // the request does not stop them once they start.
                var stockLocked = await db.Context.Updateable<RealTimeSummary>()
                    .SetColumns(t => t.AvailableNum == t.AvailableNum - request.ApplyCount)
                    .SetColumns(t => t.LockNum == t.LockNum + request.ApplyCount)
                    .Where(t => t.AvailableNum >= request.ApplyCount && t.MaterialNameListId == request.MaterialId)
                    .ExecuteCommandHasChangeAsync(CancellationToken.None)
                    .ConfigureAwait(false);
                if (stockLocked)
                {
                    //有实时库存
                    var lockRep = _provider.GetRequiredService<ISqlSugarRepository<LockRealtime>>();
                    // As in LockStock, an existing ApplyBatch lock row is not duplicated. Here the
                    // stock has already moved before the check, and the new row takes the
                    // OutRecord's Id as LocationId and its creator fields.
                    var has = await lockRep.IsAnyAsync(t => t.OriginId == request.Id && t.EventType == SummaryDetailEventType.ApplyBatch, cancellationToken).ConfigureAwait(false);
                    if (!has)
                    {
                        var item = new LockRealtime()
                        {
                            EventType = SummaryDetailEventType.ApplyBatch,
                            OriginId = request.Id,
                            LocationId = response.Id,
                            MaterialNameListId = request.MaterialId,
                            CreateUserId = response.CreateUserId,
                            CreateUserName = response.CreateUserName,
                            CreateTime = response.CreateTime,
                        };
                        var ok = await lockRep.InsertAsync(item, cancellationToken).ConfigureAwait(false);
                        if (!ok)
                            throw Oops.Bah("实时库存锁定失败");
                    }
                }
                else
                    throw Oops.Bah("需变更数量大于当前此次申领可用数量");

                //更新实时库存
                var target = await db.Context.Queryable<RealTimeSummary>().Where(t => true).ToListAsync(cancellationToken).ConfigureAwait(false);

                if (target == null || target.Count == 0)
                    throw Oops.Bah("无当前记录");

                // With IsMeasure, ApplyNum and ApplyType are written here. ApplyNum is written
                // again below in both cases, together with ApplyFlag.Change.
                if (request.IsMeasure)
                    await _repository.AsUpdateable().SetColumns(t => t.ApplyNum == request.ApplyCount).SetColumns(t => (int)t.ApplyType == 8)
                        .Where(t => t.Id == request.Id).ExecuteCommandAsync(CancellationToken.None).ConfigureAwait(false);

                // Each summary row loaded above is mapped with Mapster into a process row and
                // inserted synchronously, one call per row.
                foreach (var item in target)
                    repository.Insert(item.Adapt<ApplyListProcess>());

                await _repository.AsUpdateable().SetColumns(t => t.ApplyNum == request.ApplyCount).SetColumns(c => c.ApplyFlag == RenneVik.Enums.ApplyFlag.Change)
                   .Where(t => t.Id == request.Id).ExecuteCommandAsync(CancellationToken.None).ConfigureAwait(false);

                // The card's requisition found at the start of the method is marked as no longer
                // in process and saved through its own SaveAsync.
                apply.IsProcess = false;
                //变更计划流程完成
                await apply.SaveAsync();

                var deepenRep = _provider.GetRequiredService<ISqlSugarRepository<PurchaseDeepen>>();

                // The two PurchaseDeepen rows differ only in DataType: DetailDetail with IsMeasure
                // and DetailList without it. Both carry the whole request serialized as JSON.
                if (request.IsMeasure)
                {
                    await deepenRep.InsertAsync(new PurchaseDeepen()
                    {
                        Classify = (int)RenneVik.Enums.DataOperateClassify.Ask,
                        DataType = (int)RenneVik.Enums.DataOperateDataType.DetailDetail,
                        EntityId = response.Id,
                        KeyId = request.Id,
                        KeyType = (int)RenneVik.Enums.DataOperateKeyType.Operate,
                        Operate = (int)RenneVik.Enums.DataOperateKeyOperate.NumChange,
                        Payload = JsonConvert.SerializeObject(request)
                    }, cancellationToken);
                }
                else
                {
                    await deepenRep.InsertAsync(new PurchaseDeepen()
                    {
                        Classify = (int)RenneVik.Enums.DataOperateClassify.Ask,
                        DataType = (int)RenneVik.Enums.DataOperateDataType.DetailList,
                        EntityId = response.Id,
                        KeyId = request.Id,
                        KeyType = (int)RenneVik.Enums.DataOperateKeyType.Operate,
                        Operate = (int)RenneVik.Enums.DataOperateKeyOperate.NumChange,
                        Payload = JsonConvert.SerializeObject(request)
                    }, cancellationToken);
                }

                var capPublisher = _provider.GetRequiredService<ICapPublisher>();

                // NowStatus is read again after the updates above, so the message carries the
                // state as stored at that point.
                var statusMixRequest = new SetApplyStatusMixRequest()
                {
                    ApplyId = request.Id,
                    NowStatus = await _repository.AsQueryable().Where(t => t.Id == request.Id).Select(t => t.ApplyState).FirstAsync(cancellationToken).ConfigureAwait(false),
                    DataId = request.EntityId
                };

                await capPublisher.PublishAsync("Operate.ApplyList.SetApplyStatusMix", statusMixRequest, cancellationToken: cancellationToken)
                .ConfigureAwait(false);

                return true;
            }
        }

        // Reached when request is null, its Id is not positive, or no OutRecord references it.
        throw Oops.Bah("无法确定是变更数量或是变更材料");
    }
}
