using RenneVik.Enums;

namespace RenneVik.Warehouse.Response;

/// <summary>
/// 操作流转记录详情
/// </summary>
public class WorkflowRecordResponse
{
    /// <summary>流转记录 id</summary>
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

    /// <summary>项目 id</summary>
    public long ProjectId { get; set; }

    /// <summary>流转对象类型</summary>
    public SubjectType SubjectType { get; set; }

    /// <summary>流转对象 id</summary>
    public long SubjectId { get; set; }

    /// <summary>创建人</summary>
    public long CreateBy { get; set; }

    /// <summary>创建人姓名</summary>
    public string? CreateUserName { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }
}

/// <summary>
/// 操作流转记录列表项
/// </summary>
public class WorkflowRecordItemResponse : WorkflowRecordResponse
{
}
