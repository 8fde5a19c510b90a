/*
 * Provides the tag table's page, list, get, set, delete and sync operations over a SqlSugar
 * repository. Reads project rows into TagResponse. A single get first looks in the tag dictionary
 * of the injected factory and queries the database only when it can't. SetAsync and SyncAsync both
 * pick UpdateAsync or AddAsync by checking whether a positive Id already exists. SyncAsync reports
 * a successful outcome by publishing a sync result through the message center.
 */
using Furion.FriendlyException;
using Furion.TemplateEngine;
using SqlSugar;
using System.ComponentModel;
using System.Data;
using TagInfo = RenneVik.Warehouse.DataEntity.Dtos.TagInfo;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 标签表服务类
/// </summary>
[Description("标签表服务类")]
[DisplayName("标签表服务类")]
[ApiDescriptionSettings(WarehouseConst.GroupName, Module = "tag")]
public class TagService : BaseService, ITagService
{
    /// <summary>
    /// Repository for the tag table; every query, insert, update and delete in this class goes
    /// through it.
    /// </summary>
    private readonly ISqlSugarRepository<DataEntity.Tag> _repository;
    /// <summary>
    /// Factory whose Instance, once Initialized, holds a Tags dictionary keyed by tag Id, which
    /// GetAsync reads before it touches the database.
    /// </summary>
    private readonly TagItemService.Factory _items;

    public TagService(IServiceProvider provider, ISqlSugarRepository<DataEntity.Tag> repository, TagItemService.Factory items) : base(provider)
    {
        _repository = repository;
        _items = items;
    }

