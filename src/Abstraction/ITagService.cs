using Furion.DependencyInjection;
using Furion.DynamicApiController;
using RenneVik.Request;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 标签表服务接口
/// </summary>
public interface ITagService : IDynamicApiController, ITransient
{
    /// <summary>获取标签表分页列表</summary>
    Task<IPagedList<TagResponse>> PageAsync(PageTagRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取标签表列表</summary>
    Task<IEnumerable<TagResponse>> GetListAsync(ListTagRequest request, CancellationToken cancellationToken = default);

    /// <summary>获取单条标签表对象实例</summary>
    Task<TagResponse> GetAsync(KeyTagRequest request, CancellationToken cancellationToken = default);

    /// <summary>设置标签表</summary>
    Task<bool> SetAsync(SetTagRequest request, CancellationToken cancellationToken = default);

    /// <summary>同步标签</summary>
    Task<bool> SyncAsync(SyncRequest<SetTagRequest> request, CancellationToken cancellationToken = default);

    /// <summary>删除标签表</summary>
    Task<bool> DeleteAsync(KeyTagRequest request, CancellationToken cancellationToken = default);
}
