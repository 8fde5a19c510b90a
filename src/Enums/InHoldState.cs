namespace RenneVik.Enums;

/// <summary>
/// 入库暂存标志（InRecord.IsHold 为 int 列：0 已入库，1 暂存，2 计划项目的挂单）。
/// A constant class rather than an enum, because the callers compare the int column both with these constants and with
/// the literals 0 and 2.
/// </summary>
public static class InHoldState
{
    /// <summary>暂存（待入库）</summary>
    public const int HoldFlag = 1;
}
