using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 领用审批环节状态（写入 ApplyList.ApplyState）：1待取用人确认，2待审批人审批，3取用人已拒绝，4审批人已拒绝，5取用人信息已变更待审批人审核，6已完成。
/// </summary>
public enum ApprovalProcess
{
    [Description("待审批人审批")] Approver = 2,
    [Description("审批人已拒绝")] Rejected = 4, // could also be 3 (取用人已拒绝)
    [Description("已完成")] Agreed = 6,
}
