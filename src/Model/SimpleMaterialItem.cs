using RenneVik.Request;

namespace RenneVik.Warehouse;

/// <summary>
/// 简单物料信息（类型、编码、名称及匹配状态）
/// </summary>
public class SimpleMaterialItem
{
    /// <summary>物料id</summary>
    public long Id { get; set; }

    /// <summary>物料编码</summary>
    public string? Code { get; set; }

    /// <summary>物料名称</summary>
    public string? Name { get; set; }

    /// <summary>单位</summary>
    public string? UnitName { get; set; }

    /// <summary>物料分类id</summary>
    public long MaterialTypeId { get; set; }

    /// <summary>物料分类名称（父级链，以 " / " 连接）</summary>
    public string? MaterialTypeName { get; set; }

    /// <summary>物料分类父级链（从顶级到本级）</summary>
    public List<IdName>? MaterialTypes { get; set; }

    /// <summary>图片url</summary>
    public string? PhotoUrl { get; set; }

    /// <summary>匹配状态：0未匹配；1已匹配</summary>
    public int MatchState { get; set; }

    /// <summary>建议仓库</summary>
    public string? SuggestionWare { get; set; }

    /// <summary>参数</summary>
    public object? Parameters { get; set; }
}
