namespace RenneVik.Warehouse.Response;

/// <summary>
/// 物资仓储存储详情
/// </summary>
public class RealTimeLocationResponse
{
    /// <summary>主键</summary>
    public long Id { get; set; }
    /// <summary>物料 id</summary>
    public long MaterialId { get; set; }
    /// <summary>库位 id</summary>
    public long LocationId { get; set; }
    /// <summary>数量</summary>
    public decimal Num { get; set; }
}

/// <summary>
/// 物资仓储存储列表项
/// </summary>
public class RealTimeLocationItemResponse : RealTimeLocationResponse
{
}
