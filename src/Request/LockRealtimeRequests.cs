using RenneVik.Enums;
using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑实时锁定数据
/// </summary>
public class SetLockRealtimeRequest
{
    /// <summary>主键 id（0 表示新增）</summary>
    public long Id { get; set; }

    /// <summary>项目id</summary>
    public long ProjectId { get; set; }

    /// <summary>事件类型：1入库，2出库，3盘点，4报废，5退库，6退货</summary>
    public SummaryDetailEventType EventType { get; set; }

    /// <summary>原始事件记录id（比如入库单、出库单、补录记录id）</summary>
    public long OriginId { get; set; }

    /// <summary>位置id，可以为空</summary>
    public long? LocationId { get; set; }

    /// <summary>材料id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>锁定数量</summary>
    public decimal Num { get; set; }
}

/// <summary>
/// 实时锁定数据主键
/// </summary>
public class KeyLockRealtimeRequest
{
    /// <summary>主键 id</summary>
    public long Id { get; set; }
}

/// <summary>
/// 实时锁定数据分页查询
/// </summary>
public class PageLockRealtimeRequest : PageRequest
{
}

/// <summary>
/// 实时锁定数据列表查询
/// </summary>
public class ListLockRealtimeRequest
{
}
