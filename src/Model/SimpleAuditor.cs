namespace RenneVik.Warehouse;

/// <summary>
/// 审核人（id 为文本）
/// </summary>
public class SimpleAuditor
{
    /// <summary>审核人 id</summary>
    public string? Id { get; set; }

    /// <summary>审核人姓名</summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>审核顺序（从 0 起）</summary>
    public int Sequence { get; set; }

    /// <summary>是否为审批人</summary>
    public bool IsApprover { get; set; }

    /// <summary>审核角色 id</summary>
    public long RoleId { get; set; }
}
