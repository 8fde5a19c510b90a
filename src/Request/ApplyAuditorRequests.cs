using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑申领审核人员
/// </summary>
public class SetApplyAuditorRequest
{
    /// <summary>id（0 表示新增）</summary>
    public long Id { get; set; }

    /// <summary>项目id</summary>
    public long ProjectId { get; set; }

    /// <summary>审核顺序</summary>
    public long Sequence { get; set; }

    /// <summary>审核人</summary>
    public string? PersonName { get; set; }

    /// <summary>审核人id</summary>
    public string? PersonId { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }
}

/// <summary>
/// 申领审核人员主键
/// </summary>
public class KeyApplyAuditorRequest
{
    /// <summary>id</summary>
    public long Id { get; set; }
}

/// <summary>
/// 申领审核人员分页查询
/// </summary>
public class PageApplyAuditorRequest : PageRequest
{
}

/// <summary>
/// 申领审核人员列表查询
/// </summary>
public class ListApplyAuditorRequest
{
}
