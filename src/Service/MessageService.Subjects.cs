/*
 * Loads, by id, the few fields that notifications need about applies, purchase plans and purchase
 * orders. Each method runs a single SqlSugar query and projects the rows into a small private item
 * class. Callers may pass any sequence of ids; each method reads it into a list once so that the
 * query's Contains can use it.
 */
using RenneVik.Warehouse.DataEntity;

namespace RenneVik.Warehouse.Service;

public partial class MessageService
{
    /// <summary>通知所需的申领信息（含物料）</summary>
    private async Task<List<ApplyMessageItem>> GetAppliesAsync(IEnumerable<long> ids, CancellationToken cancellationToken = default)
    {
        // The lambda below captures this list rather than the caller's sequence, so a lazy
        // sequence is enumerated only here.
        var list = ids.ToList();
        // The left join keeps an apply whose material row is missing; MaterialName and Code then
        // come back null. The stored creator id is converted to a long inside the SQL by
        // SqlFunc.ToInt64.
        return await _provider.GetRequiredService<ISqlSugarRepository<ApplyList>>().AsQueryable()
            .LeftJoin<MaterialNameList>((a, m) => m.Id == a.MaterialNameListId)
            .Where((a, m) => list.Contains(a.Id))
            .Select((a, m) => new ApplyMessageItem
            {
                Id = a.Id, ProjectId = a.ProjectId, CreateUserId = SqlFunc.ToInt64(a.CreateUserId), CreateUserName = a.CreateUserName,
                MaterialName = m.Name, Code = m.Code,
            })
            .ToListAsync(cancellationToken).ConfigureAwait(false);
    }

    /// <summary>通知所需的采购计划信息</summary>
    private async Task<List<PlanMessageItem>> GetPurchasePlansAsync(IEnumerable<long> ids, CancellationToken cancellationToken = default)
    {
        var list = ids.ToList();
        return await _provider.GetRequiredService<ISqlSugarRepository<PurchaseBatch>>().AsQueryable()
            .Where(it => list.Contains(it.Id))
            .Select(it => new PlanMessageItem { Id = it.Id, ProjectId = it.ProjectId, BatchNo = it.BatchNo, CreateUserId = SqlFunc.ToInt64(it.CreateUserId), CreateUserName = it.CreateUserName })
            .ToListAsync(cancellationToken).ConfigureAwait(false);
    }

    /// <summary>通知所需的采购订单信息</summary>
    private async Task<List<OrderMessageItem>> GetPurchaseOrdersAsync(IEnumerable<long> ids, CancellationToken cancellationToken = default)
    {
        var list = ids.ToList();
        // CreateBy is copied into both CreateBy and CreateUserId, and no ToInt64 conversion is
        // applied, unlike the other two queries.
        return await _provider.GetRequiredService<ISqlSugarRepository<PurchaseOrder>>().AsQueryable()
            .Where(it => list.Contains(it.Id))
            .Select(it => new OrderMessageItem { Id = it.Id, ProjectId = it.ProjectId, OrderNo = it.OrderNo, CreateBy = it.CreateBy, CreateUserId = it.CreateBy, CreateUserName = it.CreateUserName })
            .ToListAsync(cancellationToken).ConfigureAwait(false);
    }

    /// <summary>申领及其物料</summary>
    private sealed class ApplyMessageItem
    {
        public long Id { get; set; }
        public long ProjectId { get; set; }
        /// <summary>
        /// Filled by SqlFunc.ToInt64 from the apply's stored creator id.
        /// </summary>
        public long CreateUserId { get; set; }
        public string CreateUserName { get; set; }
        /// <summary>
        /// Null when the left join finds no material.
        /// </summary>
        public string MaterialName { get; set; }
        public string Code { get; set; }
    }

    /// <summary>采购计划（批次号与创建人）</summary>
    private sealed class PlanMessageItem
    {
        public long Id { get; set; }
        public long ProjectId { get; set; }
        public string BatchNo { get; set; }
        public long CreateUserId { get; set; }
        public string CreateUserName { get; set; }
    }

    /// <summary>采购订单（订单号与创建人）</summary>
    private sealed class OrderMessageItem
    {
        public long Id { get; set; }
        public long ProjectId { get; set; }
        public string OrderNo { get; set; }
        public long CreateBy { get; set; }
        /// <summary>
        /// Holds the same value as CreateBy, as set by the order query.
        /// </summary>
        public long CreateUserId { get; set; }
        public string CreateUserName { get; set; }
    }
}
