/*
 * Check-in states whose aliases collapse to three values: six names equal 1 and four equal 2.
 * Numeric order does not follow progress, since Part (3) sorts after Finish (2), so range
 * comparisons mislead.
 */
using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 验收状态（PurchaseBatch/PurchaseDeepen.CheckinState、PurchaseOrder/PurchaseOrderDetail.CheckInStatus）：1待验收，2验收完毕，3部分验收。
/// </summary>
public enum CheckInStatus
{
    [Description("待验收")] ToBeAccepted = 1,
    [Description("待验收")] Init = ToBeAccepted,
    [Description("待验收")] Pending = ToBeAccepted,
    [Description("待验收")] No = ToBeAccepted,
    [Description("待验收")] 待验收 = ToBeAccepted,
    [Description("待验收")] 待验货 = ToBeAccepted,
    [Description("验收完毕")] Finish = 2,
    [Description("验收完毕")] Checked = Finish,
    [Description("验收完毕")] Yes = Finish,
    [Description("验收完毕")] 已验货 = Finish,
    [Description("部分验收")] Part = 3,
}
