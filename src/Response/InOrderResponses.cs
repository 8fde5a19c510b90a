namespace RenneVik.Warehouse.Response;

/// <summary>
/// 入库单详情
/// </summary>
public class InOrderResponse
{
    /// <summary>入库单 ID</summary>
    public long Id { get; set; }

    /// <summary>入库单编号</summary>
    public string? OrderNo { get; set; }

    /// <summary>供应商ID</summary>
    public long ProviderId { get; set; }

    /// <summary>供应商名称</summary>
    public string? ProviderName { get; set; }

    /// <summary>项目 ID</summary>
    public long ProjectId { get; set; }

    /// <summary>项目名称</summary>
    public string? ProjectName { get; set; }

    /// <summary>地址</summary>
    public string? Address { get; set; }

    /// <summary>状态：0-待审核 1-审核中 2-通过审核 3-拒绝</summary>
    public InOrderStatus Status { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }

    /// <summary>创建人姓名</summary>
    public string? CreateUserName { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }

    /// <summary>入库记录集合</summary>
    public List<SimpleInRecord> Records { get; set; } = [];

    /// <summary>操作流转记录集合</summary>
    public List<ProcessItem> Processes { get; set; } = [];

    /// <summary>审核签名（最近一次驳回之后的）</summary>
    public List<AuditSign> AuditSigns { get; set; } = [];
}

/// <summary>
/// 入库单列表项
/// </summary>
public class InOrderItemResponse
{
    /// <summary>入库单 ID</summary>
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

    /// <summary>创建人</summary>
    public long CreateBy { get; set; }

    /// <summary>创建人姓名</summary>
    public string? CreateUserName { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }

    /// <summary>修改人</summary>
    public long ModifyBy { get; set; }

    /// <summary>修改时间</summary>
    public DateTime ModifyTime { get; set; }
}
