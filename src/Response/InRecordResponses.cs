/*
 * Response shapes for inbound stock records, covering the stored record, list rows, a view with
 * parsed storage locations, acceptance-sheet rows, flow rows with value totals, and waiting-batch
 * statistics, batches and check-in details. InRecordVoResponse extends InRecordResponse, and its
 * LocationItems deserializes LocationDesc with Newtonsoft JSON on every read, returning null when
 * the text is null or whitespace. InRecordItemResponse repeats the record's properties instead of
 * inheriting them, and it has no IsHold. WaitingInBatchCheckInResponse is built either empty or
 * through one long constructor that copies its arguments one-to-one. Its LocationId reads and
 * writes Id. The types share no state and need no call order.
 */
namespace RenneVik.Warehouse.Response;

/// <summary>
/// 入库记录详情
/// </summary>
public class InRecordResponse
{
    /// <summary>id，也即入库编码</summary>
    public long Id { get; set; }

    /// <summary>申领记录id</summary>
    public long? ApplyListId { get; set; }

    /// <summary>采购深化批次id</summary>
    public long? PurchaseBatchId { get; set; }

    /// <summary>采购深化记录id</summary>
    public long? PurchaseDeepenId { get; set; }

    /// <summary>项目id</summary>
    public long ProjectId { get; set; }

    /// <summary>批次号</summary>
    public string? BatchNo { get; set; }

    /// <summary>材料id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>入库数量</summary>
    public decimal Num { get; set; }

    /// <summary>结余</summary>
    public decimal AfterNum { get; set; }

    /// <summary>可退货数量</summary>
    public decimal CanRefundNum { get; set; }

    /// <summary>状态：1暂存状态，2挂单清点，3已成功入库</summary>
    public InRecordType Type { get; set; }

    /// <summary>存放地/仓库号 入库数量（JSON）</summary>
    public string? LocationDesc { get; set; }

    /// <summary>供应商id</summary>
    public long? ProviderId { get; set; }

    /// <summary>路单号</summary>
    public string? No { get; set; }

    /// <summary>海运批号</summary>
    public string? SeaTransportationBatchNo { get; set; }

    /// <summary>国内采购编码号</summary>
    public string? PurchaseCode { get; set; }

    /// <summary>车牌号</summary>
    public string? PlateNo { get; set; }

    /// <summary>采购单价</summary>
    public decimal? SinglePrice { get; set; }

    /// <summary>货物来源</summary>
    public GoodsSource? InSource { get; set; }

    /// <summary>打印次数</summary>
    public int PrintTimes { get; set; }

    /// <summary>暂存标记：1 暂存（待入库），0 已入库</summary>
    public int IsHold { get; set; }

    /// <summary>类型:1正常出入库，2直入直出</summary>
    public OpType OpType { get; set; }

    /// <summary>是否删除，0否，1是</summary>
    public int IsDelete { get; set; }

    /// <summary>入库单 ID</summary>
    public long OrderId { get; set; }

    /// <summary>操作人账号</summary>
    public string? CreateUserId { get; set; }

    /// <summary>操作人姓名</summary>
    public string? CreateUserName { get; set; }

    /// <summary>修改人账号</summary>
    public string? ModifyUserId { get; set; }

    /// <summary>修改人姓名</summary>
    public string? ModifyUserName { get; set; }

    /// <summary>入库时间</summary>
    public DateTime InDate { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }

    /// <summary>修改时间</summary>
    public DateTime ModifyTime { get; set; }
}

/// <summary>
/// 入库记录列表项
/// </summary>
public class InRecordItemResponse
{
    /// <summary>id，也即入库编码</summary>
    public long Id { get; set; }

    /// <summary>申领记录id</summary>
    public long? ApplyListId { get; set; }

    /// <summary>采购深化批次id</summary>
    public long? PurchaseBatchId { get; set; }

    /// <summary>采购深化记录id</summary>
    public long? PurchaseDeepenId { get; set; }

    /// <summary>项目id</summary>
    public long ProjectId { get; set; }

    /// <summary>批次号</summary>
    public string? BatchNo { get; set; }

    /// <summary>材料id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>入库数量</summary>
    public decimal Num { get; set; }

    /// <summary>结余</summary>
    public decimal AfterNum { get; set; }

    /// <summary>可退货数量</summary>
    public decimal CanRefundNum { get; set; }

