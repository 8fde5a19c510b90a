namespace RenneVik.Warehouse;

/// <summary>
/// 审核权限检查结果
/// </summary>
public class AuditCheckResult
{
    /// <summary>当前用户能否审核</summary>
    public bool CanAudit { get; set; }

    /// <summary>当前待审步骤</summary>
    public int NextSequence { get; set; }

    /// <summary>该步骤是否为审批人（审批后流程结束）</summary>
    public bool IsApprover { get; set; }

    /// <summary>该步骤的审核人 id</summary>
    public long PersonnelId { get; set; }

    /// <summary>该步骤的审核人姓名</summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>该步骤的审核角色 id</summary>
    public long RoleId { get; set; }
}
