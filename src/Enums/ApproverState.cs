namespace RenneVik.Enums;

/// <summary>
/// 领用审批人状态（与 ApplyList.ApplyState 比较）。
/// </summary>
public enum ApproverState
{
    Default = 0, // value guessed
    UsageApprover = 1, // value guessed
    NoAudit = 2, // value guessed
}
