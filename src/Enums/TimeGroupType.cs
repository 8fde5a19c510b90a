namespace RenneVik.Enums;

/// <summary>
/// 时间分组方式。
/// </summary>
public enum TimeGroupType
{
    Daily = 1, // value guessed
    Monthly = 2, // value guessed
    Yearly = 3, // value guessed
}
