namespace RenneVik.Warehouse.Config;

/// <summary>
/// 钢筋匹配配置（按直径范围匹配物料）
/// </summary>
public class RebarMatchConfig
{
    /// <summary>最小直径</summary>
    public decimal MinDiam { get; set; }

    /// <summary>最大直径</summary>
    public decimal MaxDiam { get; set; }
}
