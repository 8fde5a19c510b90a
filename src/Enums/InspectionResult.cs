/*
 * Warehouse audit outcome: 1 passes, 2 rejects; 0 has no member.
 */
using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 仓库审核结果（ApplyList.AuditResult）：1通过，2拒绝。
/// </summary>
public enum InspectionResult
{
    [Description("通过")] Pass = 1,
    [Description("拒绝")] Reject = 2,
}
