using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑审核人员角色
/// </summary>
public class SetAuditRolesRequest
{
    /// <summary>审核人员角色 ID（0 表示新增）</summary>
    public long Id { get; set; }

    /// <summary>审核顺序</summary>
    public int Sequence { get; set; }

    /// <summary>审核角色名称</summary>
    public string? Name { get; set; }

    /// <summary>审核场景</summary>
    public long SceneId { get; set; }

    /// <summary>说明</summary>
    public string? Notes { get; set; }
}

/// <summary>
/// 审核人员角色主键
/// </summary>
public class KeyAuditRolesRequest
{
    /// <summary>审核人员角色 ID</summary>
    public long Id { get; set; }
}

/// <summary>
/// 审核人员角色分页查询
/// </summary>
public class PageAuditRolesRequest : PageRequest
{
    /// <summary>审核场景</summary>
    public long SceneId { get; set; }
}

/// <summary>
/// 审核人员角色列表查询
/// </summary>
public class ListAuditRolesRequest
{
    /// <summary>审核场景（0 表示不限）</summary>
    public long SceneId { get; set; }
}