    /// <summary>状态：1暂存状态，2挂单清点，3已成功入库</summary>
    public InRecordType Type { get; set; }

    /// <summary>存放地/仓库号 入库数量（JSON）</summary>
    public string? LocationDesc { get; set; }

    /// <summary>供应商id</summary>
    public long? ProviderId { get; set; }

    /// <summary>路单号</summary>
    public string? No { get; set; }

    /// <summary>海运批号</summary>
    public string? SeaTransportationBatchNo { get; set; }

    /// <summary>国内采购编码号</summary>
    public string? PurchaseCode { get; set; }

    /// <summary>车牌号</summary>
    public string? PlateNo { get; set; }

    /// <summary>采购单价</summary>
    public decimal? SinglePrice { get; set; }

    /// <summary>货物来源</summary>
    public GoodsSource? InSource { get; set; }

    /// <summary>打印次数</summary>
    public int PrintTimes { get; set; }

    /// <summary>类型:1正常出入库，2直入直出</summary>
    public OpType OpType { get; set; }

    /// <summary>是否删除，0否，1是</summary>
    public int IsDelete { get; set; }

    /// <summary>入库单 ID</summary>
    public long OrderId { get; set; }

    /// <summary>操作人账号</summary>
    public string? CreateUserId { get; set; }

    /// <summary>操作人姓名</summary>
    public string? CreateUserName { get; set; }

    /// <summary>修改人账号</summary>
    public string? ModifyUserId { get; set; }

    /// <summary>修改人姓名</summary>
    public string? ModifyUserName { get; set; }

    /// <summary>入库时间</summary>
    public DateTime InDate { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }

    /// <summary>修改时间</summary>
    public DateTime ModifyTime { get; set; }
}

/// <summary>
/// 入库列表（含库位显示）
/// </summary>
public class InRecordVoResponse : InRecordResponse
{
    /// <summary>库位及数量（由 LocationDesc 解析）</summary>
    public List<LocationItem>? LocationItems => string.IsNullOrWhiteSpace(LocationDesc) ? null : JsonConvert.DeserializeObject<List<LocationItem>>(LocationDesc);

    /// <summary>库位显示文本</summary>
    public string? LocationShowTxt { get; set; }
}

/// <summary>
/// 材料验收单行
/// </summary>
public class InRecordSucceedVoResponse
{
    /// <summary>入库记录 id</summary>
    public long Id { get; set; }

    /// <summary>材料编码</summary>
    public string? MCode { get; set; }

    /// <summary>材料名称</summary>
    public string? MName { get; set; }

    /// <summary>规格型号</summary>
    public string? MSize { get; set; }

    /// <summary>单位</summary>
    public string? UnitName { get; set; }

    /// <summary>入库数量</summary>
    public decimal Num { get; set; }

    /// <summary>材料类型名称</summary>
    public string? MTypeName { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }

    /// <summary>入库时间</summary>
    public DateTime InDate { get; set; }

    /// <summary>路单号</summary>
    public string? No { get; set; }

    /// <summary>车牌号</summary>
    public string? PlateNo { get; set; }
}

/// <summary>
/// 入库流水
/// </summary>
public class InRecordFlowsResponse
{
    /// <summary>入库记录 id</summary>
    public long Id { get; set; }

    /// <summary>采购深化记录id</summary>
    public long? PurchaseDeepenId { get; set; }

    /// <summary>批次号</summary>
    public string? BatchNo { get; set; }

    /// <summary>材料id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>材料编码</summary>
    public string? Number { get; set; }

    /// <summary>名称</summary>
    public string? Name { get; set; }

    /// <summary>材料类型名称</summary>
    public string? MaterialType { get; set; }

    /// <summary>材料名称（型号）</summary>
    public string? MaterialName { get; set; }

    /// <summary>规格型号</summary>
    public string? Model { get; set; }

    /// <summary>规格型号 id</summary>
    public long? ModelId { get; set; }

    /// <summary>单位</summary>
    public string? Unit { get; set; }

    /// <summary>入账单号</summary>
    public string? InAccountNo { get; set; }

    /// <summary>入库时间</summary>
    public DateTime? Time { get; set; }

    /// <summary>出库时间</summary>
    public DateTime? OutDate { get; set; }

    /// <summary>入库时间</summary>
    public DateTime InDate { get; set; }

