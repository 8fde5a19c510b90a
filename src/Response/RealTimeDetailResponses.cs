using RenneVik.Enums;

namespace RenneVik.Warehouse.Response;

/// <summary>
/// 实时库存明细详情
/// </summary>
public class RealTimeDetailResponse
{
    /// <summary>自增id</summary>
    public long Id { get; set; }

    /// <summary>项目id</summary>
    public long ProjectId { get; set; }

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

    /// <summary>操作人id</summary>
    public string? CreateUserId { get; set; }

    /// <summary>操作人姓名</summary>
    public string? CreateUserName { get; set; }

    /// <summary>事件发生时间</summary>
    public DateTime CreateTime { get; set; }
}

/// <summary>
/// 实时库存明细列表项
/// </summary>
public class RealTimeDetailItemResponse : RealTimeDetailResponse
{
}

/// <summary>
/// 物料明细详情（库存变动记录）
/// </summary>
public class RealTimeDetailVoResponse
{
    /// <summary>明细id</summary>
    public long Id { get; set; }

    /// <summary>事件类型</summary>
    public SummaryDetailEventType EventType { get; set; }

    /// <summary>事件发生时间</summary>
    public DateTime CreateTime { get; set; }

    /// <summary>数量</summary>
    public decimal Num { get; set; }

    /// <summary>结余</summary>
    public decimal AfterNum { get; set; }

    /// <summary>操作人姓名</summary>
    public string? CreateUserName { get; set; }
}

/// <summary>
/// 仓库事件记录（按类型获取的各种事件记录）
/// </summary>
public class WarehouseRecordVoResponse
{
    /// <summary>明细id</summary>
    public long Id { get; set; }

    /// <summary>事件类型</summary>
    public SummaryDetailEventType EventType { get; set; }

    /// <summary>事件发生时间</summary>
    public DateTime CreateTime { get; set; }

    /// <summary>物料编码</summary>
    public string? Code { get; set; }

    /// <summary>物料名称</summary>
    public string? Name { get; set; }

    /// <summary>规格型号</summary>
    public string? MSize { get; set; }

    /// <summary>数量</summary>
    public decimal Num { get; set; }
}
