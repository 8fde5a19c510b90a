namespace RenneVik.Warehouse.Response;

/// <summary>
/// 采购订单审核人员详情
/// </summary>
public class PurchaseOrderAuditorResponse
{
    /// <summary>主键 ID</summary>
    public long Id { get; set; }

    /// <summary>审核顺序</summary>
    public int Sequence { get; set; }

    /// <summary>审核角色</summary>
    public string? RoleName { get; set; }

    /// <summary>审核人 ID</summary>
    public long PersonnelId { get; set; }

    /// <summary>审核人姓名</summary>
    public string? Name { get; set; }

    /// <summary>项目id</summary>
    public long ProjectId { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }
}

/// <summary>
/// 采购订单审核人员列表项
/// </summary>
public class PurchaseOrderAuditorItemResponse : PurchaseOrderAuditorResponse
{
}