    /// <summary>入库类型</summary>
    public InRecordType Type { get; set; }

    /// <summary>货物来源</summary>
    public GoodsSource? InSource { get; set; }

    /// <summary>实际入库数量</summary>
    public decimal ActualNum { get; set; }

    /// <summary>数量</summary>
    public decimal Num { get; set; }

    /// <summary>结余</summary>
    public decimal AfterNum { get; set; }

    /// <summary>采购单价</summary>
    public decimal? SinglePrice { get; set; }

    /// <summary>总价值</summary>
    public decimal TotalValue { get; set; }

    /// <summary>含税成本总价值</summary>
    public decimal? BigTotalValue { get; set; }

    /// <summary>含税总价值</summary>
    public decimal? InTaxTotalValue { get; set; }

    /// <summary>存放地/仓库号 入库数量（JSON）</summary>
    public string? LocationDesc { get; set; }

    /// <summary>路单号</summary>
    public string? No { get; set; }

    /// <summary>车牌号</summary>
    public string? PlateNo { get; set; }

    /// <summary>项目id</summary>
    public long ProjectId { get; set; }

    /// <summary>项目名称</summary>
    public string? ProjectName { get; set; }

    /// <summary>是否过期</summary>
    public bool? IsExpire { get; set; }

    /// <summary>未完结批次 id 集合</summary>
    public long[]? BatchIds { get; set; }

    /// <summary>操作人姓名</summary>
    public string? CreateUserName { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }
}

/// <summary>
/// 待入库批次统计
/// </summary>
public class WaitingInBatchStatsResponse
{
    /// <summary>验收完成的批次数</summary>
    public int CheckinFinish { get; set; }

    /// <summary>部分验收的批次数</summary>
    public int CheckinPart { get; set; }

    /// <summary>待验收的批次数</summary>
    public int CheckinPending { get; set; }
}

/// <summary>
/// 待入库批次（采购批次或采购订单）
/// </summary>
public class WaitingInBatchItemResponse
{
    /// <summary>采购批次/采购订单 id</summary>
    public long PurchaseBatchId { get; set; }

    /// <summary>批次号/订单号</summary>
    public string? BatchNo { get; set; }

    /// <summary>单号</summary>
    public string? No { get; set; }

    /// <summary>货物来源</summary>
    public GoodsSource InSource { get; set; }

    /// <summary>批次角色类型</summary>
    public RoleBatchType RoleBatchType { get; set; }

    /// <summary>全部合格数</summary>
    public decimal AllPassNum { get; set; }

    /// <summary>部分合格数</summary>
    public decimal PartPassNum { get; set; }

    /// <summary>总数量</summary>
    public decimal TotalNum { get; set; }

    /// <summary>拒收数</summary>
    public decimal? RejectedNum { get; set; }

    /// <summary>已验收数</summary>
    public decimal CheckinTotalNum { get; set; }

    /// <summary>已入库数</summary>
    public decimal InTotalNum { get; set; }

    /// <summary>退货数</summary>
    public decimal RefundNum { get; set; }

    /// <summary>补货数</summary>
    public decimal ReplenishNum { get; set; }

    /// <summary>材料种数</summary>
    public int MaterialTotalNum { get; set; }

    /// <summary>验收状态</summary>
    public CheckInStatus CheckinState { get; set; }

    /// <summary>入库状态</summary>
    public InStatus InState { get; set; }

    /// <summary>显示状态</summary>
    public ShowStatus ShowState { get; set; }

    /// <summary>材料id</summary>
    public long MaterialNameListId { get; set; }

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

    /// <summary>未入库数量</summary>
    public decimal UnInNum { get; set; }

    /// <summary>供应商名称</summary>
    public string? SupplierName { get; set; }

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

    /// <summary>明细</summary>
    public List<WaitingInBatchItem>? Detail { get; set; }
}

/// <summary>
/// 待入库批次-验收明细
/// </summary>
public class WaitingInBatchCheckInResponse : ILocationDesc<string>
{
    /// <summary>构造空明细</summary>
    public WaitingInBatchCheckInResponse()
    {
    }

