using RenneVik.Enums;
using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑实时库存明细
/// </summary>
public class SetRealTimeDetailRequest
{
    /// <summary>自增id（0 表示新增）</summary>
    public long Id { get; set; }

    /// <summary>汇总表记录id</summary>
    public long SummaryId { get; set; }

    /// <summary>事件类型：1入库，2出库，3盘点，4报废，5退库，6退货，7借用，8归还</summary>
    public SummaryDetailEventType EventType { get; set; }

    /// <summary>1：盘盈，0：盘亏，可以为null</summary>
    public int? IsCheckWin { get; set; }

    /// <summary>原始事件记录id</summary>
    public long OriginId { get; set; }

    /// <summary>数量</summary>
    public decimal Num { get; set; }

    /// <summary>结余</summary>
    public decimal AfterNum { get; set; }
}

/// <summary>
/// 实时库存明细主键
/// </summary>
public class KeyRealTimeDetailRequest
{
    /// <summary>自增id</summary>
    public long Id { get; set; }
}

/// <summary>
/// 实时库存明细分页查询
/// </summary>
public class PageRealTimeDetailRequest : PageRequest
{
}

/// <summary>
/// 实时库存明细列表查询
/// </summary>
public class ListRealTimeDetailRequest
{
}

/// <summary>
/// 按库存事件（出库、报废、盘点、退库、退货等）增加库存明细
/// </summary>
public class AddRealTimeDetailRequest
{
    /// <summary>原始事件记录id</summary>
    public long Id { get; set; }

    /// <summary>材料id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>本次事件的总成本（金额）</summary>
    public decimal Price { get; set; }

    /// <summary>数量（盘点时为盘点后库存数量）</summary>
    public decimal Num { get; set; }

    /// <summary>涉及的存放位置及数量</summary>
    public List<LocationItem>? LocationItems { get; set; }
}

/// <summary>
/// 按类型分页获取各种事件记录
/// </summary>
public class BIGetEventLogByTypeParamRequest : PageRequest
{
    /// <summary>事件类型（空表示不限）</summary>
    public SummaryDetailEventType? Type { get; set; }

    /// <summary>发生日期（按天匹配，空表示不限）</summary>
    public DateTime? StartTime { get; set; }
}

/// <summary>
/// 分页查询物料明细详情
/// </summary>
public class QueryRealTimeDetailRequest : PageRequest
{
    /// <summary>实时库存汇总id（0 表示不限）</summary>
    public long Id { get; set; }

    /// <summary>事件类型（空表示不限）</summary>
    public SummaryDetailEventType? EventType { get; set; }

    /// <summary>发生月份（按月匹配，空表示不限）</summary>
    public DateTime? CreateTime { get; set; }

    /// <summary>true：盘盈，false：盘亏（空表示不限）</summary>
    public bool? IsCheckWin { get; set; }
}
