/*
 * Display states 1 to 5, where Init aliases 1; the checked states 3 to 5 follow partial checking
 * at 2, and counting states are 4 and 5.
 */
using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 列表显示状态（PurchaseBatch.ShowState、PurchaseOrder.ShowStatus）：1待验收、2部分验收、3验收完成、4部分清点、5全部清点。
/// </summary>
public enum ShowStatus
{
    [Description("待验收")] ToBeAccepted = 1,
    [Description("待验收")] Init = ToBeAccepted,
    [Description("部分验收")] Checking = 2,
    [Description("验收完成")] CheckedUnIn = 3,
    [Description("部分清点")] CheckedPartIn = 4,
    [Description("全部清点")] CheckedAllowIn = 5,
}
