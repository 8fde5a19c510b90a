namespace RenneVik.Warehouse;

/// <summary>
/// 物料采购价格明细
/// </summary>
public class MaterialPriceDetail
{
    /// <summary>订单号</summary>
    public string? OrderNo { get; set; }

    /// <summary>采购单价</summary>
    public decimal UnitPrice { get; set; }

    /// <summary>采购数量</summary>
    public decimal PurchaseNum { get; set; }

    /// <summary>供应商名称</summary>
    public string? ProviderName { get; set; }

    /// <summary>采购时间</summary>
    public DateTime CreateTime { get; set; }
}
