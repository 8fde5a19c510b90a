namespace RenneVik.Enums;

/// <summary>
/// 查询标志（与 IsDelete 比较，0 为未删除）。
/// </summary>
public enum SelectFlag
{
    Normal = 0,
}
