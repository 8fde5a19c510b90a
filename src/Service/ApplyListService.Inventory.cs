/*
 * Keeps the per-material RealTimeSummary counts in step with LockRealtime records for an apply,
 * and turns applies into PurchaseDeepen rows. UnlockInventoryAsync moves a lock's number from
 * LockNum back to AvailableNum and deletes the lock. RelockInventoryAsync calls it first, then
 * re-reads the apply and locks its ApplyNum through SetSummaryAsync and AddLockRealTimeAsync.
 * Every repository is resolved from _provider on each call.
 */
using RenneVik.Warehouse.DataEntity;

namespace RenneVik.Warehouse.Service;

public partial class ApplyListService
{
    /// <summary>
    /// 释放申领锁定的库存：锁定数量退回可用数量，删除锁定记录；没有锁定记录时视为成功
    /// </summary>
    private async Task<bool> UnlockInventoryAsync(long applyId, CancellationToken cancellationToken = default)
    {
        var lockRepository = _provider.GetRequiredService<ISqlSugarRepository<LockRealtime>>();
        // Takes one lock record, matched by the apply id and the ApplyOut event type.
        var locked = await lockRepository.AsQueryable().Where(g => g.OriginId == applyId && g.EventType == SummaryDetailEventType.ApplyOut)
            .FirstAsync(cancellationToken).ConfigureAwait(false);
        // With no lock record there is nothing to release, so the result is success.
        if (!locked.HasVal()) return true;
        var summaryRepository = _provider.GetRequiredService<ISqlSugarRepository<RealTimeSummary>>();
        // The summary row is found by material id alone.
        var summary = await summaryRepository.GetFirstAsync(g => g.MaterialNameListId == locked.MaterialNameListId, cancellationToken).ConfigureAwait(false);
        // When no summary row exists, the counts are skipped but the lock is still deleted.
        if (summary.HasVal())
        {
            // For example, AvailableNum 10, LockNum 4 and a lock of 4 become 14 and 0.
            summary.AvailableNum += locked.Num;
            summary.LockNum -= locked.Num;
            // If no summary row is updated, the method returns false and the lock record is kept.
            if (await summaryRepository.AsUpdateable(summary).UpdateColumns(it => new { it.AvailableNum, it.LockNum })
                    .ExecuteCommandAsync(cancellationToken).ConfigureAwait(false) <= 0) return false;
        }
        return await lockRepository.DeleteAsync(locked, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// 重新锁定申领数量的库存：先释放旧的锁定，再按当前申领数量锁定
    /// </summary>
    private async Task<bool> RelockInventoryAsync(long applyId, CancellationToken cancellationToken = default)
    {
        // If the unlock fails, the method stops before any new lock is taken.
        if (!await UnlockInventoryAsync(applyId, cancellationToken).ConfigureAwait(false)) return false;
        // The apply is re-read after the unlock, and a missing apply returns false.
        var apply = await _repository.GetByIdAsync(applyId, cancellationToken).ConfigureAwait(false);
        if (!apply.HasVal()) return false;
        var summaryRepository = _provider.GetRequiredService<ISqlSugarRepository<RealTimeSummary>>();
        var summary = await summaryRepository.GetFirstAsync(g => g.MaterialNameListId == apply.MaterialNameListId, cancellationToken).ConfigureAwait(false);
        // Shortage throws rather than returning false. For example, with AvailableNum 5 and
        // ApplyNum 8 it throws, and it also throws when no summary row exists.
        if (!summary.HasVal() || summary.AvailableNum < apply.ApplyNum) throw Oops.Oh(L.Get("Not_Enough_Stock", "可用数量不足"));
        // "&&" short-circuits, so the lock record is added only if SetSummaryAsync returns true.
        return await SetSummaryAsync(summaryRepository, summary, apply.ApplyNum, cancellationToken).ConfigureAwait(false)
            && await AddLockRealTimeAsync(apply, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// 采购类申领补成采购需求（深化前的需求），并通知采购员
    /// </summary>
    private async Task<bool> AddPurchaseDeepenAsync(IMessageService messageService, IEnumerable<ApplyList> items, CancellationToken cancellationToken = default)
    {
        // Both ApplyListId and ApplyId take the apply's Id, the purchase number is the applied
        // number, and the applicant is the apply's creator.
        var deepens = items.Select(a => new PurchaseDeepen
        {
            ProjectId = a.ProjectId,
            ApplyListId = a.Id,
            ApplyId = a.Id,
            MaterialNameListId = a.MaterialNameListId,
            PurchaseNum = a.ApplyNum,
            Usage = a.Usage,
            HopeArriveTime = a.HopeArriveTime,
            ApplyState = a.ApplyState,
            Month = a.Month,
            ApplyUserId = a.CreateUserId,
            ApplyUserName = a.CreateUserName,
            ApplyTime = a.CreateTime,
        }).ToList();
        // Empty input succeeds without an insert or a message.
        if (deepens.Count == 0) return true;
        var repository = _provider.GetRequiredService<ISqlSugarRepository<PurchaseDeepen>>();
        // A failed insert returns false and sends no message.
        if (!await repository.InsertRangeAsync(deepens, cancellationToken).ConfigureAwait(false)) return false;
        // Each message entry pairs a deepen's Id with its ProjectId, and the send's result is the
        // method's result.
        return await messageService.SendMsg4purchaseDeepenAsync(deepens.Select(d => new ValueText<long, long>(d.Id, d.ProjectId)), cancellationToken).ConfigureAwait(false);
    }
}
