/*
 * Enumerates apply kinds: every collect-style alias shares the stored value 1, and both purchase
 * names share 2.
 */
using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 申领类型（ApplyList.ApplyType）：1领用；2采购。
/// </summary>
public enum ApplyType
{
    [Description("领用")] Collect = 1,
    [Description("领用")] Allocate = Collect,
    [Description("领用")] Apply = Collect,
    [Description("领用")] Inventory = Collect,
    [Description("领用")] Outbound = Collect,
    [Description("采购")] Purchase = 2,
    [Description("采购")] Procurement = Purchase,
}
