using RenneVik.Enums;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 入库/出库记录消息
/// </summary>
public class SendInRecordMessageRequest
{
    /// <summary>申领记录 id</summary>
    public long ApplyId { get; set; }

    /// <summary>项目 id</summary>
    public long ProjectId { get; set; }

    /// <summary>入库来源</summary>
    public GoodsSource InSource { get; set; }
}

/// <summary>
/// 按申领记录发送消息
/// </summary>
public class SendMessageRequest
{
    /// <summary>申领记录 id</summary>
    public IEnumerable<long> Ids { get; set; } = [];

    /// <summary>项目 id</summary>
    public long ProjectId { get; set; }
}

/// <summary>
/// 审核拒绝消息
/// </summary>
public class SendRejectedMessageRequest
{
    /// <summary>记录 id</summary>
    public IEnumerable<long> Ids { get; set; } = [];

    /// <summary>项目 id</summary>
    public long ProjectId { get; set; }

    /// <summary>审核人 id</summary>
    public long AuditId { get; set; }

    /// <summary>审核人名称</summary>
    public string? AuditName { get; set; }

    /// <summary>拒绝理由</summary>
    public string? Reason { get; set; }
}

/// <summary>
/// 采购需求通知（发给采购计划编制人）
/// </summary>
public class SendPurchasePlanRequest
{
    /// <summary>项目 id</summary>
    public long ProjectId { get; set; }

    /// <summary>采购需求</summary>
    public IEnumerable<PurchaseRequisitionItemResponse> Requisitions { get; set; } = [];
}

/// <summary>
/// 审核通知（发给下一审核人）
/// </summary>
public class SendAuditMessageRequest
{
    /// <summary>记录 id</summary>
    public IEnumerable<long> Ids { get; set; } = [];

    /// <summary>当前审核人 id（跳过该人）</summary>
    public long AuditId { get; set; }

    /// <summary>当前审核人名称</summary>
    public string? AuditName { get; set; }

    /// <summary>下一审核顺序</summary>
    public int Sequence { get; set; }

    /// <summary>项目 id</summary>
    public long ProjectId { get; set; }
}

/// <summary>
/// 拒绝申领通知
/// </summary>
public class SendTakeAuditRejectedRequest
{
    /// <summary>申领记录 id</summary>
    public long ApplyId { get; set; }

    /// <summary>审核人名称</summary>
    public string? SendUserName { get; set; }
}

/// <summary>
/// 申领审核通过通知（发给出库清点人）
/// </summary>
public class SendTakeAuditPassedRequest
{
    /// <summary>申领记录 id</summary>
    public long ApplyId { get; set; }

    /// <summary>项目 id</summary>
    public long ProjectId { get; set; }

    /// <summary>审核人名称</summary>
    public string? SendUserName { get; set; }
}
