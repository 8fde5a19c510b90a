/*
 * Status codes 0 to 3; the Description text, not the member name, gives each value's label.
 */
using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 入库单状态（InOrder.Status）：0待审核，1审核中，2通过审核，3拒绝。
/// </summary>
public enum InOrderStatus
{
    [Description("待审核")] UnderAudit = 0,
    [Description("审核中")] Approved = 1,
    [Description("通过审核")] Auditing = 2,
    [Description("拒绝")] Rejected = 3,
}
