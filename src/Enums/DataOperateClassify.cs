namespace RenneVik.Enums;

/// <summary>
/// 数据操作分类。
/// </summary>
public enum DataOperateClassify
{
    Ask = 1, // value guessed
}
