namespace RenneVik.Enums;

/// <summary>
/// 申领标记（ApplyList.ApplyFlag）。
/// </summary>
public enum ApplyFlag
{
    Change = 1, // value guessed
}
