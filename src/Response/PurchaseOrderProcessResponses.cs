namespace RenneVik.Warehouse.Response;

/// <summary>
/// 采购订单流程明细详情
/// </summary>
public class PurchaseOrderProcessResponse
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

    /// <summary>创建人</summary>
    public long CreateBy { get; set; }

    /// <summary>创建人姓名</summary>
    public string? CreateUserName { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }
}

/// <summary>
/// 采购订单流程明细列表项
/// </summary>
public class PurchaseOrderProcessItemResponse : PurchaseOrderProcessResponse
{
}
