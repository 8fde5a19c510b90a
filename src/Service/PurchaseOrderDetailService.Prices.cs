/*
 * Lists a material's distinct purchase unit prices, each with its latest purchase time, newest
 * first, within the filter's date range if it has one.
 */
namespace RenneVik.Warehouse.Service;

public partial class PurchaseOrderDetailService
{
    /// <summary>
    /// 物料在时间范围内的不同采购单价及各单价最近一次的采购时间（最近的在前）
    /// </summary>
    private async Task<IEnumerable<ValueText<decimal, DateTime>>> GetRecentYearPriceHistoryAsync(long id, TimeFilter time, CancellationToken cancellationToken = default)
    {
        var range = time.GetDateRange();
        var items = await _repository.AsQueryable()
            .Where(p => p.MaterialId == id)
            .WhereIF(range != null, p => p.CreateTime >= range!.Min && p.CreateTime <= range.Max)
            .Select(p => new { p.PurchaseUnitPrice, p.CreateTime })
            .ToListAsync(cancellationToken).ConfigureAwait(false);
        // Grouping runs in memory; price 10 at t1 and t3 and price 12 at t2 give (10, t3) then
        // (12, t2).
        return items.GroupBy(p => p.PurchaseUnitPrice)
            .Select(g => new ValueText<decimal, DateTime>(g.Key, g.Max(p => p.CreateTime)))
            .OrderByDescending(p => p.Text)
            .ToList();
    }
}
