using RenneVik.Enums;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 审核回调请求基类（审核流程回调审核对象时使用）
/// </summary>
public class BaseAuditRequest
{
    /// <summary>审核对象 id</summary>
    public long Id { get; set; }

    /// <summary>审核顺序</summary>
    public int Sequence { get; set; }

    /// <summary>审核类型（审核槽位：1~4）</summary>
    public int AuditType { get; set; }

    /// <summary>是否同意</summary>
    public bool Agree { get; set; }

    /// <summary>审核签名</summary>
    public string? Sign { get; set; }

    /// <summary>审核说明</summary>
    public string? Remark { get; set; }

    /// <summary>审核人 id（空表示当前用户）</summary>
    public long? UserId { get; set; }

    /// <summary>审核人名称</summary>
    public string? UserName { get; set; }

    /// <summary>审核流程明细 id</summary>
    public long AuditProcessId { get; set; }

    /// <summary>是否关键审核人</summary>
    public bool IsApprover { get; set; }

    /// <summary>审批数量</summary>
    public decimal AuditNum { get; set; }

    /// <summary>单据 id（旧流程）</summary>
    public long OriginId { get; set; }

    /// <summary>单据编号（旧流程）</summary>
    public string? OriginCode { get; set; }

    /// <summary>审核对象类型（旧流程）</summary>
    public SubjectType SubjectType { get; set; }

    /// <summary>审核对象动作（旧流程）</summary>
    public SubjectTypeAction SubjectTypeAction { get; set; }

    /// <summary>审批意见（旧流程）</summary>
    public string? ApprovalRemark { get; set; }
}

/// <summary>
/// 审核同意
/// </summary>
public class AgreeAuditRequest : BaseAuditRequest
{
}

/// <summary>
/// 审核驳回
/// </summary>
public class RejectAuditRequest : BaseAuditRequest
{
}

/// <summary>
/// 审核完成，进入下一环节
/// </summary>
public class NextAuditRequest : BaseAuditRequest
{
    /// <summary>下一审核顺序</summary>
    public int NextSequence { get; set; }

    /// <summary>审批环节</summary>
    public ApprovalProcess AuditState { get; set; }

    /// <summary>外部单据 id（申领记录 id）</summary>
    public long OuterId { get; set; }
}
