namespace RenneVik.Enums;

/// <summary>
/// 采购类型（PurchaseBatch.PurchaseType）。
/// </summary>
public enum PurchaseType
{
    Supplementary = 1, // value guessed
}
