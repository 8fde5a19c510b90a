namespace RenneVik.Warehouse;

/// <summary>
/// 流程记录项
/// </summary>
public class SimpleProcessItem
{
    /// <summary>流程记录 id</summary>
    public long Id { get; set; }

    /// <summary>状态码</summary>
    public int Status { get; set; }

    /// <summary>动作名称</summary>
    public string? Result { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }

    /// <summary>操作人 id</summary>
    public long CreateUserId { get; set; }

    /// <summary>操作人姓名</summary>
    public string? CreateUserName { get; set; }

    /// <summary>操作时间</summary>
    public DateTime CreateTime { get; set; }
}
