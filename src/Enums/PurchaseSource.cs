using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 采购来源。
/// </summary>
public enum PurchaseSource
{
    [Description("首发采购")] Standard = 1, // value guessed
    [Description("零星采购")] Free = 2, // value guessed
}
