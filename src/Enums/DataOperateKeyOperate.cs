namespace RenneVik.Enums;

/// <summary>
/// 数据操作键操作。
/// </summary>
public enum DataOperateKeyOperate
{
    NumChange = 1, // value guessed
}
