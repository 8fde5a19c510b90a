/*
 * Plan states use 0 to 3, 8 and 9, with nothing at 4 to 7. Unplanned is the default 0, and
 * Nonexistent shares 3 with Cancelled, so the two compare equal.
 */
using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 采购计划状态（PurchaseDeepen.PlanStatus、PurchaseBatch.PurchaseState）：0待审核；1审核中；2通过；3拒绝；10已撤销；批次另有 8采购中、9已入库。
/// </summary>
public enum PurchasePlanStatus
{
    [Description("待审核")] Unplanned = 0,
    [Description("待审核")] 待审核 = Unplanned,
    [Description("审核中")] Pending = 1,
    [Description("通过")] Committed = 2,
    [Description("拒绝")] Cancelled = 3,
    [Description("拒绝")] Nonexistent = Cancelled, // state required by ReinitiateAsync; chosen
    [Description("采购中")] 已采购 = 8,
    [Description("已入库")] Completed = 9,
}
