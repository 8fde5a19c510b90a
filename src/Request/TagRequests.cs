using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 标签表分页查询
/// </summary>
public class PageTagRequest : PageRequest
{
    /// <summary>是否返回详细信息</summary>
    public bool Detailed { get; set; }
}

/// <summary>
/// 标签表列表查询
/// </summary>
public class ListTagRequest
{
    /// <summary>是否返回详细信息</summary>
    public bool Detailed { get; set; }
}

/// <summary>
/// 标签表主键
/// </summary>
public class KeyTagRequest
{
    /// <summary>主键</summary>
    public long Id { get; set; }

    /// <summary>是否返回详细信息</summary>
    public bool Detailed { get; set; }
}

/// <summary>
/// 设置标签表
/// </summary>
public class SetTagRequest
{
    /// <summary>主键（0 表示新增）</summary>
    public long Id { get; set; }

    /// <summary>标签名称</summary>
    public string? Name { get; set; }
}
