namespace RenneVik.Warehouse;

/// <summary>
/// 流转记录项（操作流转记录的展示形式）
/// </summary>
public class ProcessItem
{
    /// <summary>流转记录 id</summary>
    public long Id { get; set; }

    /// <summary>状态值</summary>
    public int Status { get; set; }

    /// <summary>状态名称</summary>
    public string? StatusName { get; set; }

    /// <summary>状态描述</summary>
    public string? StatusDescription { get; set; }

    /// <summary>状态语言键</summary>
    public string? StatusLanguage { get; set; }

    /// <summary>结果</summary>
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
