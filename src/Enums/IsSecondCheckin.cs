/*
 * Same 0/1 values as CheckIsSecondCheckin, so casts between them keep the value.
 */
using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 是否二次验收（CheckinRecord.IsSecondCheckin）：0否，1是。
/// </summary>
public enum IsSecondCheckin
{
    [Description("否")] No = 0,
    [Description("是")] Yes = 1,
}
