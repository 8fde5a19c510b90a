using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑入库记录
/// </summary>
public class SetInRecordRequest
{
    /// <summary>入库记录 id（0 表示新增）</summary>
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

    /// <summary>暂存标记：1 暂存（待入库，由 AddInRecordIn 入库），0 已入库</summary>
    public int IsHold { get; set; }

    /// <summary>类型:1正常出入库，2直入直出</summary>
    public OpType OpType { get; set; }

    /// <summary>是否删除，0否，1是</summary>
    public int IsDelete { get; set; }

    /// <summary>入库单 ID</summary>
    public long OrderId { get; set; }

    /// <summary>修改人账号</summary>
    public string? ModifyUserId { get; set; }

    /// <summary>修改人姓名</summary>
    public string? ModifyUserName { get; set; }

    /// <summary>入库时间</summary>
    public DateTime InDate { get; set; }
}

/// <summary>
/// 入库记录主键
/// </summary>
public class KeyInRecordRequest
{
    /// <summary>入库记录 id</summary>
    public long Id { get; set; }
}

/// <summary>
/// 入库记录分页查询
/// </summary>
public class PageInRecordRequest : PageRequest
{
}

/// <summary>
/// 入库记录列表查询
/// </summary>
public class ListInRecordRequest
{
}

/// <summary>
/// 入库进库（暂存状态变更为已入库）
/// </summary>
public class AddInRecordInRequest
{
    /// <summary>入库记录 id 集合</summary>
    public List<long> InRecordIds { get; set; } = [];

    /// <summary>入库时间</summary>
    public DateTime InDate { get; set; }
}

/// <summary>
/// 入库流水查询
/// </summary>
public class InRecordFlowsRequest : PageRequest
{
    /// <summary>每页条数（Size 的别名）</summary>
    public int PageSize { get => Size; set => Size = value; }

    /// <summary>采购深化记录id</summary>
    public long PurchaseDeepenId { get; set; }

    /// <summary>项目id</summary>
    public long? ProjectId { get; set; }

    /// <summary>项目名称（模糊匹配）</summary>
    public string? ProjectName { get; set; }

    /// <summary>入库日期区间（两个元素：开始、结束）</summary>
    public List<DateTime>? InDate { get; set; }

    /// <summary>材料类型id（0 表示不限）</summary>
    public long MaterialTypeId { get; set; }

    /// <summary>关键字（材料名称/材料类型名称）</summary>
    public string? KeyWord { get; set; }

    /// <summary>单据关键字（单号/验收单号）</summary>
    public string? RecordKeyWord { get; set; }

    /// <summary>入库类型</summary>
    public InRecordType? Type { get; set; }

    /// <summary>是否过期</summary>
    public bool? IsExpire { get; set; }
}

/// <summary>
/// 待入库批次统计查询
/// </summary>
public class WaitingInBatchStatsRequest : PageRequest
{
    /// <summary>货物来源</summary>
    public GoodsSource? InSource { get; set; }

    /// <summary>货物来源集合</summary>
    public List<GoodsSource>? InSourceList { get; set; }
}

/// <summary>
/// 待入库批次分页查询
/// </summary>
public class WaitingInBatchRequest : WaitingInBatchStatsRequest
{
    /// <summary>验收状态</summary>
    public CheckInStatus? CheckinState { get; set; }

    /// <summary>批次号</summary>
    public string? BatchNo { get; set; }
}

/// <summary>
/// 根据物料获取待验收列表查询
/// </summary>
public class WaitingCheckInMaterialRequest : WaitingInBatchRequest
{
    /// <summary>页码（Page 的别名）</summary>
    public int PageNo { get => Page; set => Page = value; }

    /// <summary>每页条数（Size 的别名）</summary>
    public int PageSize { get => Size; set => Size = value; }

    /// <summary>材料id</summary>
    public long? MaterialNameListId { get; set; }

    /// <summary>供应商id</summary>
    public long? ProviderId { get; set; }

    /// <summary>海运批号</summary>
    public string? SeaTransportationBatchNo { get; set; }

    /// <summary>发货日期区间（两个元素：开始、结束）</summary>
    public DateTime[]? ShipmentDateRange { get; set; }

    /// <summary>存放库位id</summary>
    public long? StorageLocationId { get; set; }
}
