namespace RenneVik.Warehouse.Response;

/// <summary>
/// 采购深化订单明细详情
/// </summary>
public class PurchaseDeepenOrderResponse
{
    /// <summary>id</summary>
    public long Id { get; set; }

    /// <summary>采购深化表id</summary>
    public long DeepenId { get; set; }

    /// <summary>申领Id</summary>
    public long ApplyId { get; set; }

    /// <summary>订单Id</summary>
    public long OrderId { get; set; }

    /// <summary>订单具体内容Id</summary>
    public long OrderDetailId { get; set; }
}

/// <summary>
/// 采购深化订单明细列表项
/// </summary>
public class PurchaseDeepenOrderItemResponse : PurchaseDeepenOrderResponse
{
}
