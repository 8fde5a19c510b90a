namespace RenneVik.Warehouse;

/// <summary>
/// 审核链中的审核人（Id 为审核人员 id）
/// </summary>
public class Auditor : Auditor<long>
{
}

/// <summary>
/// 审核链中的审核人（Id 的类型可变，如 string）
/// </summary>
public class Auditor<T>
{
    /// <summary>审核人 id</summary>
    public T Id { get; set; }

    /// <summary>审核人名称</summary>
    public string? Name { get; set; }

    /// <summary>审核顺序</summary>
    public int Sequence { get; set; }

    /// <summary>审核角色 id</summary>
    public long RoleId { get; set; }

    /// <summary>是否关键审核人（通过即结束审核）</summary>
    public bool IsApprover { get; set; }
}
