namespace RenneVik.Warehouse;

/// <summary>
/// 合并后的采购项（相同物料、相同单价）
/// </summary>
public class PurchaseOrderMergeItem
{
    /// <summary>序号（从 1 起）</summary>
    public int Sequence { get; set; }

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

    /// <summary>合并的采购深化记录 id</summary>
    public long[] DeepIds { get; set; } = [];
}
