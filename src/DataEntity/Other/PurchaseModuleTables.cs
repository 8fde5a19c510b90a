// Tables of other platform modules that the purchasing code reads (only the members it uses). The warehouse does not
// own them; marked [OtherModuleTable]: named without the warehouse prefix, created empty at start only where missing.
namespace RenneVik.Warehouse.DataEntity;

/// <summary>采购订单明细（采购模块）</summary>
[SugarTable("PurchaseOrderItems", "采购订单明细"), OtherModuleTable]
public class PurchaseOrderItems
{
    [SugarColumn(IsPrimaryKey = true)] public long Id { get; set; }
    /// <summary>
    /// DeepId is stored as a plain long. No navigation is declared on it, so a query that needs its
    /// related row has to join it explicitly.
    /// </summary>
    [SugarColumn] public long DeepId { get; set; }
    [SugarColumn] public long MaterialNameListId { get; set; }
    [SugarColumn] public long ProviderId { get; set; }
    [SugarColumn] public string MaterialCoding { get; set; }
    [SugarColumn] public string MaterialName { get; set; }
    [SugarColumn] public long MaterialTypeId { get; set; }
    [SugarColumn] public string MaterialTypeName { get; set; }
    [SugarColumn] public string Company { get; set; }
    [SugarColumn] public string SampleImage { get; set; }
    [SugarColumn] public string Size { get; set; }
    [SugarColumn] public decimal ActualAuditPurchaseNum { get; set; }
    /// <summary>
    /// SingleUnitPrice is nullable while ActualGrossPrice is not, so a row can carry a total with
    /// no unit price. Readers must handle the null rather than deriving one figure from the other.
    /// </summary>
    [SugarColumn] public decimal? SingleUnitPrice { get; set; }
    [SugarColumn] public decimal ActualGrossPrice { get; set; }
    /// <summary>
    /// CreateTime is nullable, so ordering or filtering by it must allow rows that have no value.
    /// </summary>
    [SugarColumn] public DateTime? CreateTime { get; set; }
}

/// <summary>工区材料申请（施工模块）</summary>
[SugarTable("WorkareaMaterialApply", "工区材料申请"), OtherModuleTable]
public class WorkareaMaterialApply
{
    [SugarColumn(IsPrimaryKey = true)] public long Id { get; set; }
    /// <summary>
    /// WorkareaId has no Navigate attribute. Reaching the work area's Name, and through it the
    /// site, takes explicit joins on Workarea.Id.
    /// </summary>
    [SugarColumn] public long WorkareaId { get; set; }
}

/// <summary>工区（施工模块）</summary>
[SugarTable("Workarea", "工区"), OtherModuleTable]
public class Workarea
{
    [SugarColumn(IsPrimaryKey = true)] public long Id { get; set; }
    [SugarColumn] public string Name { get; set; }
    /// <summary>
    /// SiteId is the only link from a work area to its Site row. Like WorkareaId, it is joined by
    /// hand.
    /// </summary>
    [SugarColumn] public long SiteId { get; set; }
}

/// <summary>站点（施工模块）</summary>
[SugarTable("Site", "站点"), OtherModuleTable]
public class Site
{
    [SugarColumn(IsPrimaryKey = true)] public long Id { get; set; }
    [SugarColumn] public string Name { get; set; }
}

/// <summary>楼栋（项目模块）</summary>
[SugarTable("Building", "楼栋"), OtherModuleTable]
public class Building
{
    /// <summary>
    /// Building maps only its key, so it can serve in a join or an existence filter but yields no
    /// other data.
    /// </summary>
    [SugarColumn(IsPrimaryKey = true)] public long Id { get; set; }
}
