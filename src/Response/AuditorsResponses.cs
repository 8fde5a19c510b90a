namespace RenneVik.Warehouse.Response;

/// <summary>
/// 审核人员详情
/// </summary>
public class AuditorsResponse
{
    /// <summary>主键编码</summary>
    public long Id { get; set; }

    /// <summary>审核人ID</summary>
    public long PersonnelId { get; set; }

    /// <summary>审核人名称</summary>
    public string? Name { get; set; }

    /// <summary>审核场景</summary>
    public long SceneId { get; set; }

    /// <summary>角色ID</summary>
    public long RoleId { get; set; }

    /// <summary>角色名称</summary>
    public string? RoleName { get; set; }

    /// <summary>审核顺序</summary>
    public int Sequence { get; set; }

    /// <summary>是否关键审核人</summary>
    public bool IsApprover { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }
}

/// <summary>
/// 审核人员列表项
/// </summary>
public class AuditorsItemResponse : AuditorsResponse
{
}
