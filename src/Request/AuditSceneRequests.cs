using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑审核场景
/// </summary>
public class SetAuditSceneRequest
{
    /// <summary>审核场景 ID（0 表示新增）</summary>
    public long Id { get; set; }

    /// <summary>审核场景名称</summary>
    public string? Name { get; set; }

    /// <summary>催促通知类型</summary>
    public int NotificationType { get; set; }

    /// <summary>说明</summary>
    public string? Notes { get; set; }

    /// <summary>起始顺序</summary>
    public int StartSequence { get; set; } = 1;

    /// <summary>必须签名</summary>
    public bool IsMandatorySign { get; set; } = true;
}

/// <summary>
/// 审核场景主键
/// </summary>
public class KeyAuditSceneRequest
{
    /// <summary>审核场景 ID</summary>
    public long Id { get; set; }
}

/// <summary>
/// 审核场景分页查询
/// </summary>
public class PageAuditSceneRequest : PageRequest
{
}

/// <summary>
/// 审核场景列表查询
/// </summary>
public class ListAuditSceneRequest
{
}
