namespace RenneVik.Enums;

/// <summary>
/// 领用对象类型（RealTimeSummary.TakerType）。
/// </summary>
public enum TakerType
{
    Project = 0, // value guessed
    Team = 1, // value guessed
    User = 2, // value guessed
}