    /// <summary>由采购批次及采购深化记录构造验收明细</summary>
    public WaitingInBatchCheckInResponse(long batchId, string batchNo, long purchaseDeepenId, GoodsSource inSource,
        long materialNameListId, string materialName, string model, string unit, string specification, string unkeepType,
        long? companyId, string providerName, decimal? singlePrice, DateTime? realBeginTime, DateTime? realEndTime,
        decimal? purchaseNum, long demanderId, string demanderName, long? providerId, string billNoSeed, string? attachments,
        int? planType, string purchaseCode, int? materialState, ApplyStatus applyState, string sourceDesc, PurchaseSource source,
        PurchaseInSource purchaseInSource, long jobId, int classify, bool isChecked, string caacDescription,
        string chemicalCodeDescription, IEnumerable<LocationItem> locations)
    {
        // BatchId takes the purchase batch id. PurchaseBatchId is a separate nullable property
        // that this constructor never assigns, so it stays null here. Id is not assigned either,
        // so it stays 0, and LocationId, which reads Id, also returns 0 until a caller sets one of
        // them.
        BatchId = batchId;
        BatchNo = batchNo;
        // The parameter is a non-nullable long, so an object built through this constructor always
        // holds a value in the nullable PurchaseDeepenId. If the caller passes 0, the property is
        // 0, not null.
        PurchaseDeepenId = purchaseDeepenId;
        // InSource also comes from a non-nullable parameter, so it is never null after this
        // constructor runs. The parameterless constructor leaves it null.
        InSource = inSource;
        // MaterialNameListId and the next property, MaterialId, both receive the same argument.
        // Passing 42 gives both properties 42. After construction they are independent settable
        // properties, so changing one does not update the other.
        MaterialNameListId = materialNameListId;
        MaterialId = materialNameListId;
        // MaterialName is filled from the caller. MaterialCode, MaterialTypeId, MaterialTypeName
        // and PhotoUrl have no parameter, so they keep their defaults (null or 0) until the caller
        // assigns them.
        MaterialName = materialName;
        Model = model;
        // The parameter named unit is stored in UnitName. The two names differ, so a search for
        // UnitName will not find this argument.
        UnitName = unit;
        // Specification and Model come from separate parameters and are stored separately. Neither
        // is derived from the other.
        Specification = specification;
        UnkeepType = unkeepType;
        // CompanyId is nullable and passed straight through, so a null argument leaves it null.
        CompanyId = companyId;
        ProviderName = providerName;
        // SinglePrice is nullable and may stay null. No price is computed here, and PurchaseNum is
        // not multiplied by it.
        SinglePrice = singlePrice;
        RealBeginTime = realBeginTime;
        RealEndTime = realEndTime;
        // PurchaseNum holds the purchase quantity. The stock-in quantity Num has no parameter, so
        // it starts at 0. Type also keeps its enum default of 0 until a caller sets it.
        PurchaseNum = purchaseNum;
        // DemanderId is a non-nullable long, while DemanderName may be any string the caller
        // supplies. Nothing here checks that the two match.
        DemanderId = demanderId;
        DemanderName = demanderName;
        // ProviderId is nullable, but ProviderName is set by an earlier line. The two are assigned
        // independently, so a provider name can sit next to a null provider id.
        ProviderId = providerId;
        // BillNoSeed is copied unchanged. No bill number is generated from it here.
        BillNoSeed = billNoSeed;
        // Among the string parameters, only attachments is declared nullable (string?), so null
        // can flow into Attachments without a compiler warning. The other string parameters are
        // declared non-nullable.
        Attachments = attachments;
        // PlanType is a nullable int passed straight through. A null argument stays null.
        PlanType = planType;
        PurchaseCode = purchaseCode;
        // MaterialState is also a nullable int copied as given, with no range check.
        MaterialState = materialState;
        // ApplyState is copied from the caller. This constructor does not check the ApplyStatus
        // value against Source or PurchaseInSource.
        ApplyState = applyState;
        SourceDesc = sourceDesc;
        // Source and PurchaseInSource are separate enums set from separate arguments, so their
        // values are stored without any cross-check.
        Source = source;
        PurchaseInSource = purchaseInSource;
        // JobId is copied as given, with no check that it is non-zero.
        JobId = jobId;
        // Classify is stored as a plain int, with no check on its range.
        Classify = classify;
        // IsChecked takes the caller's value. The parameterless constructor leaves it false.
        IsChecked = isChecked;
        // CaacDescription and ChemicalCodeDescription are copied as given, with no formatting or
        // trimming.
        CaacDescription = caacDescription;
        ChemicalCodeDescription = chemicalCodeDescription;
        // ToList builds a new list from the sequence, so adding to or removing from the caller's
        // collection later does not change Locations. The LocationItem objects are the same
        // references, though. A null sequence gives a null Locations. LocationDesc and
        // LocationValue are not derived from these locations here and keep whatever value the
        // caller assigns later.
        Locations = locations?.ToList();
    }

