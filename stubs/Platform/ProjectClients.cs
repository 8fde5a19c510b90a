// Stand-ins for other platform services that can't be had here: the project directory (IProjectClient) and the
// purchase-requisition and purchase-plan services of the purchasing platform. Each keeps what is put into it (Set /
// Add, from platform-data.json or a test) and answers from that alone.
using System.Collections.Concurrent;
using Furion;
using Furion.DependencyInjection;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Response
{
    /// <summary>项目</summary>
    public class ProjectResponse
    {
        public long Id { get; set; }
        public string Name { get; set; }

        /// <summary>管理域（逗号分隔）</summary>
        public string AdminDomain { get; set; }
    }
}

namespace RenneVik.Client
{
    using RenneVik.Response;

    /// <summary>项目目录</summary>
    public interface IProjectClient
    {
        /// <summary>当前用户项目的名称</summary>
        Task<string> GetNameAsync(CancellationToken cancellationToken = default);

        Task<ProjectResponse?> GetAsync(long projectId, CancellationToken cancellationToken = default);
    }

    /// <summary>Stand-in for the project directory: answers the projects put in through Set.</summary>
    public class ProjectClient : IProjectClient, ISingleton
    {
        private readonly ConcurrentDictionary<long, ProjectResponse> _projects = new();

        public void Set(long id, string name, string adminDomain) => _projects[id] = new ProjectResponse { Id = id, Name = name, AdminDomain = adminDomain };

        public Task<string> GetNameAsync(CancellationToken cancellationToken = default) =>
            Task.FromResult(_projects.TryGetValue(App.User.ProjectId, out var project) ? project.Name : string.Empty);

        public Task<ProjectResponse?> GetAsync(long projectId, CancellationToken cancellationToken = default) =>
            Task.FromResult(_projects.TryGetValue(projectId, out var project) ? project : null);
    }

    /// <summary>采购平台：采购需求</summary>
    public interface IPurchaseRequisitionService
    {
        Task<IPagedList<PurchaseRequisitionItemResponse>> GetListAsync(PurchaseRequisitionRequest request, CancellationToken cancellationToken = default);
    }

    /// <summary>采购平台：采购计划明细</summary>
    public interface IPurchasePlanService
    {
        Task<IPagedList<PurchasePlanItemsResponse>> GetItemListAsync(PurchasePlanItemsRequest request, CancellationToken cancellationToken = default);
    }

    /// <summary>Stand-in for the purchasing platform's requisitions and plan items: pages what was put in through Add
    /// for the caller's project, filtered by the keyword (material name or code).</summary>
    public class PurchasePlatformService : IPurchaseRequisitionService, IPurchasePlanService, ISingleton
    {
        private readonly ConcurrentQueue<(long ProjectId, PurchaseRequisitionItemResponse Item)> _requisitions = new();
        private readonly ConcurrentQueue<(long ProjectId, PurchasePlanItemsResponse Item)> _planItems = new();

        public void Add(PurchaseRequisitionItemResponse item, long projectId) => _requisitions.Enqueue((projectId, item));

        public void Add(PurchasePlanItemsResponse item, long projectId) => _planItems.Enqueue((projectId, item));

        private static IPagedList<T> Page<T>(IEnumerable<(long ProjectId, T Item)> entries, PageRequest request, string? keyword, Func<T, string?[]> names)
        {
            var all = entries.Where(e => e.ProjectId == App.User.ProjectId && (string.IsNullOrWhiteSpace(keyword) || names(e.Item).Any(n => n?.Contains(keyword.Trim()) == true)))
                .Select(e => e.Item).ToList();
            var page = request.Page < 1 ? 1 : request.Page;
            var size = request.Size < 1 ? 20 : request.Size;
            return new PagedList<T>(all.Skip((page - 1) * size).Take(size), all.Count, page, size);
        }

        public Task<IPagedList<PurchaseRequisitionItemResponse>> GetListAsync(PurchaseRequisitionRequest request, CancellationToken cancellationToken = default) =>
            Task.FromResult(Page(_requisitions, request, request.Keyword, it => [it.MaterialName, it.MaterialCode]));

        public Task<IPagedList<PurchasePlanItemsResponse>> GetItemListAsync(PurchasePlanItemsRequest request, CancellationToken cancellationToken = default) =>
            Task.FromResult(Page(_planItems, request, request.Keyword, it => [it.MaterialName, it.MaterialCode]));
    }
}
