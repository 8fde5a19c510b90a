using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑工器具物资
/// </summary>
public class SetInstrumentRequest
{
    /// <summary>主键（0 表示新增）</summary>
    public long Id { get; set; }
    /// <summary>企业ID</summary>
    public long OwnerId { get; set; }
    /// <summary>项目ID</summary>
    public long ProjectId { get; set; }
    /// <summary>物料ID（编辑时以已存数据为准）</summary>
    public long MaterialId { get; set; }
    /// <summary>是否以旧换新</summary>
    public bool IsTakeBackOld { get; set; }
    /// <summary>领用周期，N个月</summary>
    public int TakeCycle { get; set; }
    /// <summary>是否启用</summary>
    public bool IsEnable { get; set; }
    /// <summary>是否使用</summary>
    public bool IsUse { get; set; }
}

/// <summary>
/// 工器具物资主键
/// </summary>
public class KeyInstrumentRequest
{
    /// <summary>主键</summary>
    public long Id { get; set; }
}

/// <summary>
/// 工器具物资分页查询
/// </summary>
public class PageInstrumentRequest : PageRequest
{
}

/// <summary>
/// 工器具物资列表查询
/// </summary>
public class ListInstrumentRequest
{
}
