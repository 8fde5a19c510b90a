// Stand-in for the CBP production platform's raw-material requisition service (not rebuilt here): it keeps the last
// status it was told for each production batch.
using System.Collections.Concurrent;
using Furion.DependencyInjection;

namespace RenneVik.CBP.Request
{
    /// <summary>生产批次的领料状态变更</summary>
    public class ChangeStatusRequest
    {
        public long ProjectId { get; set; }

        /// <summary>生产批次 id</summary>
        public long productionBatchId { get; set; }

        /// <summary>审批结果：ApplicationStatus 或其整数值（1 通过，2 拒绝）</summary>
        public object ApplicationStatus { get; set; }
    }
}

namespace RenneVik.CBP.Client
{
    using RenneVik.CBP.Request;

    /// <summary>生产平台：原材料领料</summary>
    public interface IRawMaterialRrequisitionClient
    {
        Task<bool> ChangeStatusAsync(ChangeStatusRequest request, CancellationToken cancellationToken = default);
    }

    /// <summary>Stand-in: keeps the status last reported for each production batch.</summary>
    public class RawMaterialRrequisitionClient : IRawMaterialRrequisitionClient, ISingleton
    {
        public ConcurrentDictionary<long, int> Statuses { get; } = new();

        public Task<bool> ChangeStatusAsync(ChangeStatusRequest request, CancellationToken cancellationToken = default)
        {
            Statuses[request.productionBatchId] = Convert.ToInt32(request.ApplicationStatus);
            return Task.FromResult(true);
        }
    }
}
