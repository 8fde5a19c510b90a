namespace RenneVik.Enums;

/// <summary>
/// 物料大类。
/// </summary>
public enum MaterialBigType
{
    Default = 0, // value guessed
    Common = 1, // value guessed
    Rebar = 2, // value guessed
    Concrete = 3, // value guessed
    Tool = 4, // value guessed
    Labour = 5, // value guessed
}
