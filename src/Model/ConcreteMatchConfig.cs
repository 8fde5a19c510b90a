namespace RenneVik.Warehouse.Config;

/// <summary>
/// 混凝土匹配配置（按名称包含匹配物料）
/// </summary>
public class ConcreteMatchConfig
{
    /// <summary>物料名称包含的文本</summary>
    public string Name { get; set; } = string.Empty;
}
