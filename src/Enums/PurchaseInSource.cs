using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 采购入库来源。
/// </summary>
public enum PurchaseInSource
{
    [Description("物资系统")] Raw = 1, // value guessed
    [Description("代储进口料")] Imported = 2, // value guessed
    [Description("库存临购")] Temporary = 3, // value guessed
    Stock = 4, // value guessed
}
