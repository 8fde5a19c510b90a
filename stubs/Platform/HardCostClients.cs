// Stand-ins for other platform services that can't be had here: the hard-cost budget tree (IBudgetTreesClient), the
// hard-cost daily material statistics (IMonthStatOfMaterialsClient) and the mixing station's usage service
// (IWarehousingsService). Each keeps what is put into it and answers from that alone.
using System.Collections.Concurrent;
using Furion.DependencyInjection;
using RenneVik.Warehouse.Request;

namespace RenneVik.HardCost.Client
{
    /// <summary>预算树：物料大类</summary>
    public interface IBudgetTreesClient
    {
        /// <summary>各物料大类的物料数</summary>
        Task<IEnumerable<ValueText<MaterialBigType, int>>> GetValueTextAsync(CancellationToken cancellationToken = default);

        /// <summary>设置物料（Value）的大类（Text）</summary>
        Task SetMaterialBigTypeAsync(ValueText<List<long>, MaterialBigType> request, CancellationToken cancellationToken = default);
    }

    /// <summary>Stand-in: the big type of each material, as set through SetMaterialBigTypeAsync.</summary>
    public class BudgetTreesClient : IBudgetTreesClient, ISingleton
    {
        private readonly ConcurrentDictionary<long, MaterialBigType> _types = new();

        public Task<IEnumerable<ValueText<MaterialBigType, int>>> GetValueTextAsync(CancellationToken cancellationToken = default) =>
            Task.FromResult<IEnumerable<ValueText<MaterialBigType, int>>>(_types.Values.GroupBy(t => t)
                .Select(g => new ValueText<MaterialBigType, int>(g.Key, g.Count())).ToList());

        public Task SetMaterialBigTypeAsync(ValueText<List<long>, MaterialBigType> request, CancellationToken cancellationToken = default)
        {
            foreach (var id in request.Value ?? []) _types[id] = request.Text;
            return Task.CompletedTask;
        }
    }
}

namespace RenneVik.HardCost.Request
{
    /// <summary>物料日用量统计</summary>
    public class MaterialsDayStatRequest
    {
        public long ProjectId { get; set; }
        public long BMMId { get; set; }
        public long MaterialId { get; set; }
        public string MaterialCode { get; set; }
        public string MaterialName { get; set; }
        public string Unit { get; set; }
        public decimal Quantity { get; set; }
        public DateTime StatDate { get; set; }
    }
}

namespace RenneVik.HardCost.Client
{
    using RenneVik.HardCost.Request;

    /// <summary>硬成本：物料月/日统计</summary>
    public interface IMonthStatOfMaterialsClient
    {
        Task SetMaterialsDayStatAsync(IEnumerable<MaterialsDayStatRequest> request, CancellationToken cancellationToken = default);
    }

    /// <summary>Stand-in for hard cost's statistics: keeps the daily statistics it is sent.</summary>
    public class MonthStatOfMaterialsClient : IMonthStatOfMaterialsClient, ISingleton
    {
        public ConcurrentQueue<MaterialsDayStatRequest> Received { get; } = new();

        public Task SetMaterialsDayStatAsync(IEnumerable<MaterialsDayStatRequest> request, CancellationToken cancellationToken = default)
        {
            foreach (var item in request) Received.Enqueue(item);
            return Task.CompletedTask;
        }
    }
}

namespace RenneVik.Service
{
    /// <summary>搅拌站：各车间可申领量</summary>
    public interface IWarehousingsService
    {
        Task<IEnumerable<ValueText<int, decimal>>> GetMaterialTotalUseAmount(ShopFloorRatioRequest request, CancellationToken cancellationToken = default);
    }

    /// <summary>Stand-in for the mixing station: answers the volumes recorded per shop floor through Record.</summary>
    public class WarehousingsService : IWarehousingsService, ISingleton
    {
        private readonly ConcurrentDictionary<int, decimal> _volumes = new();

        /// <summary>Records the volume a shop floor may still claim.</summary>
        public void Record(int shopFloor, decimal volume) => _volumes[shopFloor] = volume;

        public Task<IEnumerable<ValueText<int, decimal>>> GetMaterialTotalUseAmount(ShopFloorRatioRequest request, CancellationToken cancellationToken = default) =>
            Task.FromResult<IEnumerable<ValueText<int, decimal>>>(_volumes.OrderBy(v => v.Key).Select(v => new ValueText<int, decimal>(v.Key, v.Value)).ToList());
    }
}
