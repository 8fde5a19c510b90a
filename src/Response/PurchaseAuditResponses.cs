namespace RenneVik.Warehouse.Response;

/// <summary>
/// 审核检查结果
/// </summary>
public class CheckAuditResponse
{
    /// <summary>能否审核</summary>
    public bool Result { get; set; }

    /// <summary>当前待审步骤</summary>
    public int Sequence { get; set; }

    /// <summary>当前用户最近一次的审核签名</summary>
    public string? Sign { get; set; }
}

/// <summary>
/// 批量审核检查结果
/// </summary>
public class CheckAuditsResponse
{
    /// <summary>各记录的检查结果</summary>
    public IEnumerable<CheckAuditItem> Items { get; set; } = [];

    /// <summary>当前用户最近一次的审核签名</summary>
    public string? Sign { get; set; }
}
