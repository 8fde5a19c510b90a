namespace RenneVik.Warehouse;

/// <summary>
/// 采购计划明细项
/// </summary>
public class PurchasePlanItem
{
    /// <summary>采购深化记录 id（合并时为组内最大 id）</summary>
    public long DeepId { get; set; }

    /// <summary>物料 id</summary>
    public long MaterialId { get; set; }

    /// <summary>物料名称</summary>
    public string? MaterialName { get; set; }

    /// <summary>物料编码</summary>
    public string? MaterialCode { get; set; }

    /// <summary>物料分类 id</summary>
    public long MaterialTypeId { get; set; }

    /// <summary>物料分类名称</summary>
    public string? MaterialTypeName { get; set; }

    /// <summary>单位</summary>
    public string? UnitName { get; set; }

    /// <summary>图片url</summary>
    public string? PhotoUrl { get; set; }

    /// <summary>预估单价</summary>
    public decimal? EstimatedSinglePrice { get; set; }

    /// <summary>采购数量（真实采购数量优先）</summary>
    public decimal PurchaseNum { get; set; }

    /// <summary>审核采购数量</summary>
    public decimal AuditPurchaseNum { get; set; }

    /// <summary>预估总价</summary>
    public decimal? EstimatedTotalPrice { get; set; }

    /// <summary>用途/备注</summary>
    public string? Usage { get; set; }

    /// <summary>到场计划</summary>
    public DateTime? PlanArrive { get; set; }

    /// <summary>实际单价</summary>
    public decimal? RealSinglePrice { get; set; }

    /// <summary>供应商 id</summary>
    public long? ProviderId { get; set; }

    /// <summary>供应商名称</summary>
    public string? ProviderName { get; set; }

    /// <summary>订单号</summary>
    public string? OrderNo { get; set; }

    /// <summary>提料人 id</summary>
    public string? PickUserId { get; set; }

    /// <summary>提料人姓名</summary>
    public string? PickUserName { get; set; }

    /// <summary>申请人 id</summary>
    public string? ApplyUserId { get; set; }

    /// <summary>申请人姓名</summary>
    public string? ApplyUserName { get; set; }

    /// <summary>申领状态</summary>
    public ApplyStatus ApplyState { get; set; }
}
