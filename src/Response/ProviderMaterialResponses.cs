namespace RenneVik.Warehouse.Response;

/// <summary>
/// 供应商物料详情
/// </summary>
public class ProviderMaterialResponse
{
    /// <summary>供应商物料 id</summary>
    public long Id { get; set; }

    /// <summary>供应商 id</summary>
    public long ProviderId { get; set; }

    /// <summary>物料 id</summary>
    public long MaterialId { get; set; }

    /// <summary>样品图</summary>
    public string? SampleImage { get; set; }

    /// <summary>创建人</summary>
    public long CreateBy { get; set; }

    /// <summary>修改人</summary>
    public long ModifyBy { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }

    /// <summary>修改时间</summary>
    public DateTime ModifyTime { get; set; }
}

/// <summary>
/// 供应商物料列表项
/// </summary>
public class ProviderMaterialItemResponse : ProviderMaterialResponse
{
}
