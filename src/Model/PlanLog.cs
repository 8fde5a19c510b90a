namespace RenneVik.Warehouse;

/// <summary>
/// 采购计划提交日志
/// </summary>
public class PlanLog
{
    /// <summary>计划状态</summary>
    public PurchasePlanStatus PurchasePlanStatus { get; set; }

    /// <summary>提交设备 id</summary>
    public string? DeviceId { get; set; }

    /// <summary>提交人部门 id</summary>
    public long DepartmentId { get; set; }

    /// <summary>提交人部门名称</summary>
    public string? DepartmentName { get; set; }

    /// <summary>提交时间</summary>
    public DateTime SubmitTime { get; set; }
}
