namespace RenneVik.Warehouse;

/// <summary>
/// 物料事件记录的数量、单价及位置（重算库存统计时预加载的记录缓存项）
/// </summary>
public class MaterialNumPrice
{
    /// <summary>记录 id</summary>
    public long Id { get; set; }

    /// <summary>材料id</summary>
    public long MaterialId { get; set; }

    /// <summary>数量</summary>
    public decimal Num { get; set; }

    /// <summary>单价</summary>
    public decimal UnitPrice { get; set; }

    /// <summary>位置描述信息（LocationItem 数组的 JSON）</summary>
    public string? LocationDesc { get; set; }

    /// <summary>记录对应时间</summary>
    public DateTime OrderTime { get; set; }
}
