using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑采购订单明细（Id 为 0 或不存在时新增）
/// </summary>
public class SetPurchaseOrderDetailRequest
{
    /// <summary>采购订单明细 ID</summary>
    public long Id { get; set; }

    /// <summary>物料 ID</summary>
    public long MaterialId { get; set; }

    /// <summary>采购数量</summary>
    public decimal PurchaseNum { get; set; }

    /// <summary>审核采购数量</summary>
    public decimal AuditPurchaseNum { get; set; }

    /// <summary>采购单价</summary>
    public decimal PurchaseUnitPrice { get; set; }

    /// <summary>采购总价</summary>
    public decimal PurchaseTotalPrice { get; set; }

    /// <summary>配送数量</summary>
    public decimal DeliveryNum { get; set; }

    /// <summary>合格数量</summary>
    public decimal PassNum { get; set; }

    /// <summary>已清点数目总和</summary>
    public decimal InTotalNum { get; set; }

    /// <summary>清点状态</summary>
    public InStatus InStatus { get; set; }

    /// <summary>是否已经正式入库，1是，0否</summary>
    public bool AlreadyIn { get; set; }

    /// <summary>已入库数目总和</summary>
    public decimal AlreadyInTotalNum { get; set; }

    /// <summary>是否可以退货，1是，0否</summary>
    public bool CanRefund { get; set; }

    /// <summary>退货数目总和</summary>
    public decimal RefundTotalNum { get; set; }

    /// <summary>是否可以补货，1是，0否</summary>
    public bool CanReplenish { get; set; }

    /// <summary>补货数目综总和</summary>
    public decimal ReplenishTotalNum { get; set; }

    /// <summary>验收状态：1待验收，2验收完毕，3部分验收</summary>
    public CheckInStatus CheckInStatus { get; set; }

    /// <summary>验收结果：1待验收，2部分合格，3全部合格</summary>
    public CheckInResult CheckInResult { get; set; }

    /// <summary>当前状态</summary>
    public ApplyStatus Status { get; set; }

    /// <summary>能否二次验收：0否，1是</summary>
    public bool CanSecondCheckIn { get; set; }

    /// <summary>采购订单 ID</summary>
    public long OrderId { get; set; }

    /// <summary>采购订单明细序号</summary>
    public int Sequence { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }

    /// <summary>所属项目 ID</summary>
    public long ProjectId { get; set; }
}

/// <summary>
/// 采购订单明细主键
/// </summary>
public class KeyPurchaseOrderDetailRequest
{
    /// <summary>主键 id</summary>
    public long Id { get; set; }
}

/// <summary>
/// 采购订单明细分页查询
/// </summary>
public class PagePurchaseOrderDetailRequest : PageRequest
{
}

/// <summary>
/// 采购订单明细列表查询
/// </summary>
public class ListPurchaseOrderDetailRequest
{
}
