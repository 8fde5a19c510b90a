using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑申领后生成的采购深化记录（Id 为 0 或不存在时新增）
/// </summary>
public class SetPurchaseDeepenRequest
{
    /// <summary>id</summary>
    public long Id { get; set; }

    /// <summary>项目id</summary>
    public long ProjectId { get; set; }

    /// <summary>采购批次id</summary>
    public long? PurchaseBatchId { get; set; }

    /// <summary>申领记录id</summary>
    public long? ApplyListId { get; set; }

    /// <summary>申领id（采购需求按它匹配深化记录；更新时不给则清零）</summary>
    public long ApplyId { get; set; }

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
}

/// <summary>
/// 申领后生成的采购深化记录主键
/// </summary>
public class KeyPurchaseDeepenRequest
{
    /// <summary>主键 id</summary>
    public long Id { get; set; }
}

/// <summary>
/// 申领后生成的采购深化记录分页查询
/// </summary>
public class PagePurchaseDeepenRequest : PageRequest
{
}

/// <summary>
/// 申领后生成的采购深化记录列表查询
/// </summary>
public class ListPurchaseDeepenRequest
{
}

/// <summary>
/// 采购需求分页查询（转交采购需求服务）
/// </summary>
public class PurchaseRequisitionRequest : PageRequest
{
    /// <summary>关键字（物料名称或编码）</summary>
    public string? Keyword { get; set; }
}

/// <summary>
/// 采购计划项分页查询（转交采购计划服务）
/// </summary>
public class PurchasePlanItemsRequest : PageRequest
{
    /// <summary>关键字（物料名称或编码）</summary>
    public string? Keyword { get; set; }
}

/// <summary>
/// 采购需求深化
/// </summary>
public class PurchaseDeepenRequest
{
    /// <summary>采购深化记录 id</summary>
    public long Id { get; set; }

    /// <summary>实际单价</summary>
    public decimal RealSinglePrice { get; set; }

    /// <summary>供应商 id</summary>
    public long ProviderId { get; set; }

    /// <summary>样板图</summary>
    public string? SampleImage { get; set; }
}

/// <summary>
/// 深化采购需求分页查询
/// </summary>
public class PurchaseDeepenListItemRequest : PageRequest
{
    /// <summary>供应商 id（空或 0 表示不限）</summary>
    public long? ProviderId { get; set; }

    /// <summary>深化人 id（空或 0 表示不限）</summary>
    public long? DeepenUserId { get; set; }
}

/// <summary>
/// 重新发起后修改物料信息（空值表示不变）
/// </summary>
public class ReDeepenUpdateItemRequest
{
    /// <summary>采购深化记录 id</summary>
    public long Id { get; set; }

    /// <summary>真实采购数量</summary>
    public decimal? RealPurchaseNum { get; set; }

    /// <summary>审核采购数量</summary>
    public decimal? AuditPurchaseNum { get; set; }

    /// <summary>预估单价（给出时重算预估总价）</summary>
    public decimal? EstimatedSinglePrice { get; set; }

    /// <summary>到场计划</summary>
    public DateTime? PlanArrive { get; set; }

    /// <summary>实际单价</summary>
    public decimal? RealSinglePrice { get; set; }

    /// <summary>供应商 id</summary>
    public long? ProviderId { get; set; }

    /// <summary>订单号（空表示不变）</summary>
    public string? OrderNo { get; set; }
}
