/*
 * Second check-in flag: 0 no, 1 yes, matching the IsSecondCheckin values.
 */
using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 是否二次验收（CheckinRecord.IsSecondCheckin）：0否，1是。
/// </summary>
public enum CheckIsSecondCheckin
{
    [Description("否")] 否 = 0,
    [Description("是")] 是 = 1,
}
