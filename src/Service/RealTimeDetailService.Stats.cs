/*
 * Supports replaying a project's stock events in time order. The first method loads all of a
 * project's stock detail rows sorted by time. The second takes those rows and bulk-loads the
 * source record behind each one: every event type maps to a source table, read in one query over
 * the distinct origin ids of that type. The rows are reduced to a common shape of material,
 * quantity, price, location and time, and are kept in per-type dictionaries of a MaterialDataCache
 * keyed by record id.
 */
using RenneVik.Warehouse.DataEntity;

namespace RenneVik.Warehouse.Service;

public partial class RealTimeDetailService
{
    /// <summary>
    /// 项目的全部库存明细，按发生时间排序
    /// </summary>
    private async Task<List<RealTimeDetail>> GetAllProjectDetailsAsync(long projectId, CancellationToken cancellationToken = default) =>
        await _provider.GetRequiredService<ISqlSugarRepository<RealTimeDetail>>().AsQueryable()
            .Where(d => d.ProjectId == projectId)
            .OrderBy(d => d.CreateTime).OrderBy(d => d.Id)
            .ToListAsync(cancellationToken).ConfigureAwait(false);

    /// <summary>
    /// 预加载明细所指向的各类记录（按记录 id 索引），供按时间重放库存事件
    /// </summary>
    private async Task<MaterialDataCache> PreloadMaterialDataAsync(long projectId, List<RealTimeDetail> details,
        ISqlSugarRepository<InRecord> inRecordRepository, ISqlSugarRepository<InRecordRefund> inRecordRefundRepository,
        ISqlSugarRepository<OutRecord> outRecordRepository, ISqlSugarRepository<OutRecordBack> outRecordBackRepository,
        ISqlSugarRepository<CheckRecord> checkRecordRepository, ISqlSugarRepository<DamageRecord> damageRecordRepository,
        ISqlSugarRepository<BorrowRecord> borrowRecordRepository, ISqlSugarRepository<BorrowRecordBack> borrowRecordBackRepository,
        ISqlSugarRepository<ApplyList> applyListRepository, CancellationToken cancellationToken = default)
    {
        // Each dictionary starts empty, and an event type with no details keeps its dictionary
        // empty.
        var cache = new MaterialDataCache();
        // Collects the distinct OriginId values of the details whose EventType is any of the given
        // types; these ids are matched against the Id of that type's table.
        List<long> Ids(params SummaryDetailEventType[] types) => details.Where(d => types.Contains(d.EventType)).Select(d => d.OriginId).Distinct().ToList();

        var inIds = Ids(SummaryDetailEventType.In);
        // Index assignment rather than Add, so a repeated id overwrites the entry instead of
        // throwing; a null SinglePrice becomes a unit price of 0.
        foreach (var r in await inRecordRepository.GetListAsync(r => inIds.Contains(r.Id), cancellationToken).ConfigureAwait(false))
            cache.InRecords[r.Id] = new MaterialNumPrice { Id = r.Id, MaterialId = r.MaterialNameListId, Num = r.Num, UnitPrice = r.SinglePrice ?? 0, LocationDesc = r.LocationDesc, OrderTime = r.CreateTime };

        var outIds = Ids(SummaryDetailEventType.Out);
        foreach (var r in await outRecordRepository.GetListAsync(r => outIds.Contains(r.Id), cancellationToken).ConfigureAwait(false))
            cache.OutRecords[r.Id] = new MaterialNumPrice { Id = r.Id, MaterialId = r.MaterialNameListId, Num = r.Num, UnitPrice = r.SinglePrice ?? 0, LocationDesc = r.LocationDesc, OrderTime = r.CreateTime };

        var checkIds = Ids(SummaryDetailEventType.Check);
        // Check records keep gain and loss separately as WinNum and LostNum, each 0 when null,
        // rather than as one signed quantity.
        foreach (var r in await checkRecordRepository.GetListAsync(r => checkIds.Contains(r.Id), cancellationToken).ConfigureAwait(false))
            cache.CheckRecords[r.Id] = new CheckRecordData { Id = r.Id, MaterialId = r.MaterialNameListId, WinNum = r.Win ?? 0, LostNum = r.Lost ?? 0, LocationDesc = r.LocationDesc, OrderTime = r.CreateTime };

        // Damage and DamageRecovery details both point into the damage table, so they share one id
        // list and one dictionary; no unit price is set for them.
        var damageIds = Ids(SummaryDetailEventType.Damage, SummaryDetailEventType.DamageRecovery);
        foreach (var r in await damageRecordRepository.GetListAsync(r => damageIds.Contains(r.Id), cancellationToken).ConfigureAwait(false))
            cache.DamageRecords[r.Id] = new MaterialNumPrice { Id = r.Id, MaterialId = r.MaterialNameListId, Num = r.Num, LocationDesc = r.LocationDesc, OrderTime = r.CreateTime };

        var backIds = Ids(SummaryDetailEventType.InBack);
        // A back row carries no material or price of its own, so these come from the out record it
        // references, while quantity, location and time stay the back row's. The inner join drops
        // any back whose out record is missing.
        foreach (var r in await outRecordBackRepository.AsQueryable().InnerJoin<OutRecord>((b, o) => o.Id == b.OutRecordId)
                     .Where((b, o) => backIds.Contains(b.Id))
                     .Select((b, o) => new MaterialNumPrice { Id = b.Id, MaterialId = o.MaterialNameListId, Num = b.Num, UnitPrice = o.SinglePrice ?? 0, LocationDesc = b.LocationDesc, OrderTime = b.CreateTime })
                     .ToListAsync(cancellationToken).ConfigureAwait(false))
            cache.BackRecords[r.Id] = r;

        var refundIds = Ids(SummaryDetailEventType.Refund);
        // Refunds take their material and price from the referenced in record in the same way.
        foreach (var r in await inRecordRefundRepository.AsQueryable().InnerJoin<InRecord>((f, i) => i.Id == f.InRecordId)
                     .Where((f, i) => refundIds.Contains(f.Id))
                     .Select((f, i) => new MaterialNumPrice { Id = f.Id, MaterialId = i.MaterialNameListId, Num = f.Num, UnitPrice = i.SinglePrice ?? 0, LocationDesc = f.LocationDesc, OrderTime = f.CreateTime })
                     .ToListAsync(cancellationToken).ConfigureAwait(false))
            cache.RefundRecords[r.Id] = r;

        var borrowIds = Ids(SummaryDetailEventType.Receive);
        // Receive events read borrow records; no unit price is set.
        foreach (var r in await borrowRecordRepository.GetListAsync(r => borrowIds.Contains(r.Id), cancellationToken).ConfigureAwait(false))
            cache.BorrowRecords[r.Id] = new MaterialNumPrice { Id = r.Id, MaterialId = r.MaterialNameListId, Num = r.Num, LocationDesc = r.LocationDesc, OrderTime = r.CreateTime };

        var borrowBackIds = Ids(SummaryDetailEventType.Back);
        // Back events are borrow returns, which are separate from InBack above, and they take
        // their material from the borrow record.
        foreach (var r in await borrowRecordBackRepository.AsQueryable().InnerJoin<BorrowRecord>((b, o) => o.Id == b.BorrowRecordId)
                     .Where((b, o) => borrowBackIds.Contains(b.Id))
                     .Select((b, o) => new MaterialNumPrice { Id = b.Id, MaterialId = o.MaterialNameListId, Num = b.Num, LocationDesc = b.LocationDesc, OrderTime = b.CreateTime })
                     .ToListAsync(cancellationToken).ConfigureAwait(false))
            cache.BorrowBackRecords[r.Id] = r;

        var applyIds = Ids(SummaryDetailEventType.Apply);
        // The quantity is the audited number when present, otherwise the applied number; no
        // location is set.
        foreach (var r in await applyListRepository.GetListAsync(r => applyIds.Contains(r.Id), cancellationToken).ConfigureAwait(false))
            cache.ApplyRecords[r.Id] = new MaterialNumPrice { Id = r.Id, MaterialId = r.MaterialNameListId, Num = r.AuditNum ?? r.ApplyNum, OrderTime = r.CreateTime };

        return cache;
    }
}
