namespace RenneVik.Warehouse;

/// <summary>
/// 配送-验收明细项
/// </summary>
public class WaitingCheckAndAcceptNumItem
{
    /// <summary>采购深化记录id（或采购订单明细id；外系统验收时为空）</summary>
    public long? PurchaseDeepenId { get; set; }

    /// <summary>材料id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>采购单价</summary>
    public decimal? SinglePrice { get; set; }

    /// <summary>采购数量</summary>
    public decimal RealPurchaseNum { get; set; }

    /// <summary>配送数量</summary>
    public decimal DeliveryNum { get; set; }

    /// <summary>合格数量</summary>
    public decimal PassNum { get; set; }

    /// <summary>是否可以补货</summary>
    public bool CanReplenish { get; set; }

    /// <summary>存放地/仓库号 入库数量（JSON）</summary>
    public string? LocationDesc { get; set; }
}
