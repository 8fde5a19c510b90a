using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑采购深化订单明细（Id 为 0 或不存在时新增）
/// </summary>
public class SetPurchaseDeepenOrderRequest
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
/// 采购深化订单明细主键
/// </summary>
public class KeyPurchaseDeepenOrderRequest
{
    /// <summary>主键 id</summary>
    public long Id { get; set; }
}

/// <summary>
/// 采购深化订单明细分页查询
/// </summary>
public class PagePurchaseDeepenOrderRequest : PageRequest
{
}

/// <summary>
/// 采购深化订单明细列表查询
/// </summary>
public class ListPurchaseDeepenOrderRequest
{
}
