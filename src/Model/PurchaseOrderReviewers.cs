/*
 * Fills blank reviewer slots on purchase order list rows from an audit chain, as an extension that
 * changes the rows in place; rows for which settled returns true are skipped.
 */
namespace RenneVik.Warehouse;

/// <summary>采购订单的审核人补全</summary>
public static class PurchaseOrderReviewers
{
    /// <summary>
    /// 尚在审核中的订单（settled 为 false）的空缺审核槽位（1～4）按审核角色顺序补上审核人；
    /// 第 n 个槽位对应顺序为 n + offset 的审核人（审核时第 n 步写入第 n 个槽位，offset 为 0）
    /// </summary>
    public static void SetUnassignedReviewers(this List<Response.PurchaseOrderedItemResponse> orders, IEnumerable<Auditor> auditors, long userId,
        Func<Response.PurchaseOrderedItemResponse, bool> settled, int offset)
    {
        // Null auditors count as empty; when several share a sequence, only the first in input
        // order is used. Example: with offset 1, slot 1 takes sequence 2.
        var bySequence = (auditors ?? []).GroupBy(a => a.Sequence).ToDictionary(g => g.Key, g => g.First());
        foreach (var order in orders.Where(o => !settled(o)))
        {
            // A slot already holding a non-zero id is kept; a missing sequence leaves it at 0.
            if (order.Audit1By == 0 && bySequence.TryGetValue(offset + 1, out var a1)) (order.Audit1By, order.Audit1Name) = (a1.Id, a1.Name);
            if (order.Audit2By == 0 && bySequence.TryGetValue(offset + 2, out var a2)) (order.Audit2By, order.Audit2Name) = (a2.Id, a2.Name);
            if (order.Audit3By == 0 && bySequence.TryGetValue(offset + 3, out var a3)) (order.Audit3By, order.Audit3Name) = (a3.Id, a3.Name);
            if (order.Audit4By == 0 && bySequence.TryGetValue(offset + 4, out var a4)) (order.Audit4By, order.Audit4Name) = (a4.Id, a4.Name);
        }
    }
}
