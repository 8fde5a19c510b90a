/*
 * Counting states with three values: six names equal 1, 已入库 aliases Allow at 2, and 部分入库 aliases
 * Part at 3. Part (3) sorts after Allow (2), so numeric order does not follow progress.
 */
using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 清点状态（PurchaseBatch/PurchaseDeepen.InState、PurchaseOrder/PurchaseOrderDetail.InStatus）：1待清点，2清点完成，3部分清点。
/// </summary>
public enum InStatus
{
    [Description("待清点")] ToBeInventoried = 1,
    [Description("待清点")] ToBeVerified = ToBeInventoried,
    [Description("待清点")] Init = ToBeInventoried,
    [Description("待清点")] 待清点 = ToBeInventoried,
    [Description("待清点")] 待入库 = ToBeInventoried,
    [Description("待清点")] 未入库 = ToBeInventoried,
    [Description("清点完成")] Allow = 2,
    [Description("清点完成")] 已入库 = Allow,
    [Description("部分清点")] Part = 3,
    [Description("部分清点")] 部分入库 = Part,
}
