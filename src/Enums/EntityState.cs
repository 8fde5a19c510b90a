namespace RenneVik.Enums;

/// <summary>
/// 实体数据状态（DataState）。
/// </summary>
public enum EntityState
{
    Available = 0, // value guessed
}
