using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑验收记录
/// </summary>
public class SetCheckinRecordRequest
{
    /// <summary>验收记录 id（0 表示新增）</summary>
    public long Id { get; set; }

    /// <summary>采购深化记录id</summary>
    public long? PurchaseDeepenId { get; set; }

    /// <summary>项目id</summary>
    public long ProjectId { get; set; }

    /// <summary>货物来源：1当地集采，2项目调拨入库，3国内物资入库，4国内集采</summary>
    public GoodsSource InSource { get; set; }

    /// <summary>采购批次</summary>
    public string? PurchaseBatchNo { get; set; }

    /// <summary>材料id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>供应商id</summary>
    public long? ProviderId { get; set; }

    /// <summary>车牌号</summary>
    public string? PlateNo { get; set; }

    /// <summary>路单号</summary>
    public string? No { get; set; }

    /// <summary>海运批号</summary>
    public string? SeaTransportationBatchNo { get; set; }

    /// <summary>采购编码号</summary>
    public string? PurchaseCode { get; set; }

    /// <summary>采购数量</summary>
    public decimal RealPurchaseNum { get; set; }

    /// <summary>配送数量</summary>
    public decimal DeliveryNum { get; set; }

    /// <summary>合格数量</summary>
    public decimal PassNum { get; set; }

    /// <summary>是否可以退货，1是，0否</summary>
    public int CanRefund { get; set; }

    /// <summary>是否可以补货，1是，0否</summary>
    public int CanReplenish { get; set; }

    /// <summary>规格匹配，1是，0否</summary>
    public int? SizeMatch { get; set; }

    /// <summary>外观完好，1是，0否</summary>
    public int? AppearanceGood { get; set; }

    /// <summary>外观规格描述</summary>
    public string? AppearanceDesc { get; set; }

    /// <summary>物料照片,多个之间用逗号分割</summary>
    public string? MaterialPhotoUrl { get; set; }

    /// <summary>路单照片,多个之间用逗号分割</summary>
    public string? NoPhotoUrl { get; set; }

    /// <summary>验收凭证,多个之间用逗号分割</summary>
    public string? CheckinPhotoUrl { get; set; }

    /// <summary>其它附件,多个之间用逗号分割</summary>
    public string? OtherPhotoUrl { get; set; }

    /// <summary>验收结果</summary>
    public CheckInResult CheckinResult { get; set; }

    /// <summary>是否二次验收：0否，1是</summary>
    public int IsSecondCheckin { get; set; }

    /// <summary>存放地/仓库号 入库数量（JSON）</summary>
    public string? LocationDesc { get; set; }

    /// <summary>采购单价</summary>
    public decimal? SinglePrice { get; set; }
}

/// <summary>
/// 验收记录主键
/// </summary>
public class KeyCheckinRecordRequest
{
    /// <summary>验收记录 id</summary>
    public long Id { get; set; }
}

/// <summary>
/// 验收记录分页查询
/// </summary>
public class PageCheckinRecordRequest : PageRequest
{
}

/// <summary>
/// 验收记录列表查询
/// </summary>
public class ListCheckinRecordRequest
{
}

/// <summary>
/// 验收流水分页查询（按字段过滤）
/// </summary>
public class CheckinPageParamRequest : PageRequest
{
    /// <summary>过滤条件</summary>
    public List<FieldFilter>? Filters { get; set; }

    /// <summary>
    /// 单个字段过滤条件
    /// </summary>
    public class FieldFilter
    {
        /// <summary>字段名</summary>
        public string? Field { get; set; }

        /// <summary>过滤值</summary>
        public string? Value { get; set; }
    }
}

/// <summary>
/// 配送-验收（批量新增入库验收记录）
/// </summary>
public class CheckinRecordAddBatchRequest
{
    /// <summary>货物来源</summary>
    public GoodsSource InSource { get; set; }

    /// <summary>采购批次id（外系统验收时可空）</summary>
    public long? PurchaseBatchId { get; set; }

    /// <summary>采购批次号</summary>
    public string? PurchaseBatchNo { get; set; }

    /// <summary>供应商id</summary>
    public long? ProviderId { get; set; }

    /// <summary>车牌号</summary>
    public string? PlateNo { get; set; }

    /// <summary>路单号</summary>
    public string? No { get; set; }

    /// <summary>海运批号</summary>
    public string? SeaTransportationBatchNo { get; set; }

    /// <summary>采购编码号</summary>
    public string? PurchaseCode { get; set; }

    /// <summary>是否可以退货</summary>
    public bool CanRefund { get; set; }

    /// <summary>规格匹配</summary>
    public bool SizeMatch { get; set; }

    /// <summary>外观规格描述</summary>
    public string? AppearanceDesc { get; set; }

    /// <summary>物料照片,多个之间用逗号分割</summary>
    public string? MaterialPhotoUrl { get; set; }

    /// <summary>路单照片,多个之间用逗号分割</summary>
    public string? NoPhotoUrl { get; set; }

    /// <summary>验收凭证,多个之间用逗号分割</summary>
    public string? CheckinPhotoUrl { get; set; }

    /// <summary>其它附件,多个之间用逗号分割</summary>
    public string? OtherPhotoUrl { get; set; }

    /// <summary>验收明细</summary>
    public List<WaitingCheckAndAcceptNumItem>? Items { get; set; }
}
