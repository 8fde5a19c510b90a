/*
 * States start at 1, so default(DamageRecordState) is 0 and matches no member.
 */
using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 报废记录状态（DamageRecord.State）：1待确认，2已确认，3已撤销。
/// </summary>
public enum DamageRecordState
{
    [Description("待确认")] ToBeConfirmed = 1,
    [Description("已确认")] Confirmined = 2,
    [Description("已撤销")] HasBeenRevoked = 3,
}
