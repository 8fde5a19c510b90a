using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 采购审核服务接口
/// </summary>
public interface IPurchaseAuditService : IDynamicApiController, ITransient
{
    /// <summary>审核检查：当前用户能否审核该场景下的指定记录</summary>
    Task<CheckAuditResponse> CheckAsync(CheckAuditRequest request, CancellationToken cancellationToken = default);

    /// <summary>批量审核检查</summary>
    Task<CheckAuditsResponse> BatchCheckAsync(CheckAuditsRequest request, CancellationToken cancellationToken = default);

    /// <summary>签名审核</summary>
    Task<bool> AuditAsync(AuditRequest request, CancellationToken cancellationToken = default);

    /// <summary>批量签名审核</summary>
    Task<bool> BatchAuditAsync(AuditsRequest request, CancellationToken cancellationToken = default);

    /// <summary>催促审核</summary>
    Task<bool> UrgeReviewAsync(UrgeReviewRequest request, CancellationToken cancellationToken = default);

    /// <summary>清除审核数据（软删除该场景下该对象的审核流程）</summary>
    Task<bool> ClearProcessAsync(long sceneId, long subjectId, CancellationToken cancellationToken = default);
}
