namespace RenneVik.Warehouse.Response;

/// <summary>
/// 领取对象详情
/// </summary>
public class ApplyObjectResponse
{
    /// <summary>id</summary>
    public long Id { get; set; }

    /// <summary>申领记录id</summary>
    public long ApplyListId { get; set; }

    /// <summary>出库记录id</summary>
    public long OutRecordId { get; set; }

    /// <summary>状态</summary>
    public int State { get; set; }

    /// <summary>申领数量</summary>
    public decimal ApplyNum { get; set; }

    /// <summary>审批数量</summary>
    public decimal AuditNum { get; set; }

    /// <summary>领取人id</summary>
    public long UserId { get; set; }

    /// <summary>领取人姓名</summary>
    public string? UserName { get; set; }

    /// <summary>班组id</summary>
    public long TeamId { get; set; }

    /// <summary>班组名称</summary>
    public string? TeamName { get; set; }

    /// <summary>领取时间</summary>
    public DateTime DrawTime { get; set; }
}

/// <summary>
/// 领取对象列表项
/// </summary>
public class ApplyObjectItemResponse : ApplyObjectResponse
{
}
