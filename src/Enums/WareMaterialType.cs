namespace RenneVik.Enums;

/// <summary>
/// 库存物资类型（RealTimeSummary.Type）。
/// </summary>
public enum WareMaterialType
{
    General = 0, // value guessed
}
