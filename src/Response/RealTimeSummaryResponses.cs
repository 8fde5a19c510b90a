namespace RenneVik.Warehouse.Response;

/// <summary>
/// 实时库存汇总详情
/// </summary>
public class RealTimeSummaryResponse
{
    /// <summary>自增id</summary>
    public long Id { get; set; }

    /// <summary>项目id</summary>
    public long ProjectId { get; set; }

    /// <summary>材料id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>现库存数量</summary>
    public decimal Num { get; set; }

    /// <summary>锁定数量</summary>
    public decimal LockNum { get; set; }

    /// <summary>可用数量</summary>
    public decimal AvailableNum { get; set; }

    /// <summary>库存单价</summary>
    public decimal? PerPrice { get; set; }

    /// <summary>现库存成本</summary>
    public decimal Cost { get; set; }

    /// <summary>总库存成本</summary>
    public decimal TotalCost { get; set; }

    /// <summary>入库数量</summary>
    public decimal TotalInNum { get; set; }

    /// <summary>出库数量</summary>
    public decimal TotalOutNum { get; set; }

    /// <summary>总出库成本</summary>
    public decimal TotalOutCost { get; set; }

    /// <summary>借出数量</summary>
    public decimal TotalBorrowNum { get; set; }

    /// <summary>归还数量</summary>
    public decimal TotalBorrowBackNum { get; set; }

    /// <summary>退货数量</summary>
    public decimal TotalRefundNum { get; set; }

    /// <summary>退库数量</summary>
    public decimal TotalBackNum { get; set; }

    /// <summary>盘亏</summary>
    public decimal CheckLostNum { get; set; }

    /// <summary>总盘亏成本</summary>
    public decimal TotalLostCost { get; set; }

    /// <summary>盘盈</summary>
    public decimal CheckWinNum { get; set; }

    /// <summary>总盘盈成本</summary>
    public decimal TotalWinCost { get; set; }

    /// <summary>废旧数量</summary>
    public decimal DamageNum { get; set; }

    /// <summary>总废旧成本</summary>
    public decimal TotalDamageCost { get; set; }

    /// <summary>位置描述信息</summary>
    public string? LocationDesc { get; set; }
}

/// <summary>
/// 实时库存汇总列表项
/// </summary>
public class RealTimeSummaryItemResponse : RealTimeSummaryResponse
{
}

/// <summary>
/// 物资汇总（实时库存）分页项
/// </summary>
public class InventoryDataVoResponse
{
    /// <summary>实时库存汇总id</summary>
    public long Id { get; set; }

    /// <summary>物料id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>物料编码</summary>
    public string? Code { get; set; }

    /// <summary>物料名称</summary>
    public string? Name { get; set; }

    /// <summary>规格</summary>
    public string? MSize { get; set; }

    /// <summary>单位</summary>
    public string? UnitName { get; set; }

    /// <summary>图片url</summary>
    public string? PhotoUrl { get; set; }

    /// <summary>库存数量</summary>
    public decimal Num { get; set; }

    /// <summary>锁定数量</summary>
    public decimal LockNum { get; set; }

    /// <summary>可用数量</summary>
    public decimal AvailableNum { get; set; }

    /// <summary>物料分类id</summary>
    public long TypeId { get; set; }

    /// <summary>物料分类名称</summary>
    public string? TypeName { get; set; }

    /// <summary>存放位置及数量</summary>
    public List<LocationItem>? LocationItems { get; set; }

    /// <summary>带位置名称的位置描述（JSON）</summary>
    public string? LocationDescJSONStrWithName { get; set; }

    /// <summary>位置显示文本</summary>
    public string? LocationShowTxt { get; set; }

    /// <summary>锁定库存记录</summary>
    public List<LockRealTimeVoResponse>? LockRealTimeVos { get; set; }
}

/// <summary>
/// 领用物资（特殊物资）实时库存分页项
/// </summary>
public class ApplyForDataVoResponse : InventoryDataVoResponse
{
}
