using RenneVik.CBP.Abstraction;
using RenneVik.Enums;

namespace RenneVik.Warehouse;

/// <summary>
/// 审核模块工作流参数（旧流程 IFlowableService 使用）
/// </summary>
public class WorkFlow
{
    /// <summary>单据 id</summary>
    public long OriginId { get; set; }

    /// <summary>单据编号</summary>
    public string? BillCode { get; set; }

    /// <summary>审核对象类型</summary>
    public SubjectType SubjectType { get; set; }

    /// <summary>审核对象动作</summary>
    public SubjectTypeAction SubjectTypeAction { get; set; }

    /// <summary>审核说明</summary>
    public string? Remark { get; set; }

    /// <summary>审核节点状态</summary>
    public NucleusStatus Status { get; set; }
}
