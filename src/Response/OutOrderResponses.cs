using RenneVik.Enums;

namespace RenneVik.Warehouse.Response;

/// <summary>
/// 出库单详情
/// </summary>
public class OutOrderResponse
{
    /// <summary>出库单 id</summary>
    public long Id { get; set; }

    /// <summary>出库单编号</summary>
    public string? OrderNo { get; set; }

    /// <summary>申领人 id</summary>
    public long ApplyUserId { get; set; }

    /// <summary>申领人姓名</summary>
    public string? ApplyUserName { get; set; }

    /// <summary>单位名称</summary>
    public string? InstitutionName { get; set; }

    /// <summary>申请部门</summary>
    public string? DepartmentName { get; set; }

    /// <summary>状态：0待审核，1审核中，2通过审核，3拒绝</summary>
    public OutOrderStatus Status { get; set; }

    /// <summary>审核流程明细 id</summary>
    public long AuditProcessId { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }

    /// <summary>项目 id</summary>
    public long ProjectId { get; set; }

    /// <summary>创建人</summary>
    public long CreateBy { get; set; }

    /// <summary>创建人姓名</summary>
    public string? CreateUserName { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }

    /// <summary>修改人</summary>
    public long ModifyBy { get; set; }

    /// <summary>修改时间</summary>
    public DateTime ModifyTime { get; set; }
}

/// <summary>
/// 出库单列表项
/// </summary>
public class OutOrderItemResponse : OutOrderResponse
{
}
