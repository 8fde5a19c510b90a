namespace RenneVik.Warehouse.Response;

/// <summary>
/// 申领后生成的采购深化记录详情
/// </summary>
public class PurchaseDeepenResponse
{
    /// <summary>id</summary>
    public long Id { get; set; }

    /// <summary>项目id</summary>
    public long ProjectId { get; set; }

    /// <summary>采购批次id</summary>
    public long? PurchaseBatchId { get; set; }

    /// <summary>申领记录id</summary>
    public long? ApplyListId { get; set; }

    /// <summary>材料id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>采购数量</summary>
    public decimal PurchaseNum { get; set; }

    /// <summary>真实采购数量</summary>
    public decimal? RealPurchaseNum { get; set; }

    /// <summary>审核采购数量</summary>
    public decimal? AuditPurchaseNum { get; set; }

    /// <summary>配送数量</summary>
    public decimal DeliveryNum { get; set; }

    /// <summary>合格数量</summary>
    public decimal PassNum { get; set; }

    /// <summary>已清点数目总和</summary>
    public decimal InTotalNum { get; set; }

    /// <summary>验收状态：1待验收，2验收完毕，3部分验收</summary>
    public CheckInStatus CheckinState { get; set; }

    /// <summary>清点状态：1待清点，2清点完成，3部分清点</summary>
    public InStatus InState { get; set; }

    /// <summary>验收结果：1待验收，2部分合格，3全部合格</summary>
    public CheckInResult CheckinResult { get; set; }

    /// <summary>是否已经正式入库，1是，0否</summary>
    public int AlreadyIn { get; set; }

    /// <summary>已入库数目总和</summary>
    public decimal AlreadyInTotalNum { get; set; }

    /// <summary>是否可以退货，1是，0否</summary>
    public int CanRefund { get; set; }

    /// <summary>退货数目总和</summary>
    public decimal RefundTotalNum { get; set; }

    /// <summary>是否可以补货，1是，0否</summary>
    public int CanReplenish { get; set; }

    /// <summary>补货数目综总和</summary>
    public decimal ReplenishTotalNum { get; set; }

    /// <summary>采购批次</summary>
    public string? BatchNo { get; set; }

    /// <summary>预估单价</summary>
    public decimal? EstimatedSinglePrice { get; set; }

    /// <summary>预估总价</summary>
    public decimal? EstimatedTotalPrice { get; set; }

    /// <summary>用途/备注</summary>
    public string? Usage { get; set; }

    /// <summary>实际单价</summary>
    public decimal? RealSinglePrice { get; set; }

    /// <summary>供应商id</summary>
    public long? ProviderId { get; set; }

    /// <summary>订单号</summary>
    public string? OrderNo { get; set; }

    /// <summary>当前状态:1审核中；2:通过；3:拒绝；4:超时关闭；5:已出库；6:确认领取；7:关闭；8:采购中；9:已入库</summary>
    public ApplyStatus ApplyState { get; set; }

    /// <summary>能否二次验收：0否，1是</summary>
    public int CanSecondCheckin { get; set; }

    /// <summary>希望送达</summary>
    public DateTime? HopeArriveTime { get; set; }

    /// <summary>下一个审核人员id</summary>
    public string? NextAuditUserId { get; set; }

    /// <summary>到场计划</summary>
    public DateTime? PlanArrive { get; set; }

    /// <summary>当前状态：1：计划中；2：审核中；3：深化中；4：下单中；5：已下单</summary>
    public PurchaseRequisitionStatus Status { get; set; }

    /// <summary>当前状态：0：待审核；1：审核中；2：通过；3：拒绝；10：已撤销</summary>
    public PurchasePlanStatus? PlanStatus { get; set; }

    /// <summary>创建月份，格式yyyyMM</summary>
    public int? Month { get; set; }

    /// <summary>申请人id</summary>
    public string? ApplyUserId { get; set; }

    /// <summary>申请人姓名</summary>
    public string? ApplyUserName { get; set; }

    /// <summary>申请人时间</summary>
    public DateTime? ApplyTime { get; set; }

    /// <summary>深化人id</summary>
    public long? DeepenUserId { get; set; }

    /// <summary>深化人姓名</summary>
    public string? DeepenUserName { get; set; }

    /// <summary>深化时间</summary>
    public DateTime? DeepenTime { get; set; }

