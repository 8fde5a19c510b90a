using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑审核流程明细
/// </summary>
public class SetAuditProcessRequest
{
    /// <summary>审核流程明细 ID（0 表示新增）</summary>
    public long Id { get; set; }

    /// <summary>项目 ID</summary>
    public long ProjectId { get; set; }

    /// <summary>审核场景</summary>
    public long SceneId { get; set; }

    /// <summary>审核对象Id</summary>
    public long SubjectId { get; set; }

    /// <summary>审核顺序</summary>
    public int Sequence { get; set; }

    /// <summary>审核角色ID</summary>
    public long RoleId { get; set; }

    /// <summary>审核人ID</summary>
    public long AuditorId { get; set; }

    /// <summary>审核人员名称</summary>
    public string? AuditorName { get; set; }

    /// <summary>审核结果：1通过;2拒绝</summary>
    public int AuditResult { get; set; }

    /// <summary>审核签名</summary>
    public string? AuditSign { get; set; }

    /// <summary>说明</summary>
    public string? Notes { get; set; }
}

/// <summary>
/// 审核流程明细主键
/// </summary>
public class KeyAuditProcessRequest
{
    /// <summary>审核流程明细 ID</summary>
    public long Id { get; set; }
}

/// <summary>
/// 审核流程明细分页查询
/// </summary>
public class PageAuditProcessRequest : PageRequest
{
    /// <summary>审核场景（0 表示不限）</summary>
    public long SceneId { get; set; }

    /// <summary>审核对象Id（0 表示不限）</summary>
    public long SubjectId { get; set; }
}

/// <summary>
/// 审核流程明细列表查询
/// </summary>
public class ListAuditProcessRequest
{
    /// <summary>审核场景（0 表示不限）</summary>
    public long SceneId { get; set; }

    /// <summary>审核对象Id（0 表示不限）</summary>
    public long SubjectId { get; set; }
}
