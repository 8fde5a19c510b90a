namespace RenneVik.Enums;

/// <summary>
/// 数据状态。
/// </summary>
public enum DataStatus
{
    Normal = 0,
    AuditSucess = 1, // value guessed
}
