using Furion.DependencyInjection;
using RenneVik.Request;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 仓库消息通知服务接口
/// </summary>
public interface IMessageService : ITransient
{
    /// <summary>发送入库记录消息</summary>
    Task<bool> SendAsync(SendInRecordMessageRequest request, CancellationToken cancellationToken = default);

    /// <summary>发送出库记录消息</summary>
    Task<bool> SendMsgOutAsync(SendInRecordMessageRequest request, CancellationToken cancellationToken = default);

    /// <summary>项目经理出库审核完，拒绝，发送通知</summary>
    Task<bool> SendMsg4TakeAuditRejectedAsync(SendRejectedMessageRequest request, CancellationToken cancellationToken = default);

    /// <summary>发送采购需求给采购计划编制人通知</summary>
    Task<bool> SendPurchasePlanAsync(SendPurchasePlanRequest request, CancellationToken cancellationToken = default);

    /// <summary>发送采购计划审核通知</summary>
    Task<bool> SendPurchasePlanAuditAsync(SendAuditMessageRequest request, CancellationToken cancellationToken = default);

    /// <summary>发送采购计划未通过给计划编制人通知</summary>
    Task<bool> SendPurchasePlanRejectAsync(SendRejectedMessageRequest request, CancellationToken cancellationToken = default);

    /// <summary>发送采购计划审批通过通知</summary>
    Task<bool> SendPurchasePlanApprovedAsync(SendAuditMessageRequest request, CancellationToken cancellationToken = default);

    /// <summary>发送采购订单审核通知</summary>
    Task<bool> SendPurchaseOrderAuditAsync(SendAuditMessageRequest request, CancellationToken cancellationToken = default);

    /// <summary>发送采购订单未通过给发起采购单的人通知</summary>
    Task<bool> SendPurchaseOrderRejectAsync(SendRejectedMessageRequest request, CancellationToken cancellationToken = default);

    /// <summary>发送采购订单审批通过给申领人通知</summary>
    Task<bool> SendPurchaseOrderApprovedAsync(SendAuditMessageRequest request, CancellationToken cancellationToken = default);

    /// <summary>发送采购深化通知（Value 为采购深化 id，Text 为项目 id）</summary>
    Task<bool> SendMsg4purchaseDeepenAsync(IEnumerable<ValueText<long, long>> request, CancellationToken cancellationToken = default);

    /// <summary>发送发起提料通知</summary>
    Task<bool> SendMsg4TakeMaterialAsync(long id, CancellationToken cancellationToken = default);

    /// <summary>发送领用审核通知（键为申领记录 id，值为审核顺序）</summary>
    Task<bool> SendMsg4TakeAuditAsync(IDictionary<long, int> request, CancellationToken cancellationToken = default);

    /// <summary>发送拒绝申领通知</summary>
    Task<bool> SendAsync(SendTakeAuditRejectedRequest request, CancellationToken cancellationToken = default);

    /// <summary>通过申领后给库管员(出库清点)发送通知消息</summary>
    Task<bool> SendAsync(SendTakeAuditPassedRequest request, CancellationToken cancellationToken = default);

    /// <summary>采购订单入库发送通知消息给申领人</summary>
    Task<bool> SendPurchaseOrderStockInToTakerAsync(SendMessageRequest request, CancellationToken cancellationToken = default);

    /// <summary>发送站内消息（消息中心）</summary>
    Task<bool> SendMessageAsync(AddMessageRequest request, CancellationToken cancellationToken = default);
}
