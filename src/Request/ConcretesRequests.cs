using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 混凝土标签：启用物料
/// </summary>
public class LabelRequest
{
    /// <summary>物料 id</summary>
    public long MaterialId { get; set; }

    /// <summary>标签</summary>
    public string? Label { get; set; }
}


/// <summary>
/// 新增/编辑混凝土物资
/// </summary>
public class SetConcretesRequest
{
    /// <summary>主键（0 表示新增）</summary>
    public long Id { get; set; }
    /// <summary>企业ID</summary>
    public long OwnerId { get; set; }
    /// <summary>项目ID</summary>
    public long ProjectId { get; set; }
    /// <summary>物料ID（编辑时以已存数据为准）</summary>
    public long MaterialId { get; set; }
    /// <summary>标号</summary>
    public string? Label { get; set; }
    /// <summary>是否使用</summary>
    public bool IsUse { get; set; }
    /// <summary>是否启用</summary>
    public bool IsEnable { get; set; }
}

/// <summary>
/// 混凝土物资主键
/// </summary>
public class KeyConcretesRequest
{
    /// <summary>主键</summary>
    public long Id { get; set; }
}

/// <summary>
/// 混凝土物资分页查询
/// </summary>
public class PageConcretesRequest : PageRequest
{
}

/// <summary>
/// 混凝土物资列表查询
/// </summary>
public class ListConcretesRequest
{
}

/// <summary>
/// 按物料名称分页查询（混凝土/钢筋/工器具物资）
/// </summary>
public class MaterialNameParamRequest : PageRequest
{
    /// <summary>物料名称（模糊匹配）</summary>
    public string? MaterialName { get; set; }
}

/// <summary>
/// 混凝土标号及配比：计算配比物料
/// </summary>
public class ConcreteLabelRequest
{
    /// <summary>标号（空表示不限）</summary>
    public string? Label { get; set; }
    /// <summary>配比项</summary>
    public List<MaterialRatioRequest>? MaterialRatioItems { get; set; }
}

/// <summary>
/// 混凝土配比项
/// </summary>
public class MaterialRatioRequest
{
    /// <summary>配比项 id</summary>
    public long Id { get; set; }
    /// <summary>混凝土物资 id（Concretes.Id）</summary>
    public long ConcreteLabelId { get; set; }
    /// <summary>折算方量</summary>
    public decimal ConvertedQuantity { get; set; }
    /// <summary>配比明细</summary>
    public List<MaterialRatioDetailRequest>? MaterialRatioDetails { get; set; }
}

/// <summary>
/// 混凝土配比明细：每方用料
/// </summary>
public class MaterialRatioDetailRequest
{
    /// <summary>物料 id</summary>
    public long MaterialId { get; set; }
    /// <summary>每方用量</summary>
    public decimal Number { get; set; }
}

/// <summary>
/// 搅拌站车间配比：查询可申领量（原样转交仓储服务）
/// </summary>
public class ShopFloorRatioRequest
{
}
