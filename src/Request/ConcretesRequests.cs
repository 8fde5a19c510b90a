namespace RenneVik.Warehouse.Request;

/// <summary>
/// 混凝土标签：启用物料
/// </summary>
public class LabelRequest
{
    /// <summary>物料 id</summary>
    public long MaterialId { get; set; }
}
