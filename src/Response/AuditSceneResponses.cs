namespace RenneVik.Warehouse.Response;

/// <summary>
/// 审核场景详情
/// </summary>
public class AuditSceneResponse
{
    /// <summary>审核场景 ID</summary>
    public long Id { get; set; }

    /// <summary>审核场景名称</summary>
    public string? Name { get; set; }

    /// <summary>催促通知类型</summary>
    public int NotificationType { get; set; }

    /// <summary>说明</summary>
    public string? Notes { get; set; }

    /// <summary>起始顺序</summary>
    public int StartSequence { get; set; }

    /// <summary>必须签名</summary>
    public bool IsMandatorySign { get; set; }
}

/// <summary>
/// 审核场景列表项
/// </summary>
public class AuditSceneItemResponse : AuditSceneResponse
{
}
