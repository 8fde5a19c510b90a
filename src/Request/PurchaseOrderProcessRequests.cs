using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑采购订单流程明细（Id 为 0 或不存在时新增）
/// </summary>
public class SetPurchaseOrderProcessRequest
{
    /// <summary>采购订单流程明细表</summary>
    public long Id { get; set; }

    /// <summary>采购订单 ID</summary>
    public long OrderId { get; set; }

    /// <summary>订单状态；3:拒绝；10：已撤销）</summary>
    public PurchaseOrderStatus Status { get; set; }

    /// <summary>流程结果</summary>
    public string? Result { get; set; }

    /// <summary>意见/备注</summary>
    public string? Notes { get; set; }
}

/// <summary>
/// 采购订单流程明细主键
/// </summary>
public class KeyPurchaseOrderProcessRequest
{
    /// <summary>主键 id</summary>
    public long Id { get; set; }
}

/// <summary>
/// 采购订单流程明细分页查询
/// </summary>
public class PagePurchaseOrderProcessRequest : PageRequest
{
}

/// <summary>
/// 采购订单流程明细列表查询
/// </summary>
public class ListPurchaseOrderProcessRequest
{
}
