/*
 * Adapts the purchase order service to the audit-subject contract for scene 3, registered through
 * [Audit] and as a transient service. Every member forwards to IPurchaseOrderService, and the
 * three callbacks await its result and hand it back as the interface's unnamed (bool, int) tuple.
 */
using Furion.DependencyInjection;
using RenneVik.Enums;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Service;

namespace RenneVik.Warehouse;

/// <summary>
/// 采购订单（场景 3）的审核对象：PurchaseOrderService 带 [Audit(3)] 并有审核回调，但它的回调返回带名元组
/// (Result, SubjectId)，不能直接实现 IAuditSubjectService；此处把审核流程的回调转给它
/// </summary>
[Audit((long)SubjectType.采购订单)]
public class PurchaseOrderAuditSubject(IPurchaseOrderService orders) : IAuditSubjectService, ITransient
{
    public SubjectType SubjectType => orders.SubjectType;

    public Type StatusType => orders.StatusType;

    public Task<bool> CheckAsync(long id, CancellationToken cancellationToken = default) => orders.CheckAsync(id, cancellationToken);

    /// <summary>
    /// ConfigureAwait(false) means the continuation does not resume on the caller's context; the
    /// awaited tuple is returned by position.
    /// </summary>
    public async Task<(bool, int)> AgreeAsync(AgreeAuditRequest request, CancellationToken cancellationToken = default) =>
        await orders.AgreeAsync(request, cancellationToken).ConfigureAwait(false);

    public async Task<(bool, int)> RejectAsync(RejectAuditRequest request, CancellationToken cancellationToken = default) =>
        await orders.RejectAsync(request, cancellationToken).ConfigureAwait(false);

    public async Task<(bool, int)> NextAsync(NextAuditRequest request, CancellationToken cancellationToken = default) =>
        await orders.NextAsync(request, cancellationToken).ConfigureAwait(false);
}
