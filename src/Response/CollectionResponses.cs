using RenneVik.Enums;

namespace RenneVik.Warehouse.Response;

/// <summary>
/// 物资收藏列详情
/// </summary>
public class CollectionResponse
{
    /// <summary>主键</summary>
    public long Id { get; set; }

    /// <summary>物资ID</summary>
    public long MaterialId { get; set; }

    /// <summary>类型(0：申领；1：采购)</summary>
    public MaterialCollectionType Type { get; set; }

    /// <summary>创建人</summary>
    public long CreateBy { get; set; }

    /// <summary>创建日期</summary>
    public DateTime CreateTime { get; set; }
}

/// <summary>
/// 物资收藏列列表项
/// </summary>
public class CollectionItemResponse : CollectionResponse
{
}
