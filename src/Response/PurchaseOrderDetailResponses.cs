namespace RenneVik.Warehouse.Response;

/// <summary>
/// 采购订单明细详情
/// </summary>
public class PurchaseOrderDetailResponse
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

    /// <summary>创建人</summary>
    public long CreateBy { get; set; }

    /// <summary>创建人姓名</summary>
    public string? CreateUserName { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }
}

/// <summary>
/// 采购订单明细列表项
/// </summary>
public class PurchaseOrderDetailItemResponse : PurchaseOrderDetailResponse
{
}

/// <summary>
/// 物料历史采购价格项
/// </summary>
public class MaterialUnitPriceItemResponse
{
    /// <summary>采购订单明细 id</summary>
    public long OrderItemId { get; set; }

    /// <summary>采购订单 id</summary>
    public long OrderId { get; set; }

    /// <summary>订单号</summary>
    public string? OrderNo { get; set; }

    /// <summary>采购数量</summary>
    public decimal PurchaseNum { get; set; }

    /// <summary>采购单价</summary>
    public decimal PurchaseUnitPrice { get; set; }

    /// <summary>采购总价</summary>
    public decimal PurchaseTotalPrice { get; set; }

    /// <summary>供应商 id</summary>
    public long ProviderId { get; set; }

    /// <summary>供应商名称</summary>
    public string? ProviderName { get; set; }

    /// <summary>下单人 id</summary>
    public long CreateBy { get; set; }

    /// <summary>下单人姓名</summary>
    public string? CreateUserName { get; set; }

    /// <summary>下单时间</summary>
    public DateTime CreateTime { get; set; }
}

/// <summary>
/// 物料价格趋势项
/// </summary>
public class MaterialPriceTrendResponse
{
    /// <summary>统计时间（日、月首日或年首日）</summary>
    public DateTime Date { get; set; }

    /// <summary>该时间段的采购明细</summary>
    public List<MaterialPriceDetail> Details { get; set; } = [];
}
