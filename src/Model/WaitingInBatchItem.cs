/*
 * Holds one line of a stock-in batch waiting for acceptance. The empty constructor leaves every
 * property at its default for whoever fills it later. The long constructor copies values taken
 * from a purchase batch in one step. It sets only a subset of the properties, so Id,
 * PurchaseBatchId, UnInNum, AllPycNum, the audit fields, RecommendInLocationList and
 * PreviewCheckinRecord stay at their defaults until the caller assigns them.
 */
namespace RenneVik.Warehouse;

/// <summary>
/// 待入库批次明细项
/// </summary>
public class WaitingInBatchItem
{
    /// <summary>构造空明细项</summary>
    public WaitingInBatchItem()
    {
    }

    /// <summary>由采购批次构造待验收明细项</summary>
    public WaitingInBatchItem(long batchId, string batchNo, long materialNameListId, string materialName, decimal singlePrice,
        long? providerId, string providerName, decimal purchaseNum, GoodsSource inSource, string billNoSeed, string? attachments,
        List<long> companyIds, string caacDescription, DateTime shipmentDate, IEnumerable<LocationItem> locations)
    {
        BatchId = batchId;
        BatchNo = batchNo;
        MaterialNameListId = materialNameListId;
        // MaterialId and MaterialNameListId both receive the same material id, so code that reads
        // either property sees the same value after this constructor.
        MaterialId = materialNameListId;
        // Only the material name is copied. The type, spec and unit text properties stay null.
        Materiallistname = materialName;
        // The parameter cannot be null, so an item built here always has a SinglePrice value,
        // possibly 0, even though the property allows null.
        SinglePrice = singlePrice;
        ProviderId = providerId;
        ProviderName = providerName;
        // Only PurchaseNum is set. UnInNum and AllPycNum stay 0 unless the caller sets them.
        PurchaseNum = purchaseNum;
        InSource = inSource;
        BillNoSeed = billNoSeed;
        Attachments = attachments;
        // The caller's list is stored by reference, so later additions or removals on that list
        // show up in CompanyIds.
        CompanyIds = companyIds;
        CaacDescription = caacDescription;
        // The parameter cannot be null, so ShipmentDate always has a value after this constructor.
        ShipmentDate = shipmentDate;
        // ToList copies the sequence into a new list, so later changes to the source do not affect
        // Locations. A null argument leaves Locations null because of the ?. operator.
        Locations = locations?.ToList();
    }

    /// <summary>明细 id（采购深化记录id/采购订单明细id）</summary>
    public long Id { get; set; }

    /// <summary>所属批次 id</summary>
    public long BatchId { get; set; }

    /// <summary>采购批次/采购订单 id</summary>
    public long PurchaseBatchId { get; set; }

    /// <summary>批次号</summary>
    public string? BatchNo { get; set; }

    /// <summary>单号</summary>
    public string? No { get; set; }

    /// <summary>材料id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>材料id</summary>
    public long MaterialId { get; set; }

    /// <summary>材料名称</summary>
    public string? Materiallistname { get; set; }

    /// <summary>材料类型id</summary>
    public long MaterialTypeId { get; set; }

    /// <summary>材料二级类型名称</summary>
    public string? Materiallisttypeseconde { get; set; }

    /// <summary>材料规格</summary>
    public string? Materiallistguige { get; set; }

    /// <summary>材料单位</summary>
    public string? Materiallistunittxt { get; set; }

    /// <summary>材料类型名称</summary>
    public string? MaterialTypeName { get; set; }

    /// <summary>规格型号</summary>
    public string? SpecModel { get; set; }

    /// <summary>未入库数量</summary>
    public decimal UnInNum { get; set; }

    /// <summary>计划总数量</summary>
    public decimal AllPycNum { get; set; }

    /// <summary>采购数量</summary>
    public decimal PurchaseNum { get; set; }

    /// <summary>采购单价</summary>
    public decimal? SinglePrice { get; set; }

    /// <summary>货物来源</summary>
    public GoodsSource InSource { get; set; }

    /// <summary>批次角色类型</summary>
    public RoleBatchType RoleBatchType { get; set; }

    /// <summary>供应商id</summary>
    public long? ProviderId { get; set; }

    /// <summary>供应商名称</summary>
    public string? ProviderName { get; set; }

    /// <summary>单据号种子</summary>
    public string? BillNoSeed { get; set; }

    /// <summary>附件</summary>
    public string? Attachments { get; set; }

    /// <summary>公司 id 集合</summary>
    public List<long>? CompanyIds { get; set; }

    /// <summary>CAAC 配置说明</summary>
    public string? CaacDescription { get; set; }

    /// <summary>发货日期</summary>
    public DateTime? ShipmentDate { get; set; }

    /// <summary>计划到货日期</summary>
    public DateTime? PlanDate { get; set; }

    /// <summary>挂单状态</summary>
    public int IsHold { get; set; }

    /// <summary>备注</summary>
    public string? Desc { get; set; }

    /// <summary>创建人 id</summary>
    public string? CreateUserId { get; set; }

    /// <summary>创建人姓名</summary>
    public string? CreatorName { get; set; }

    /// <summary>经办人姓名</summary>
    public string? Creatorat { get; set; }

    /// <summary>部门名称</summary>
    public string? DeptName { get; set; }

    /// <summary>可修改人 id 集合</summary>
    public List<string>? UpdaterList { get; set; }

    /// <summary>更新时间</summary>
    public DateTime? UpdateTime { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }

    /// <summary>库位</summary>
    public List<LocationItem>? Locations { get; set; }

    /// <summary>推荐入库库位</summary>
    public IEnumerable<LocationItem>? RecommendInLocationList { get; set; }

    /// <summary>最近一次验收记录预览</summary>
    public CheckinRecordItem? PreviewCheckinRecord { get; set; }
}
