namespace RenneVik.Enums;

/// <summary>
/// 采购批次状态（待验收入库的批次）。
/// </summary>
public enum PurchaseBatchStatus
{
    InBatch = 1, // value guessed
    Trading = 2, // value guessed
}
