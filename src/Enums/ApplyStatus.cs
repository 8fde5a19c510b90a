/*
 * Gives the numeric application states shared by requisitions, purchase demands and order lines.
 * Several names are bound to most values, so call sites using different names still compare
 * against the same number.
 */
using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 申领状态（ApplyList/ApplyListProcess.ApplyState、PurchaseDeepen.ApplyState、PurchaseOrderDetail.Status）：1审核中；2通过；3拒绝；4超时关闭；5已出库；6确认领取；7关闭；8采购中；9已入库；10已撤销申领。0 为新建未发起审核。
/// </summary>
public enum ApplyStatus
{
    /// <summary>
    /// Aliases are one value: Pending, Apply and Submitted all equal 0. Comparisons cannot tell
    /// them apart, a switch may list only one of them, and ToString on 0 may print any of the three
    /// names.
    /// </summary>
    [Description("发起申领")] Pending = 0,
    [Description("发起申领")] Apply = Pending,
    [Description("发起申领")] Submitted = Pending,
    /// <summary>
    /// Seven names share 1, and each carries the same description text.
    /// </summary>
    [Description("审核中")] Reviewing = 1,
    [Description("审核中")] Audit = Reviewing,
    [Description("审核中")] UnderReview = Reviewing,
    [Description("审核中")] InitiateReview = Reviewing,
    [Description("审核中")] Appling = Reviewing,
    [Description("审核中")] WaitAccept = Reviewing, // new flow: 1=待取用人确认
    [Description("审核中")] Prepared = Reviewing,
    [Description("通过")] Passed = 2,
    /// <summary>
    /// C# accepts this non-ASCII identifier; it is simply another name for 2.
    /// </summary>
    [Description("通过")] 已审核 = Passed,
    [Description("通过")] Physical = Passed,
    [Description("通过")] WaitingApprover = Passed, // new flow: 2=待审批人审批
    [Description("通过")] Efficiented = Passed,
    [Description("拒绝")] Rejected = 3,
    [Description("拒绝")] RejectReview = Rejected,
    [Description("拒绝")] RejectInitiate = Rejected,
    [Description("已出库")] Consumed = 5,
    [Description("已出库")] AllIssued = Consumed,
    [Description("已出库")] Issued = Consumed,
    [Description("确认领取")] Confirmed = 6,
    [Description("关闭")] Disabled = 7,
    [Description("采购中")] InPlan = 8,
    [Description("已入库")] InStock = 9,
    [Description("已入库")] IsFulfilled = InStock,
    [Description("已撤销申领")] Withdraw = 10,
    [Description("已撤销申领")] Cancelled = Withdraw,
    [Description("拒绝入库")] RejectedIn = 11, // value guessed
    InspectionCompleted = 12, // value guessed
    PartIssued = 13, // value guessed
    [Description("已兑换")] Exchanged = 14, // value guessed
}
