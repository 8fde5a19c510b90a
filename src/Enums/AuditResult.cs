/*
 * Audit outcomes stored as integers: 1 approves and 2 rejects; Description attributes hold the
 * display labels.
 */
using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 审核结果（AuditProcess.AuditResult、PurchaseBatch.AuditNResult）：1通过；2拒绝。
/// </summary>
public enum AuditResult
{
    [Description("通过")] Agreed = 1,
    [Description("拒绝")] Reject = 2,
}
