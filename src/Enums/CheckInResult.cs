/*
 * Check-in results where several names alias one value: the three pending names equal 1, 合格 and 完成
 * equal 3, and 不合格 equals 2 like PartPass, while Ng stays 4; Problem has no Description.
 */
using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 验收结果（PurchaseDeepen/PurchaseOrderDetail.CheckInResult）：1待验收，2部分合格，3全部合格。
/// </summary>
public enum CheckInResult
{
    [Description("待验收")] Pending = 1,
    [Description("待验收")] 待验收 = Pending,
    [Description("待验收")] 未验货 = Pending,
    [Description("部分合格")] PartPass = 2,
    [Description("全部合格")] AllPass = 3,
    [Description("全部合格")] 合格 = AllPass,
    [Description("全部合格")] 完成 = AllPass,
    [Description("不合格")] Ng = 4, // value guessed
    [Description("不合格")] 不合格 = PartPass,
    Problem = 5, // value guessed
    [Description("拒收")] Rejected = 6, // value guessed
    [Description("不检")] NotChecked = 7, // value guessed
}