    /// <summary>操作人账号</summary>
    public string? CreateUserId { get; set; }

    /// <summary>操作人姓名</summary>
    public string? CreateUserName { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }
}

/// <summary>
/// 申领后生成的采购深化记录列表项
/// </summary>
public class PurchaseDeepenItemResponse : PurchaseDeepenResponse
{
}

/// <summary>
/// 采购需求项（可由采购深化记录补充深化人信息）
/// </summary>
public interface IPurchaseRequisitionItemResponse
{
    /// <summary>申领记录 id</summary>
    long ApplyId { get; set; }

    /// <summary>深化人</summary>
    string? PickUser { get; set; }

    /// <summary>深化时间</summary>
    DateTime PickTime { get; set; }

    /// <summary>采购需求状态</summary>
    PurchaseRequisitionStatus Status { get; set; }
}

/// <summary>
/// 采购需求列表项
/// </summary>
public class PurchaseRequisitionItemResponse : IPurchaseRequisitionItemResponse
{
    /// <summary>主键</summary>
    public long Id { get; set; }

    /// <summary>物料名称</summary>
    public string? MaterialName { get; set; }

    /// <summary>物料编码</summary>
    public string? MaterialCode { get; set; }

    /// <summary>序号（本页内从 1 起）</summary>
    public int Sequence { get; set; }

    /// <summary>申领记录 id</summary>
    public long ApplyId { get; set; }

    /// <summary>深化人</summary>
    public string? PickUser { get; set; }

    /// <summary>深化时间</summary>
    public DateTime PickTime { get; set; }

    /// <summary>采购需求状态</summary>
    public PurchaseRequisitionStatus Status { get; set; }
}

/// <summary>
/// 采购计划项列表项
/// </summary>
public class PurchasePlanItemsResponse : IPurchaseRequisitionItemResponse
{
    /// <summary>物料名称</summary>
    public string? MaterialName { get; set; }

    /// <summary>物料编码</summary>
    public string? MaterialCode { get; set; }

    /// <summary>序号（本页内从 1 起）</summary>
    public int Sequence { get; set; }

    /// <summary>申领记录 id</summary>
    public long ApplyId { get; set; }

    /// <summary>深化人</summary>
    public string? PickUser { get; set; }

    /// <summary>深化时间</summary>
    public DateTime PickTime { get; set; }

    /// <summary>采购需求状态</summary>
    public PurchaseRequisitionStatus Status { get; set; }
}

/// <summary>
/// 深化采购需求列表项
/// </summary>
public class PurchaseDeepenListItemResponse : PurchaseDeepenResponse
{
}

/// <summary>
/// 未下单采购需求详情（编制订单的初始数据）
/// </summary>
public class UnorderedProcurementDeepeningResponse
{
    /// <summary>订单号</summary>
    public string? OrderNo { get; set; }

    /// <summary>订单总价</summary>
    public decimal TotalPrice { get; set; }

    /// <summary>供应商 id</summary>
    public long ProviderId { get; set; }

    /// <summary>供应商名称</summary>
    public string? ProviderName { get; set; }

    /// <summary>供应商联系人</summary>
    public string? Contact { get; set; }

    /// <summary>供应商联系电话</summary>
    public string? Phone { get; set; }

    /// <summary>供应商地址</summary>
    public string? ProviderAddress { get; set; }

    /// <summary>客户名称</summary>
    public string? ClientName { get; set; }

    /// <summary>客户地址</summary>
    public string? ClientAddress { get; set; }

    /// <summary>所属单位</summary>
    public string? Department { get; set; }

    /// <summary>收货地址</summary>
    public string? Address { get; set; }

    /// <summary>现场联系人</summary>
    public string? SiteContact { get; set; }

    /// <summary>下单日期</summary>
    public DateTime OrderDate { get; set; }

    /// <summary>期望日期</summary>
    public DateTime ExpectedDate { get; set; }

    /// <summary>过期日期</summary>
    public DateTime ExpiryDate { get; set; }

    /// <summary>项目 id</summary>
    public long ProjectId { get; set; }

    /// <summary>项目名称</summary>
    public string? ProjectName { get; set; }

    /// <summary>合并后的采购项</summary>
    public List<PurchaseOrderMergeItem> Items { get; set; } = [];
}
