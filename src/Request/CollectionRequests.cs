using RenneVik.Enums;
using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 物资收藏列分页查询
/// </summary>
public class PageCollectionRequest : PageRequest
{
}

/// <summary>
/// 物资收藏列列表查询
/// </summary>
public class ListCollectionRequest
{
}

/// <summary>
/// 物资收藏列主键
/// </summary>
public class KeyCollectionRequest
{
    /// <summary>主键</summary>
    public long Id { get; set; }
}

/// <summary>
/// 设置物资收藏列
/// </summary>
public class SetCollectionRequest
{
    /// <summary>主键（0 表示新增）</summary>
    public long Id { get; set; }

    /// <summary>物资ID</summary>
    public long MaterialId { get; set; }

    /// <summary>类型(0：申领；1：采购)</summary>
    public MaterialCollectionType Type { get; set; }
}
