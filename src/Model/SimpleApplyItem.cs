namespace RenneVik.Warehouse;

/// <summary>
/// 申领记录简要信息（发送消息用）
/// </summary>
public class SimpleApplyItem
{
    /// <summary>申领记录 id</summary>
    public long Id { get; set; }

    /// <summary>项目 id</summary>
    public long ProjectId { get; set; }

    /// <summary>物料编码</summary>
    public string? Code { get; set; }

    /// <summary>物料名称</summary>
    public string? MaterialName { get; set; }

    /// <summary>申领人（创建人）id</summary>
    public long CreateUserId { get; set; }

    /// <summary>申领人（创建人）姓名</summary>
    public string? CreateUserName { get; set; }
}
