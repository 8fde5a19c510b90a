namespace RenneVik.Warehouse.Response;

/// <summary>
/// 审核流程明细详情
/// </summary>
public class AuditProcessResponse
{
    /// <summary>审核流程明细 ID</summary>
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

    /// <summary>是否删除</summary>
    public bool IsDeleted { get; set; }

    /// <summary>创建者Id</summary>
    public long CreateBy { get; set; }

    /// <summary>创建人名称</summary>
    public string? CreateUserName { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }
}

/// <summary>
/// 审核流程明细列表项
/// </summary>
public class AuditProcessItemResponse : AuditProcessResponse
{
}
