namespace RenneVik.Warehouse.Response;

/// <summary>
/// 申领审核人员详情
/// </summary>
public class ApplyAuditorResponse
{
    /// <summary>id</summary>
    public long Id { get; set; }

    /// <summary>项目id</summary>
    public long ProjectId { get; set; }

    /// <summary>审核顺序</summary>
    public long Sequence { get; set; }

    /// <summary>审核人</summary>
    public string? PersonName { get; set; }

    /// <summary>审核人id</summary>
    public string? PersonId { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }
}

/// <summary>
/// 申领审核人员列表项
/// </summary>
public class ApplyAuditorItemResponse : ApplyAuditorResponse
{
}
