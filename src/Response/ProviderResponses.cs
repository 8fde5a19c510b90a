namespace RenneVik.Warehouse.Response;

/// <summary>
/// 供应商详情
/// </summary>
public class ProviderResponse
{
    /// <summary>供应商 id</summary>
    public long Id { get; set; }

    /// <summary>名称</summary>
    public string? Name { get; set; }

    /// <summary>联系人</summary>
    public string? ContractPersonName { get; set; }

    /// <summary>电话</summary>
    public string? Phone { get; set; }

    /// <summary>公司法人</summary>
    public string? LegalPersonName { get; set; }

    /// <summary>公司地址</summary>
    public string? Address { get; set; }

    /// <summary>经营范围</summary>
    public string? Scope { get; set; }

    /// <summary>开户银行</summary>
    public string? Bank { get; set; }

    /// <summary>银行账号</summary>
    public string? AccountNumber { get; set; }

    /// <summary>税号</summary>
    public string? TaxNo { get; set; }

    /// <summary>状态：0禁用；1启用</summary>
    public int State { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }

    /// <summary>项目 id</summary>
    public long ProjectId { get; set; }

    /// <summary>是否删除，0否，1是</summary>
    public int IsDelete { get; set; }

    /// <summary>操作人账号</summary>
    public string? CreateUserId { get; set; }

    /// <summary>操作人姓名</summary>
    public string? CreateUserName { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }
}

/// <summary>
/// 供应商列表项
/// </summary>
public class ProviderItemResponse : ProviderResponse
{
}
