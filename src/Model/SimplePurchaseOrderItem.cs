namespace RenneVik.Warehouse;

/// <summary>
/// 未下单采购项
/// </summary>
public class SimplePurchaseOrderItem
{
    /// <summary>采购深化记录 id</summary>
    public long DeepId { get; set; }

    /// <summary>采购订单项 id</summary>
    public long OrderDetailId { get; set; }

    /// <summary>物料 id</summary>
    public long MaterialId { get; set; }

    /// <summary>物料编码</summary>
    public string? MaterialCode { get; set; }

    /// <summary>物料名称</summary>
    public string? MaterialName { get; set; }

    /// <summary>物料分类 id</summary>
    public long MaterialTypeId { get; set; }

    /// <summary>物料分类名称</summary>
    public string? MaterialTypeName { get; set; }

    /// <summary>单位</summary>
    public string? UnitName { get; set; }

    /// <summary>图片url</summary>
    public string? PhotoUrl { get; set; }

    /// <summary>规格型号</summary>
    public string? Size { get; set; }

    /// <summary>采购数量</summary>
    public decimal PurchaseNum { get; set; }

    /// <summary>采购单价</summary>
    public decimal? PurchaseUnitPrice { get; set; }

    /// <summary>采购总价</summary>
    public decimal PurchaseTotalPrice { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }

    /// <summary>工区 id</summary>
    public long WorkareaId { get; set; }

    /// <summary>工区名称</summary>
    public string? WorkareaName { get; set; }

    /// <summary>站点 id</summary>
    public long SiteId { get; set; }

    /// <summary>站点名称</summary>
    public string? SiteName { get; set; }
}
