namespace RenneVik.Enums;

/// <summary>
/// 时间筛选（GetDateRange 的输入；默认不限时间）。
/// </summary>
public enum TimeFilter
{
    All = 0, // the default(TimeFilter) the code passes; name chosen
    Recent30Days = 1, // value guessed
}
