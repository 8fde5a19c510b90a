namespace RenneVik.Enums;

/// <summary>
/// 采购单状态。
/// </summary>
public enum PurchaseState
{
    CloseWarehouse = 1, // value guessed
}
