using RenneVik.Enums;

namespace RenneVik.Warehouse.Response;

/// <summary>
/// 申领记录流程明细详情
/// </summary>
public class ApplyListProcessResponse
{
    /// <summary>id</summary>
    public long Id { get; set; }

    /// <summary>项目id</summary>
    public long ProjectId { get; set; }

    /// <summary>申领记录id</summary>
    public long ApplyListId { get; set; }

    /// <summary>处理结果</summary>
    public string? Result { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }

    /// <summary>申领状态</summary>
    public ApplyStatus ApplyState { get; set; }

    /// <summary>操作人账号</summary>
    public string? CreateUserId { get; set; }

    /// <summary>操作人姓名</summary>
    public string? CreateUserName { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }
}

/// <summary>
/// 申领记录流程明细列表项
/// </summary>
public class ApplyListProcessItemResponse : ApplyListProcessResponse
{
}
