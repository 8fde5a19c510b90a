namespace RenneVik.Warehouse.DataEntity.Dtos;

/// <summary>
/// 标签信息（标签缓存项）
/// </summary>
public class TagInfo
{
    /// <summary>主键</summary>
    public long Id { get; set; }

    /// <summary>标签名称</summary>
    public string? Name { get; set; }
}
