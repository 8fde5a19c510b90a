using RenneVik.Enums;
using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑出库单
/// </summary>
public class SetOutOrderRequest
{
    /// <summary>出库单 id（0 表示新增）</summary>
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
}

/// <summary>
/// 出库单主键
/// </summary>
public class KeyOutOrderRequest
{
    /// <summary>出库单 id</summary>
    public long Id { get; set; }
}

/// <summary>
/// 出库单分页查询
/// </summary>
public class PageOutOrderRequest : PageRequest
{
    /// <summary>出库单 id</summary>
    public long Id { get; set; }

    /// <summary>申领人 id（0 表示不限）</summary>
    public long ApplyUserId { get; set; }

    /// <summary>状态（0 表示不限）</summary>
    public OutOrderStatus Status { get; set; }

    /// <summary>创建时间范围：[开始, 结束]</summary>
    public DateTime[]? CreateRange { get; set; }

    /// <summary>页码（同 Page）</summary>
    public int PageIndex => Page;

    /// <summary>每页条数（同 Size）</summary>
    public int PageSize => Size;
}

/// <summary>
/// 出库单列表查询
/// </summary>
public class ListOutOrderRequest
{
}
