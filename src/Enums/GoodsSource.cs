/*
 * Only three distinct values exist: 1 for PurchaseDeepen and its two aliases, 5 for PlatformOrder
 * and its four aliases, and 6. Values 2 to 4 have no member, and ProcessSubcontracting has no
 * Description.
 */
using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 货物来源（InRecord/CheckinRecord/PurchaseBatch.InSource）：1采购入库（当地集采），2调拨入库，3国内物资入库，4国内集采；订单来源另计。
/// </summary>
public enum GoodsSource
{
    [Description("采购入库")] PurchaseDeepen = 1,
    [Description("采购入库")] 采购入库 = PurchaseDeepen,
    [Description("采购入库")] 请购 = PurchaseDeepen,
    [Description("采购订单")] PlatformOrder = 5, // value guessed
    [Description("采购订单")] PurchaseOrder = PlatformOrder,
    [Description("采购订单")] InnerPurchaseOrder = PlatformOrder,
    [Description("采购订单")] ReceiptAndWarehouse = PlatformOrder,
    [Description("采购订单")] 采购商品 = PlatformOrder,
    ProcessSubcontracting = 6, // value guessed
}
