namespace RenneVik.Enums;

/// <summary>
/// 数据操作数据类型。
/// </summary>
public enum DataOperateDataType
{
    DetailList = 1, // value guessed
    DetailDetail = 2, // value guessed
}
