using RenneVik.Enums;
using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑操作流转记录
/// </summary>
public class SetWorkflowRecordRequest
{
    /// <summary>流转记录 id（0 表示新增）</summary>
    public long Id { get; set; }

    /// <summary>状态值</summary>
    public int Status { get; set; }

    /// <summary>状态英文名称</summary>
    public string? StatusName { get; set; }

    /// <summary>状态描述</summary>
    public string? StatusDescription { get; set; }

    /// <summary>状态语言键名</summary>
    public string? StatusLanguage { get; set; }

    /// <summary>流程结果</summary>
    public string? Result { get; set; }

    /// <summary>意见/备注</summary>
    public string? Notes { get; set; }

    /// <summary>流转对象类型</summary>
    public SubjectType SubjectType { get; set; }

    /// <summary>流转对象 id</summary>
    public long SubjectId { get; set; }
}

/// <summary>
/// 操作流转记录主键
/// </summary>
public class KeyWorkflowRecordRequest
{
    /// <summary>流转记录 id</summary>
    public long Id { get; set; }
}

/// <summary>
/// 操作流转记录分页查询
/// </summary>
public class PageWorkflowRecordRequest : PageRequest
{
}

/// <summary>
/// 操作流转记录列表查询
/// </summary>
public class ListWorkflowRecordRequest
{
}

/// <summary>
/// 写入操作流转记录（状态为原始值，枚举类型由 StatusType 给出）
/// </summary>
public class WriteWorkflowRecordRequest
{
    /// <summary>状态值</summary>
    public int Status { get; set; }

    /// <summary>状态所属的枚举类型</summary>
    public Type StatusType { get; set; } = null!;

    /// <summary>流程结果（空时取状态描述）</summary>
    public string? Result { get; set; }

    /// <summary>意见/备注（空时取流程结果）</summary>
    public string? Notes { get; set; }

    /// <summary>流转对象类型</summary>
    public SubjectType SubjectType { get; set; }

    /// <summary>流转对象 id</summary>
    public long SubjectId { get; set; }
}

/// <summary>
/// 写入操作流转记录（状态为枚举值）
/// </summary>
public class WriteWorkflowRecordRequest<TStatus> where TStatus : Enum
{
    /// <summary>状态</summary>
    public TStatus Status { get; set; } = default!;

    /// <summary>流程结果（空时取状态描述）</summary>
    public string? Result { get; set; }

    /// <summary>意见/备注（空时取流程结果）</summary>
    public string? Notes { get; set; }

    /// <summary>流转对象类型</summary>
    public SubjectType SubjectType { get; set; }

    /// <summary>流转对象 id</summary>
    public long SubjectId { get; set; }
}
