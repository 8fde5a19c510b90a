namespace RenneVik.Warehouse;

/// <summary>
/// 用户最近一次出库单的申领信息
/// </summary>
public class UserLastOrderInfo
{
    /// <summary>申领人 id</summary>
    public long UserId { get; set; }

    /// <summary>申领人姓名</summary>
    public string? ApplyUserName { get; set; }

    /// <summary>单位名称</summary>
    public string? InstitutionName { get; set; }

    /// <summary>申请部门</summary>
    public string? DepartmentName { get; set; }
}
