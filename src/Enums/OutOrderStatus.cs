/*
 * Codes 0 to 3 mirror InOrderStatus numerically; the default 0 is Draft, labelled pending review.
 */
using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 出库单状态（OutOrder.Status）：0待审核，1审核中，2通过审核，3拒绝。
/// </summary>
public enum OutOrderStatus
{
    [Description("待审核")] Draft = 0,
    [Description("审核中")] Pending = 1,
    [Description("通过审核")] Configured = 2,
    [Description("拒绝")] Rejected = 3,
}
