namespace RenneVik.Enums;

/// <summary>
/// 申领状态别名（写入 ApplyList/PurchaseDeepen.ApplyState，故为 ApplyStatus 常量）。
/// </summary>
public static class ApplyState
{
    public const ApplyStatus InStorage = ApplyStatus.InStock;
}
