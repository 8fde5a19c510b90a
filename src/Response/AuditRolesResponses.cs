namespace RenneVik.Warehouse.Response;

/// <summary>
/// 审核人员角色详情
/// </summary>
public class AuditRolesResponse
{
    /// <summary>审核人员角色 ID</summary>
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
/// 审核人员角色列表项
/// </summary>
public class AuditRolesItemResponse : AuditRolesResponse
{
}
