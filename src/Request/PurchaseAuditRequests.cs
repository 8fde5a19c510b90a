namespace RenneVik.Warehouse.Request;

/// <summary>
/// 审核检查：当前用户能否审核指定场景下的一条记录
/// </summary>
public class CheckAuditRequest
{
    /// <summary>审核对象 id</summary>
    public long Id { get; set; }

    /// <summary>审核场景 id</summary>
    public int SceneId { get; set; }

    /// <summary>审核顺序（0 表示不限定步骤）</summary>
    public int Sequence { get; set; }
}

/// <summary>
/// 批量审核检查
/// </summary>
public class CheckAuditsRequest
{
    /// <summary>审核对象 id 集合</summary>
    public List<long> Ids { get; set; } = [];

    /// <summary>审核场景 id</summary>
    public int SceneId { get; set; }

    /// <summary>审核顺序（0 表示不限定步骤）</summary>
    public int Sequence { get; set; }
}

/// <summary>
/// 签名审核
/// </summary>
public class AuditRequest
{
    /// <summary>审核对象 id</summary>
    public long Id { get; set; }

    /// <summary>审核场景 id</summary>
    public int SceneId { get; set; }

    /// <summary>审核顺序（须等于当前待审步骤）</summary>
    public int Sequence { get; set; }

    /// <summary>审核结果：见 AuditResult（Agreed 通过；Reject 驳回）</summary>
    public int Result { get; set; }

    /// <summary>审核签名</summary>
    public string? Sign { get; set; }

    /// <summary>审核意见</summary>
    public string? Remark { get; set; }

    /// <summary>审核数量</summary>
    public decimal AuditNum { get; set; }

    /// <summary>审核人 id（为空时取当前用户）</summary>
    public long UserId { get; set; }

    /// <summary>审核人姓名（为空时取当前用户）</summary>
    public string? UserName { get; set; }

    /// <summary>审核栏位（1..4）：即审核顺序；映射到审核主体请求的 AuditType</summary>
    public int AuditType => Sequence;

    /// <summary>是否通过：Result 为 Agreed；映射到审核主体请求的 Agree</summary>
    public bool Agree => Result == (int)RenneVik.Enums.AuditResult.Agreed;
}

/// <summary>
/// 批量签名审核
/// </summary>
public class AuditsRequest
{
    /// <summary>审核场景 id</summary>
    public int SceneId { get; set; }

    /// <summary>审核结果：见 AuditResult</summary>
    public int Result { get; set; }

    /// <summary>审核签名</summary>
    public string? Sign { get; set; }

    /// <summary>审核意见</summary>
    public string? Remark { get; set; }

    /// <summary>审核项（取 Id、AuditNum、Sequence）</summary>
    public List<AuditRequest> Items { get; set; } = [];
}

/// <summary>
/// 催促审核
/// </summary>
public class UrgeReviewRequest
{
    /// <summary>审核对象 id</summary>
    public long Id { get; set; }

    /// <summary>审核场景 id</summary>
    public int SceneId { get; set; }
}
