using RenneVik.Enums;
using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑申领记录流程明细
/// </summary>
public class SetApplyListProcessRequest
{
    /// <summary>id（0 表示新增）</summary>
    public long Id { get; set; }

    /// <summary>项目id</summary>
    public long ProjectId { get; set; }

    /// <summary>申领记录id</summary>
    public long ApplyListId { get; set; }

    /// <summary>处理结果</summary>
    public string? Result { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }

    /// <summary>申领状态</summary>
    public ApplyStatus ApplyState { get; set; }
}

/// <summary>
/// 申领记录流程明细主键
/// </summary>
public class KeyApplyListProcessRequest
{
    /// <summary>id</summary>
    public long Id { get; set; }
}

/// <summary>
/// 申领记录流程明细分页查询
/// </summary>
public class PageApplyListProcessRequest : PageRequest
{
}

/// <summary>
/// 申领记录流程明细列表查询
/// </summary>
public class ListApplyListProcessRequest
{
}
