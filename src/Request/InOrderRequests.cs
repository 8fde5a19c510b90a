namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑入库单
/// </summary>
public class SetInOrderRequest
{
    /// <summary>入库单 ID（0 表示新增）</summary>
    public long Id { get; set; }

    /// <summary>入库单编号</summary>
    public string? OrderNo { get; set; }

    /// <summary>供应商ID</summary>
    public long ProviderId { get; set; }

    /// <summary>项目 ID</summary>
    public long ProjectId { get; set; }

    /// <summary>项目名称</summary>
    public string? ProjectName { get; set; }

    /// <summary>地址</summary>
    public string? Address { get; set; }

    /// <summary>状态：0-待审核 1-审核中 2-通过审核 3-拒绝</summary>
    public InOrderStatus Status { get; set; }

    /// <summary>审核流程明细 ID</summary>
    public long AuditProcessId { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }
}

/// <summary>
/// 入库单主键
/// </summary>
public class KeyInOrderRequest
{
    /// <summary>入库单 ID</summary>
    public long Id { get; set; }
}

/// <summary>
/// 入库单列表查询
/// </summary>
public class ListInOrderRequest
{
}
