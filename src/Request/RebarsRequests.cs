using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑钢筋物资
/// </summary>
public class SetRebarsRequest
{
    /// <summary>主键（0 表示新增）</summary>
    public long Id { get; set; }
    /// <summary>企业ID</summary>
    public long OwnerId { get; set; }
    /// <summary>项目ID</summary>
    public long ProjectId { get; set; }
    /// <summary>物料ID（编辑时以已存数据为准）</summary>
    public long MaterialId { get; set; }
    /// <summary>规格</summary>
    public string? Specifications { get; set; }
    /// <summary>单根长度</summary>
    public decimal SingleLength { get; set; }
    /// <summary>每米重量</summary>
    public decimal RiceWeight { get; set; }
    /// <summary>是否启用</summary>
    public bool IsEnable { get; set; }
    /// <summary>是否使用</summary>
    public bool IsUse { get; set; }
}

/// <summary>
/// 批量添加钢筋物资项
/// </summary>
public class AddRebarsRequest
{
    /// <summary>物料ID</summary>
    public long MaterialId { get; set; }
    /// <summary>规格</summary>
    public string? Specifications { get; set; }
    /// <summary>单根长度</summary>
    public decimal SingleLength { get; set; }
    /// <summary>每米重量</summary>
    public decimal RiceWeight { get; set; }
}

/// <summary>
/// 钢筋物资主键
/// </summary>
public class KeyRebarsRequest
{
    /// <summary>主键</summary>
    public long Id { get; set; }
}

/// <summary>
/// 钢筋物资分页查询
/// </summary>
public class PageRebarsRequest : PageRequest
{
}

/// <summary>
/// 钢筋物资列表查询
/// </summary>
public class ListRebarsRequest
{
}
