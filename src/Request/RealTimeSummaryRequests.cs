using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑实时库存汇总
/// </summary>
public class SetRealTimeSummaryRequest
{
    /// <summary>自增id（0 表示新增）</summary>
    public long Id { get; set; }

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

    /// <summary>位置描述信息（LocationItem 数组的 JSON）</summary>
    public string? LocationDesc { get; set; }
}

/// <summary>
/// 实时库存汇总主键
/// </summary>
public class KeyRealTimeSummaryRequest
{
    /// <summary>自增id</summary>
    public long Id { get; set; }
}

/// <summary>
/// 实时库存汇总分页查询
/// </summary>
public class PageRealTimeSummaryRequest : PageRequest
{
}

/// <summary>
/// 实时库存汇总列表查询
/// </summary>
public class ListRealTimeSummaryRequest
{
}

/// <summary>
/// 物资汇总（实时库存）分页查询
/// </summary>
public class QueryInventoryDataRequest : PageRequest
{
    /// <summary>关键字（物料名称或编码）</summary>
    public string? KeyWord { get; set; }

    /// <summary>物料分类id（含子分类）</summary>
    public long MaterialTypeId { get; set; }

    /// <summary>是否只显示我的常用</summary>
    public bool IsMyCollection { get; set; }

    /// <summary>是否申领类（true 申领，false 备料）</summary>
    public bool IsApplyTask { get; set; }
}

/// <summary>
/// 领用物资（特殊物资）实时库存分页查询
/// </summary>
public class QueryApplyDataRequest : QueryInventoryDataRequest
{
    /// <summary>是否只显示最近使用</summary>
    public bool IsRecentlyUsed { get; set; }
}