    /// <summary>入库记录 id</summary>
    public long Id { get; set; }

    /// <summary>采购批次 id</summary>
    public long BatchId { get; set; }

    /// <summary>采购深化批次id</summary>
    public long? PurchaseBatchId { get; set; }

    /// <summary>批次号</summary>
    public string? BatchNo { get; set; }

    /// <summary>采购深化记录id</summary>
    public long? PurchaseDeepenId { get; set; }

    /// <summary>货物来源</summary>
    public GoodsSource? InSource { get; set; }

    /// <summary>入库类型</summary>
    public InRecordType Type { get; set; }

    /// <summary>材料id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>材料id</summary>
    public long MaterialId { get; set; }

    /// <summary>材料编码</summary>
    public string? MaterialCode { get; set; }

    /// <summary>材料名称</summary>
    public string? MaterialName { get; set; }

    /// <summary>材料类型id</summary>
    public long MaterialTypeId { get; set; }

    /// <summary>材料类型名称</summary>
    public string? MaterialTypeName { get; set; }

    /// <summary>材料照片</summary>
    public string? PhotoUrl { get; set; }

    /// <summary>单位</summary>
    public string? UnitName { get; set; }

    /// <summary>型号</summary>
    public string? Model { get; set; }

    /// <summary>规格</summary>
    public string? Specification { get; set; }

    /// <summary>保管类型</summary>
    public string? UnkeepType { get; set; }

    /// <summary>入库数量</summary>
    public decimal Num { get; set; }

    /// <summary>采购数量</summary>
    public decimal? PurchaseNum { get; set; }

    /// <summary>采购单价</summary>
    public decimal? SinglePrice { get; set; }

    /// <summary>公司 id</summary>
    public long? CompanyId { get; set; }

    /// <summary>供应商id</summary>
    public long? ProviderId { get; set; }

    /// <summary>供应商名称</summary>
    public string? ProviderName { get; set; }

    /// <summary>实际开始时间</summary>
    public DateTime? RealBeginTime { get; set; }

    /// <summary>实际结束时间</summary>
    public DateTime? RealEndTime { get; set; }

    /// <summary>需求人 id</summary>
    public long DemanderId { get; set; }

    /// <summary>需求人姓名</summary>
    public string? DemanderName { get; set; }

    /// <summary>单据号种子</summary>
    public string? BillNoSeed { get; set; }

    /// <summary>附件</summary>
    public string? Attachments { get; set; }

    /// <summary>计划类型</summary>
    public int? PlanType { get; set; }

    /// <summary>采购编码号</summary>
    public string? PurchaseCode { get; set; }

    /// <summary>物资状态</summary>
    public int? MaterialState { get; set; }

    /// <summary>采购深化状态</summary>
    public ApplyStatus ApplyState { get; set; }

    /// <summary>来源说明</summary>
    public string? SourceDesc { get; set; }

    /// <summary>采购来源</summary>
    public PurchaseSource Source { get; set; }

    /// <summary>采购入库来源</summary>
    public PurchaseInSource PurchaseInSource { get; set; }

    /// <summary>作业 id</summary>
    public long JobId { get; set; }

    /// <summary>分类</summary>
    public int Classify { get; set; }

    /// <summary>是否已选</summary>
    public bool IsChecked { get; set; }

    /// <summary>CAAC 配置说明</summary>
    public string? CaacDescription { get; set; }

    /// <summary>化学品编码配置说明</summary>
    public string? ChemicalCodeDescription { get; set; }

    /// <summary>库位</summary>
    public List<LocationItem>? Locations { get; set; }

    /// <summary>存放地/仓库号 入库数量（JSON）</summary>
    public string LocationDesc { get; set; }

    /// <summary>库位值的归属键（本条明细 id）</summary>
    public long LocationId { get => Id; set => Id = value; }

    /// <summary>库位显示文本</summary>
    public string LocationValue { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }
}
