using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑供应商物料
/// </summary>
public class SetProviderMaterialRequest
{
    /// <summary>供应商物料 id（0 表示按供应商+物料查找或新增）</summary>
    public long Id { get; set; }

    /// <summary>供应商 id</summary>
    public long ProviderId { get; set; }

    /// <summary>物料 id</summary>
    public long MaterialId { get; set; }

    /// <summary>样品图</summary>
    public string? SampleImage { get; set; }
}

/// <summary>
/// 供应商物料主键
/// </summary>
public class KeyProviderMaterialRequest
{
    /// <summary>供应商物料 id</summary>
    public long Id { get; set; }
}

/// <summary>
/// 供应商物料分页查询
/// </summary>
public class PageProviderMaterialRequest : PageRequest
{
}

/// <summary>
/// 供应商物料列表查询
/// </summary>
public class ListProviderMaterialRequest
{
}
