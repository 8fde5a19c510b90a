namespace RenneVik.Warehouse;

/// <summary>
/// 下一审核人
/// </summary>
public class NextAuditResult
{
    /// <summary>下一审核人 id（0 表示没有）</summary>
    public long PersonnelId { get; set; }

    /// <summary>下一审核步骤</summary>
    public int NextSequence { get; set; }

    /// <summary>该步骤是否为审批人</summary>
    public bool IsApprover { get; set; }

    /// <summary>审核角色 id</summary>
    public long RoleId { get; set; }

    /// <summary>下一审核人姓名</summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>审核场景名称</summary>
    public string SceneName { get; set; } = string.Empty;

    /// <summary>催促通知类型（0 表示不通知）</summary>
    public int NotificationType { get; set; }
}
