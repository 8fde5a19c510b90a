namespace RenneVik.Warehouse;

/// <summary>
/// 采购订单项
/// </summary>
public class PurchaseOrderItem
{
    /// <summary>采购订单明细 id</summary>
    public long Id { get; set; }

    /// <summary>序号</summary>
    public int Sequence { get; set; }

    /// <summary>物料 id</summary>
    public long MaterialId { get; set; }

    /// <summary>物料编码</summary>
    public string? MaterialCode { get; set; }

    /// <summary>物料名称</summary>
    public string? MaterialName { get; set; }

    /// <summary>规格型号</summary>
    public string? Size { get; set; }

    /// <summary>单位</summary>
    public string? UnitName { get; set; }

    /// <summary>图片url</summary>
    public string? PhotoUrl { get; set; }

    /// <summary>物料分类 id</summary>
    public long MaterialTypeId { get; set; }

    /// <summary>物料分类名称</summary>
    public string? MaterialTypeName { get; set; }

    /// <summary>采购数量</summary>
    public decimal PurchaseNum { get; set; }

    /// <summary>采购单价</summary>
    public decimal PurchaseUnitPrice { get; set; }

    /// <summary>采购总价</summary>
    public decimal PurchaseTotalPrice { get; set; }
}
