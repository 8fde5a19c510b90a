namespace RenneVik.Warehouse;

/// <summary>
/// 审核人
/// </summary>
public class SimpleAudit
{
    /// <summary>审核人 id</summary>
    public long Id { get; set; }

    /// <summary>审核人姓名</summary>
    public string? Name { get; set; }

    /// <summary>审核顺序（从 0 起）</summary>
    public int Sequence { get; set; }

    /// <summary>审核角色 id</summary>
    public long RoleId { get; set; }

    /// <summary>审核角色名称</summary>
    public string? RoleName { get; set; }

    /// <summary>是否为审批人</summary>
    public bool IsApprover { get; set; }

    /// <summary>所属组织名称</summary>
    public string? OrgNames { get; set; }
}
