namespace RenneVik.Warehouse.Response;

/// <summary>
/// 验收记录详情
/// </summary>
public class CheckinRecordResponse
{
    /// <summary>id</summary>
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

    /// <summary>验收结果：1部分验收，2全部验收</summary>
    public CheckInResult CheckinResult { get; set; }

    /// <summary>是否二次验收：0否，1是</summary>
    public int IsSecondCheckin { get; set; }

    /// <summary>存放地/仓库号 入库数量（JSON）</summary>
    public string? LocationDesc { get; set; }

    /// <summary>采购单价</summary>
    public decimal? SinglePrice { get; set; }

    /// <summary>操作人账号</summary>
    public string? CreateUserId { get; set; }

    /// <summary>操作人姓名</summary>
    public string? CreateUserName { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }
}

/// <summary>
/// 验收记录列表项
/// </summary>
public class CheckinRecordItemResponse : CheckinRecordResponse
{
}

/// <summary>
/// 验收流水分页行
/// </summary>
public class CheckinRecordPageVoResponse
{
    /// <summary>客户名称</summary>
    public string? CustomerName { get; set; }

    /// <summary>产品信息</summary>
    public string? ProductInfo { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }
}

/// <summary>
/// 验收流水分页及汇总
/// </summary>
public class CheckinRecordPageSummaryVoResponse
{
    /// <summary>客户 id（过滤条件中取得，0 表示未指定）</summary>
    public long CustomerId { get; set; }

    /// <summary>验收流水分页</summary>
    public IPagedList<CheckinRecordPageVoResponse>? Page { get; set; }

    /// <summary>按验收结果汇总的数量</summary>
    public List<RenneVik.Request.KeyValue<CheckInResult, int>> Summaries { get; set; } = [];
}
