namespace RenneVik.Enums;

/// <summary>
/// 数据操作键类型。
/// </summary>
public enum DataOperateKeyType
{
    Operate = 1, // value guessed
}
