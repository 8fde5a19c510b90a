using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑采购审核人员（Id 为 0 或不存在时新增）
/// </summary>
public class SetBuyerAuditorRequest
{
    /// <summary>id</summary>
    public long Id { get; set; }

    /// <summary>项目id</summary>
    public long ProjectId { get; set; }

    /// <summary>审核顺序</summary>
    public long Sequence { get; set; }

    /// <summary>审核角色</summary>
    public string? RoleName { get; set; }

    /// <summary>审核人</summary>
    public string? PersonName { get; set; }

    /// <summary>审核人id</summary>
    public string? PersonId { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }
}

/// <summary>
/// 采购审核人员主键
/// </summary>
public class KeyBuyerAuditorRequest
{
    /// <summary>主键 id</summary>
    public long Id { get; set; }
}

/// <summary>
/// 采购审核人员分页查询
/// </summary>
public class PageBuyerAuditorRequest : PageRequest
{
}

/// <summary>
/// 采购审核人员列表查询
/// </summary>
public class ListBuyerAuditorRequest
{
}
