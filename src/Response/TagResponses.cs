namespace RenneVik.Warehouse.Response;

/// <summary>
/// 标签表详情
/// </summary>
public class TagResponse
{
    /// <summary>主键</summary>
    public long Id { get; set; }

    /// <summary>标签名称</summary>
    public string? Name { get; set; }
}
