namespace RenneVik.Enums;

/// <summary>
/// 待入库批次类型。
/// </summary>
public enum RoleBatchType
{
    Normal = 0, // value guessed
}
