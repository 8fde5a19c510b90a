namespace RenneVik.Enums;

/// <summary>
/// 采购明细软删除状态。
/// </summary>
public enum PurchaseSoftDeleteStatus
{
    Deleted = 1, // value guessed
}
