namespace RenneVik.Enums;

/// <summary>
/// 入库挂单标志（IsHold）。
/// </summary>
public enum InHoldState
{
    HoldFlag = 1, // value guessed
}
