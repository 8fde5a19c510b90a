namespace RenneVik.Warehouse.Service;

public partial class OutOrderService
{
    /// <summary>查询的第一张出库单（没有时为 null）</summary>
    private Task<RenneVik.Warehouse.Response.OutOrderResponse> GetAsync(ISugarQueryable<OutOrder> queryable, CancellationToken cancellationToken = default) =>
        queryable.Select<RenneVik.Warehouse.Response.OutOrderResponse>().FirstAsync(cancellationToken);
}
