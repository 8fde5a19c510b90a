namespace RenneVik.Warehouse;

/// <summary>
/// 简单库位及数量（LocationDesc JSON 元素的简化形式）
/// </summary>
public class SimpleLocationItem
{
    /// <summary>存放位置 id</summary>
    public long Id { get; set; }

    /// <summary>数量</summary>
    public decimal Num { get; set; }

    /// <summary>由库位项转换（null 转为 null）</summary>
    public static explicit operator SimpleLocationItem?(LocationItem? item) =>
        item is null ? null : new SimpleLocationItem { Id = item.Id, Num = item.Num };
}
