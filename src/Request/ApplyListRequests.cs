namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增物料申领
/// </summary>
public class AddApplyRequest
{
    /// <summary>是否自动通过</summary>
    public bool AutoPass { get; set; }
}
