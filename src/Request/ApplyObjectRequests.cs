using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑领取对象
/// </summary>
public class SetApplyObjectRequest
{
    /// <summary>id（0 表示新增）</summary>
    public long Id { get; set; }

    /// <summary>申领记录id</summary>
    public long ApplyListId { get; set; }

    /// <summary>出库记录id</summary>
    public long OutRecordId { get; set; }

    /// <summary>状态</summary>
    public int State { get; set; }

    /// <summary>申领数量</summary>
    public decimal ApplyNum { get; set; }

    /// <summary>审批数量</summary>
    public decimal AuditNum { get; set; }

    /// <summary>领取人id</summary>
    public long UserId { get; set; }

    /// <summary>领取人姓名</summary>
    public string? UserName { get; set; }

    /// <summary>班组id</summary>
    public long TeamId { get; set; }

    /// <summary>班组名称</summary>
    public string? TeamName { get; set; }

    /// <summary>领取时间</summary>
    public DateTime DrawTime { get; set; }

    /// <summary>类型：1班组；2个人</summary>
    public int TypeId { get; set; }

    /// <summary>领用对象名称</summary>
    public string? CollectName { get; set; }

    /// <summary>领用对象id</summary>
    public string? CollectId { get; set; }
}

/// <summary>
/// 领取对象主键
/// </summary>
public class KeyApplyObjectRequest
{
    /// <summary>id</summary>
    public long Id { get; set; }
}

/// <summary>
/// 领取对象分页查询
/// </summary>
public class PageApplyObjectRequest : PageRequest
{
}

/// <summary>
/// 领取对象列表查询
/// </summary>
public class ListApplyObjectRequest
{
}
