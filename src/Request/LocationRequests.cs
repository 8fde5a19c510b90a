using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑库位
/// </summary>
public class SetLocationRequest
{
    /// <summary>主键（0 表示新增）</summary>
    public long Id { get; set; }
    /// <summary>项目id</summary>
    public long ProjectId { get; set; }
    /// <summary>位置名称</summary>
    public string? Name { get; set; }
    /// <summary>父级别id（0 表示根）</summary>
    public long ParentId { get; set; }
    /// <summary>状态：0禁用；1启用</summary>
    public int State { get; set; }
}

/// <summary>
/// 库位主键
/// </summary>
public class KeyLocationRequest
{
    /// <summary>主键</summary>
    public long Id { get; set; }
}

/// <summary>
/// 库位分页查询
/// </summary>
public class PageLocationRequest : PageRequest
{
}

/// <summary>
/// 库位列表查询
/// </summary>
public class ListLocationRequest
{
}
