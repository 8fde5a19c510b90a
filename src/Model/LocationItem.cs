namespace RenneVik.Warehouse;

/// <summary>
/// 存放位置及数量（LocationDesc 列中的 JSON 元素）
/// </summary>
public class LocationItem
{
    /// <summary>存放位置 id</summary>
    public long Id { get; set; }

    /// <summary>存放位置名称</summary>
    public string Name { get; set; }

    /// <summary>数量</summary>
    public decimal Num { get; set; }
}
