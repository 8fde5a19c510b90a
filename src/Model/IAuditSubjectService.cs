using RenneVik.Enums;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse;

/// <summary>
/// 审核对象服务：由审核流程（PurchaseAuditService）按 [Audit] 场景查找并回调
/// </summary>
public interface IAuditSubjectService
{
    /// <summary>审核对象类型</summary>
    SubjectType SubjectType { get; }

    /// <summary>审核对象的状态枚举类型（回调返回的状态值属于该枚举）</summary>
    Type StatusType { get; }

    /// <summary>校验该记录是否可以被审核</summary>
    Task<bool> CheckAsync(long id, CancellationToken cancellationToken = default);

    /// <summary>审核同意，返回（是否成功，新状态）</summary>
    Task<(bool, int)> AgreeAsync(AgreeAuditRequest request, CancellationToken cancellationToken = default);

    /// <summary>审核驳回，返回（是否成功，新状态）</summary>
    Task<(bool, int)> RejectAsync(RejectAuditRequest request, CancellationToken cancellationToken = default);

    /// <summary>审核全部完成后进入下一环节，返回（是否成功，新状态）</summary>
    Task<(bool, int)> NextAsync(NextAuditRequest request, CancellationToken cancellationToken = default);
}
