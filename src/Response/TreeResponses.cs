namespace RenneVik.Warehouse.Response;

/// <summary>
/// 树节点基类（ParentId 为 0 表示根）
/// </summary>
/// <typeparam name="T">节点类型</typeparam>
public class BaseTreeVoResponse<T> where T : BaseTreeVoResponse<T>
{
    /// <summary>主键</summary>
    public long Id { get; set; }

    /// <summary>父级id</summary>
    public long ParentId { get; set; }

    /// <summary>子节点（叶子节点为空）</summary>
    public List<T>? Children { get; set; }
}
