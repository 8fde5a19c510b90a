using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑供应商
/// </summary>
public class SetProviderRequest
{
    /// <summary>供应商 id（0 表示新增）</summary>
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

    /// <summary>状态：0禁用；1启用（新增时总为启用）</summary>
    public int State { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }
}

/// <summary>
/// 供应商主键
/// </summary>
public class KeyProviderRequest
{
    /// <summary>供应商 id</summary>
    public long Id { get; set; }
}

/// <summary>
/// 供应商分页查询
/// </summary>
public class PageProviderRequest : PageRequest
{
    /// <summary>状态：0禁用；1启用（空表示不限）</summary>
    public int? State { get; set; }

    /// <summary>名称（模糊匹配）</summary>
    public string? Name { get; set; }

    /// <summary>备注（模糊匹配）</summary>
    public string? Remark { get; set; }
}

/// <summary>
/// 供应商列表查询
/// </summary>
public class ListProviderRequest
{
}
