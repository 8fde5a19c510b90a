using RenneVik.Request;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 申领记录订阅服务接口
/// </summary>
public interface IApplyListSubscriberService
{
    /// <summary>设置申领记录</summary>
    Task SetAsync(SetApplyListRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步申领记录</summary>
    Task SyncAsync(SyncRequest<SetApplyListRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除申领记录</summary>
    Task DeleteAsync(KeyApplyListRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取指定外部ID+物料ID的审核状态并发布结果</summary>
    Task SyncOuterAuditAsync(ValueText<string, long> request, CancellationToken cancellationToken = default);

    /// <summary>写入前一天的物料领用统计（硬成本）</summary>
    Task WriteUseByDayStatAsync(CancellationToken cancellationToken = default);

    /// <summary>撤销申领</summary>
    Task WithdrawAsync(WithdrawApplyListRequest request, CancellationToken cancellationToken = default);
}
