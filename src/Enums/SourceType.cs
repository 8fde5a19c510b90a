namespace RenneVik.Enums;

/// <summary>
/// 批次来源别名（写入 PurchaseBatch.InSource，故为 GoodsSource 常量）。
/// </summary>
public static class SourceType
{
    public const GoodsSource ManualSync = GoodsSource.PurchaseDeepen; // chosen
}