    /// <summary>
    /// 获取标签表分页列表
    /// </summary>
    /// <param name="request">标签表分页列表参数</param>
    /// <returns></returns>
    [DisplayName("获取标签表分页列表")]
    [ApiDescriptionSettings(Name = "page"), HttpPost]
    public virtual async Task<IPagedList<TagResponse>> PageAsync(PageTagRequest request, CancellationToken cancellationToken = default)
    {
        // Sorting from the request is applied before projection, and request.Detailed picks the
        // detailed or plain TagResponse projection before the page is fetched.
        return await _repository.AsQueryable()
            .OrderBuilder(request)
            .Select<TagResponse>(detailed: request.Detailed)
            .ToPagedListAsync(request, cancellationToken)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// 获取标签表列表
    /// </summary>
    /// <param name="request">标签表列表参数</param>
    /// <returns></returns>
    [DisplayName("获取标签表列表")]
    [ApiDescriptionSettings(Name = "list"), HttpPost]
    public virtual async Task<IEnumerable<TagResponse>> GetListAsync(ListTagRequest request, CancellationToken cancellationToken = default)
    {
        // Returns every tag row projected to TagResponse, with no ordering, unlike PageAsync.
        return await _repository.AsQueryable()
            .Select<TagResponse>(detailed: request.Detailed)
            .ToListAsync(cancellationToken);
    }

    /// <summary>
    /// 获取单条标签表对象实例
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken">取消操作的令牌</param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Get"), HttpGet]
    [DisplayName("获取单条标签表对象实例")]
    public virtual Task<TagResponse> GetAsync([FromQuery] KeyTagRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
            throw Oops.Oh(ErrorCode.D0000);
        // The database is queried when the factory is not yet initialized or its dictionary lacks
        // this Id. For example, Id 7 present in Tags is answered from memory with no query, while
        // Id 8 absent from Tags goes to the table.
        if (!_items.Initialized || !_items.Instance.Tags.ContainsKey(request.Id))
        {
            return _repository.AsQueryable()
                .Where(x => x.Id == request.Id)
                .Select<TagResponse>(detailed: request.Detailed)
                .FirstAsync(cancellationToken);
        }
        // The in-memory entry is mapped to TagResponse and wrapped in a completed task;
        // request.Detailed has no effect on this path.
        return Task.FromResult(_items.Instance!.Tags[request.Id].Adapt<TagResponse>());
        
    }

    /// <summary>
    /// 设置标签表
    /// </summary>
    /// <param name="request">标签表参数</param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Set"), HttpPost]
    [DisplayName("设置标签表")]
    public virtual async Task<bool> SetAsync(SetTagRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
            throw Oops.Oh(ErrorCode.D0000);
        var flag = false;
        // An Id of zero or less skips the existence query and inserts. A positive Id with no
        // matching row is also inserted; for example, Id 12 with no row 12 goes to AddAsync.
        bool isExist = request.Id > 0;
        if (isExist)
            isExist = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken).ConfigureAwait(false);
        if (isExist)
        {
            flag = await UpdateAsync(request, cancellationToken).ConfigureAwait(false);
        }
        else
        {
            (flag, _) = await AddAsync(request, cancellationToken).ConfigureAwait(false);
        }
        // True when the update changed a row, or when the insert produced a positive Id.
        return flag;
    }

    /// <summary>
    /// 同步标签
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [NonAction]
    [DisplayName("同步标签")]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetTagRequest> request, CancellationToken cancellationToken = default)
    {
        // Starts as a failure, so a request that matches neither branch (for example a delete with
        // BusinessId 0, or a non-delete with no Data) returns false and publishes nothing.
        var result = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);

        // A delete is done only with a positive BusinessId. A record that is already gone locally
        // counts as deleted, so a redelivered delete succeeds.
        if (request.IsDeleted && request.BusinessId > 0)
        {
            // Checking first keeps DeleteAsync from raising its not-found error, which it throws
            // for a missing Id.
            var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken).ConfigureAwait(false);
            result = !exists || await DeleteAsync(new KeyTagRequest { Id = request.BusinessId }, cancellationToken).ConfigureAwait(false)
                ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        else if (!request.IsDeleted && request.Data.HasVal())
        {
            if (request.BusinessId > 0)
            {
                // A positive BusinessId overrides any Id carried in the payload, so the sync
                // targets the locally known row.
                request.Data.Id = request.BusinessId;
            }
            bool isExist = request.Data.Id > 0;
            if (isExist)
                isExist = await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken).ConfigureAwait(false);
            if (isExist)
            {
                // BusinessId is set to the updated row's Id so the published result carries it.
                request.BusinessId = request.Data.Id;
                result = await UpdateAsync(request.Data, cancellationToken).ConfigureAwait(false)
                    ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                    : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                (var isok, long id) = await AddAsync(request.Data, cancellationToken).ConfigureAwait(false);
                if (isok)
                {
                    // On a successful insert, BusinessId takes the new Id, which lets the sender
                    // map its record to the local row; on failure it keeps its incoming value.
                    request.BusinessId = id;
                }
                result = isok
                    ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                    : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
        }
        // Returns true only when the sync succeeded and a ResultEventId exists to publish to; a
        // successful sync without one still returns false.
        if (result?.SyncStatus == Enums.SyncStatus.Success
            && !string.IsNullOrWhiteSpace(request.ResultEventId))
        {
            await MessageCenter.PublishSyncResultAsync(request.ResultEventId, result, cancellationToken).ConfigureAwait(false); return true;

        }
        return false;
    }

    /// <summary>
    /// 删除标签表
    /// </summary>
    /// <param name="request">标签表参数</param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Delete"), HttpDelete]
    [DisplayName("删除标签表")]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyTagRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
            throw Oops.Oh(ErrorCode.D0000);
        if (!await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken).ConfigureAwait(false))
            throw Oops.Oh(ErrorCode.D0005);        
        // The existence check above turns a missing Id into error D0005 instead of a false result.
        return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// 新增标签表
    /// </summary>
    /// <param name="request">标签表参数</param>
    /// <param name="cancellationToken">取消操作的令牌</param>
    /// <returns></returns>
    private async Task<(bool, long)> AddAsync(SetTagRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
            throw Oops.Oh(ErrorCode.D0000);
        // The request is mapped onto a tag entity, and the insert runs only when HasVal accepts
        // the mapped value.
        var item = request.Adapt<DataEntity.Tag>();
        bool flag = false;
        if (item.HasVal())
        {
            if (await _repository.InsertAsync(item, cancellationToken).ConfigureAwait(false))
            {
                // Success also needs the entity to carry a positive Id after the insert; that Id
                // is handed back as the new key.
                flag = item.Id > 0;
            }
        }
        // Yields (true, newId) on success and (false, 0) otherwise.
        return (flag, flag ? item.Id : 0);
    }

    /// <summary>
    /// 更新标签表
    /// </summary>    
    /// <param name="request">标签表参数</param>
    /// <param name="cancellationToken">取消操作的令牌</param>
    /// <returns></returns>
    private protected async Task<bool> UpdateAsync(SetTagRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
            throw Oops.Oh(ErrorCode.D0000);
        var item = request.Adapt<DataEntity.Tag>();
        var flag = false;
        if (item.HasVal())
        {
            // Columns whose mapped value is null are left unchanged, so a request with only some
            // fields set updates just those. The result tells whether any row actually changed.
            flag = await _repository
                .AsUpdateable(item)
                .IgnoreColumns(ignoreNullColumn: true)
                .ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
        }
        return flag;
    }
}
