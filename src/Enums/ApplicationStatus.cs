/*
 * Maps a requisition's numeric approval result to named values.
 */
using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 上层领料申请的审批结果（ChangeStatusRequest.ApplicationStatus）：1通过，2拒绝。
/// </summary>
public enum ApplicationStatus
{
    [Description("通过")] Pass = 1,
    [Description("拒绝")] Reject = 2,
}
