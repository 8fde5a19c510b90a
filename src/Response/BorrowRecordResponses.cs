namespace RenneVik.Warehouse.Response;

/// <summary>
/// 借用记录详情
/// </summary>
public class BorrowRecordResponse
{
    /// <summary>借用记录 id</summary>
    public long Id { get; set; }

    /// <summary>批次号</summary>
    public string? BatchNo { get; set; }

    /// <summary>项目 id</summary>
    public long ProjectId { get; set; }

    /// <summary>材料 id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>借用数量</summary>
    public decimal Num { get; set; }

    /// <summary>结余数量</summary>
    public decimal AfterNum { get; set; }

    /// <summary>状态：1暂存状态，2已借出，3已归还</summary>
    public int Type { get; set; }

    /// <summary>存放地/仓库号 数量描述</summary>
    public string? LocationDesc { get; set; }

    /// <summary>是否删除，0否，1是</summary>
    public int IsDelete { get; set; }

    /// <summary>借用事因</summary>
    public string? Reason { get; set; }

    /// <summary>领用人 id</summary>
    public string? TakeUserId { get; set; }

    /// <summary>领用人姓名</summary>
    public string? TakeUserName { get; set; }

    /// <summary>领用人所在班组 id</summary>
    public string? TakeUserTeamId { get; set; }

    /// <summary>领用人所在班组名称</summary>
    public string? TakeUserTeamName { get; set; }

    /// <summary>创建月份，格式 yyyyMM</summary>
    public int Month { get; set; }

    /// <summary>操作人账号</summary>
    public string? CreateUserId { get; set; }

    /// <summary>操作人姓名</summary>
    public string? CreateUserName { get; set; }

    /// <summary>新增审批人 id</summary>
    public string? AuditUserId { get; set; }

    /// <summary>新增审批人姓名</summary>
    public string? AuditUserName { get; set; }

    /// <summary>是否处理：1已处理，0待处理</summary>
    public int IsHandle { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }

    /// <summary>借用开始时间</summary>
    public DateTime? StartTime { get; set; }

    /// <summary>借用结束时间</summary>
    public DateTime? EndTime { get; set; }
}

/// <summary>
/// 借用记录列表项
/// </summary>
public class BorrowRecordItemResponse : BorrowRecordResponse
{
}
