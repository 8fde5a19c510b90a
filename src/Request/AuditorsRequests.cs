using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑审核人员
/// </summary>
public class SetAuditorsRequest
{
    /// <summary>主键编码（0 表示新增）</summary>
    public long Id { get; set; }

    /// <summary>审核人ID</summary>
    public long PersonnelId { get; set; }

    /// <summary>审核人名称</summary>
    public string? Name { get; set; }

    /// <summary>角色ID</summary>
    public long RoleId { get; set; }

    /// <summary>审核场景</summary>
    public long SceneId { get; set; }

    /// <summary>是否关键审核人</summary>
    public bool IsApprover { get; set; }

    /// <summary>项目ID</summary>
    public long ProjectId { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }

    /// <summary>禁用</summary>
    public bool IsDisabled { get; set; }
}

/// <summary>
/// 审核人员主键
/// </summary>
public class KeyAuditorsRequest
{
    /// <summary>主键编码</summary>
    public long Id { get; set; }
}

/// <summary>
/// 审核人员分页查询
/// </summary>
public class PageAuditorsRequest : PageRequest
{
    /// <summary>审核场景</summary>
    public long SceneId { get; set; }
}

/// <summary>
/// 审核人员列表查询
/// </summary>
public class ListAuditorsRequest
{
    /// <summary>审核场景</summary>
    public long SceneId { get; set; }
}
