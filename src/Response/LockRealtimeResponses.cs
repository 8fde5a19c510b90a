using RenneVik.Enums;

namespace RenneVik.Warehouse.Response;

/// <summary>
/// 实时锁定数据详情
/// </summary>
public class LockRealtimeResponse
{
    /// <summary>主键 id</summary>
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

    /// <summary>操作人账号</summary>
    public string? CreateUserId { get; set; }

    /// <summary>操作人姓名</summary>
    public string? CreateUserName { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }
}

/// <summary>
/// 实时锁定数据列表项
/// </summary>
public class LockRealtimeItemResponse : LockRealtimeResponse
{
}
