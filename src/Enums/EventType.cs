namespace RenneVik.Enums;

/// <summary>
/// 申领锁定事件（与 LockRealtime.EventType 比较，故为 SummaryDetailEventType 常量）。
/// </summary>
public static class EventType
{
    public const SummaryDetailEventType Application = SummaryDetailEventType.ApplyOut; // lock written by AddLockRealTimeAsync
    public const SummaryDetailEventType ApplyOutBill = SummaryDetailEventType.ApplyOut;
    public const SummaryDetailEventType Apply = SummaryDetailEventType.ApplyBatch; // lock released by BatchWithdraw
}
