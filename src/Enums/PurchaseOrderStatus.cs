/*
 * Revoked is 10, leaving a gap after 3, so a range check such as status <= 3 excludes it; Finished
 * aliases 2.
 */
using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 采购订单状态（PurchaseOrder/PurchaseOrderProcess.Status）：0待审核；1审核中；2已下单（通过）；3拒绝；10已撤销。
/// </summary>
public enum PurchaseOrderStatus
{
    [Description("待审核")] 待审核 = 0,
    [Description("审核中")] 处理中 = 1,
    [Description("已下单（通过）")] 已完成 = 2,
    [Description("已下单（通过）")] Finished = 已完成,
    [Description("拒绝")] 已驳回 = 3,
    [Description("已撤销")] 已撤回 = 10,
}
