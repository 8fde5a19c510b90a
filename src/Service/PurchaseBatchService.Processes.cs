using RenneVik.Warehouse.DataEntity;

namespace RenneVik.Warehouse.Service;

public partial class PurchaseBatchService
{
    /// <summary>
    /// 采购计划的流转记录（按时间先后）
    /// </summary>
    private async Task<List<SimpleProcessItem>> GetProcessItemsAsync(long purchaseBatchId, CancellationToken cancellationToken = default) =>
        await _provider.GetRequiredService<ISqlSugarRepository<PurchaseBatchProcess>>().AsQueryable()
            .Where(p => p.PurchaseBatchId == purchaseBatchId)
            .OrderBy(p => p.CreateTime)
            .Select(p => new SimpleProcessItem
            {
                Id = p.Id, Status = p.ApplyState, Result = p.Result, Remark = p.Remark,
                CreateUserId = SqlFunc.ToInt64(p.CreateUserId), CreateUserName = p.CreateUserName, CreateTime = p.CreateTime,
            })
            .ToListAsync(cancellationToken).ConfigureAwait(false);
}
