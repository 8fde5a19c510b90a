/*
 * Stock event codes 1 to 12. 盘点 aliases Check, and both 退库 and OutBack alias InBack, so an
 * out-back event cannot be told from an in-back one by value. Values 9 to 12 carry no Description.
 */
using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 库存事件类型（RealTimeDetail/LockRealtime.EventType）：1入库，2出库，3盘点，4报废，5退库，6退货，7借用，8归还；9 起为未见文档的事件。
/// </summary>
public enum SummaryDetailEventType
{
    [Description("入库")] In = 1,
    [Description("出库")] Out = 2,
    [Description("盘点")] Check = 3,
    [Description("盘点")] 盘点 = Check,
    [Description("报废")] Damage = 4,
    [Description("退库")] InBack = 5,
    [Description("退库")] 退库 = InBack,
    [Description("退库")] OutBack = InBack,
    [Description("退货")] Refund = 6,
    [Description("借用")] Receive = 7,
    [Description("归还")] Back = 8,
    DamageRecovery = 9, // value guessed
    Apply = 10, // value guessed
    ApplyOut = 11, // value guessed
    ApplyBatch = 12, // value guessed
}
