/*
 * Serves auditor records for audit scenes over HTTP: listing, paging, single lookups, disable and
 * approver toggles, upserts, deletes, and a non-HTTP sync entry point. Each scene's auditor list
 * is cached under a key built from the current user's project id and the scene id. Every
 * successful write goes through RefreshCacheWithSceneAuditorsAsync, which drops that key and
 * reloads it from the database. Creation and update both go through the private AddAsync and
 * UpdateAsync. Those two reject a second row with the same scene and role pair, so that pair acts
 * as a unique key alongside Id.
 */
namespace RenneVik.Warehouse.Service;

/// <summary>
/// 审核人员服务类
/// </summary>
[ApiDescriptionSettings("Warehouse", Module = "wh")]
[Description("审核人员服务类")]
[DisplayName("审核人员服务类")]
public partial class AuditorsService(IServiceProvider provider, ISqlSugarRepository<Auditors> repository, ISqlSugarRepository<AuditScene> sceneRepository) : BaseService(provider), IAuditorsService
{
    /// <summary>
    /// The provider is kept so that ICache can be resolved on each call; when no cache is
    /// registered, every read goes to the database and the refresh steps do nothing.
    /// </summary>
    private readonly IServiceProvider _provider = provider;
    private readonly ISqlSugarRepository<Auditors> _repository = repository;
    private readonly ISqlSugarRepository<AuditScene> _sceneRepository = sceneRepository;

    /// <summary>
    /// 获取指定场景的审核人员列表
    /// </summary>
    /// <param name="sceneId">场景主键</param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取指定场景的审核人员列表")]
    [HttpGet, ApiDescriptionSettings(Name = "list")]
    public virtual async Task<IEnumerable<Auditor>> GetListAsync([FromQuery] long sceneId, CancellationToken cancellationToken = default)
    {
        // This key format must match the one in RefreshCacheWithSceneAuditorsAsync, or writes will
        // refresh a different entry than reads use; the project id keeps scenes of different
        // projects apart.
        string cacheKey = string.Format("RenneVik.Warehouse:Auditors:{0}:{1}", User.ProjectId, sceneId);
        ICache? cache = _provider.GetService<ICache>();
        if (cache != null)
        {
            IEnumerable<Auditor>? cacheResult = await cache.RetrieveAsync<IEnumerable<Auditor>>(cacheKey, cancellationToken).ConfigureAwait(false);
            // A cached value counts as a hit only when HasVal accepts it, so an empty cached list
            // falls through to the database.
            if (cacheResult.HasVal())
            {
                return cacheResult;
            }
        }

        IEnumerable<Auditor> dbResult = await GetListPrivateAsync(sceneId, cancellationToken).ConfigureAwait(false);
        // Empty database results are not stored, so a scene with no auditors is read from the
        // database on every call.
        if (cache != null && dbResult.HasVal())
        {
            await cache.StoreAsync(cacheKey, dbResult, cancellationToken).ConfigureAwait(false);
        }

        return dbResult;
    }

    /// <summary>
    /// 修正数据有效状态
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("修正数据有效状态")]
    [HttpPost, ApiDescriptionSettings(Name = "disable")]
    public async Task<bool> SetDisabledAsync([FromBody] KeyValuePair<long, bool> request, CancellationToken cancellationToken = default)
    {
        // A missing pair or a non-positive key is rejected with D8000 before any database access.
        if (!request.HasVal() || request.Key <= 0)
        {
            throw Oops.Oh(ErrorCode.D8000);
        }
        Auditors entity = await _repository.GetByIdAsync(request.Key, cancellationToken).ConfigureAwait(false);
        // A missing entity and an unchanged flag both return true without writing or touching the
        // cache, so repeated calls with the same value are harmless.
        if (!entity.HasVal())
        {
            return true;
        }
        var unchanged = entity.IsDisabled == request.Value;
        if (unchanged)
        {
            return true;
        }

        entity.IsDisabled = request.Value;
        // Only the IsDisabled column is written, so other fields loaded with the entity are not
        // overwritten. The scene cache is refreshed after a successful write.
        bool result = await _repository.AsUpdateable(entity).UpdateColumns(it => it.IsDisabled).ExecuteCommandAsync(cancellationToken).ConfigureAwait(false) > 0;
        if (result)
        {
            await RefreshCacheWithSceneAuditorsAsync(entity.SceneId, cancellationToken).ConfigureAwait(false);
        }
        return result;
    }

    /// <summary>
    /// 修正关键审核人狀態
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("修正关键审核人狀態")]
    [HttpPost, ApiDescriptionSettings(Name = "approver")]
    public async Task<bool> SetApproverAsync([FromBody] KeyValuePair<long, bool> request, CancellationToken cancellationToken = default)
    {
        // Same guard and no-op rules as SetDisabledAsync, applied to the IsApprover flag.
        if (!request.HasVal() || request.Key <= 0)
        {
            throw Oops.Oh(ErrorCode.D8000);
        }
        Auditors entity = await _repository.GetByIdAsync(request.Key, cancellationToken).ConfigureAwait(false);
        if (!entity.HasVal())
        {
            return true;
        }
        var unchanged = entity.IsApprover == request.Value;
        if (unchanged)
        {
            return true;
        }

        entity.IsApprover = request.Value;
        // Only the IsApprover column is written; the scene cache is refreshed after a successful
        // write.
        bool result = await _repository.AsUpdateable(entity).UpdateColumns(it => it.IsApprover).ExecuteCommandAsync(cancellationToken).ConfigureAwait(false) > 0;
        if (result)
        {
            await RefreshCacheWithSceneAuditorsAsync(entity.SceneId, cancellationToken).ConfigureAwait(false);
        }
        return result;
    }

    /// <summary>
    /// Returns true when there is nothing to do, meaning a non-positive scene id or no registered
    /// cache. Otherwise it returns the OR of the remove and store results, so it is true if either
    /// step succeeded.
    /// </summary>
    private async Task<bool> RefreshCacheWithSceneAuditorsAsync(long sceneId, CancellationToken cancellationToken = default)
    {
        if (sceneId <= 0)
        {
            return true;
        }

        string cacheKey = string.Format("RenneVik.Warehouse:Auditors:{0}:{1}", User.ProjectId, sceneId);
        ICache? cache = _provider.GetService<ICache>();
        bool result = false;

        if (cache != null)
        {
            // The entry is removed before reloading. If the reload is empty, the key stays absent
            // and GetListAsync goes to the database next time, rather than serving a stale list.
            result = await cache.RemoveAsync(cacheKey, cancellationToken).ConfigureAwait(false);

            List<Auditor>? dbResult = await GetListPrivateAsync(sceneId, cancellationToken);
            if (dbResult.HasVal())
            {
                result = result | await cache.StoreAsync(cacheKey, dbResult, cancellationToken).ConfigureAwait(false);
            }
        }
        else
        {
            result = true;
        }

        return result;
    }

    /// <summary>
    /// 获取审核人员分页列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取审核人员分页列表")]
    [HttpPost, ApiDescriptionSettings(Name = "page")]
    public virtual async Task<IPagedList<AuditorsItemResponse>> PageAsync(PageAuditorsRequest request, CancellationToken cancellationToken = default)
    {
        // Paged results are limited to one scene, with ordering built from the request and "Id"
        // passed as the fallback field. Role name and sequence come from the included Role
        // navigation.
        return await _repository.AsQueryable()
            .Includes(x => x.Role)
            .Where(x => x.SceneId == request.SceneId)
            .OrderBuilder(request, "", "Id", true)
            .Select(x => new AuditorsItemResponse
            {
                Id = x.Id,
                PersonnelId = x.PersonnelId,
                Name = x.Name,
                RoleId = x.RoleId,
                RoleName = x.Role.Name,
                Sequence = x.Role.Sequence,
                IsApprover = x.IsApprover,
                Remark = x.Remark
            })
            .ToPagedListAsync(request, cancellationToken);
    }

    /// <summary>
    /// 获取审核人员列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取审核人员列表")]
    [HttpPost, ApiDescriptionSettings(Name = "list")]
    public virtual async Task<IEnumerable<AuditorsItemResponse>> GetListAsync(ListAuditorsRequest request, CancellationToken cancellationToken = default)
    {
        // Unlike the paged query, this one returns every auditor of the scene ordered by the
        // role's Sequence ascending, and it also fills SceneId.
        return await _repository.AsQueryable()
            .Includes(x => x.Role)
            .Where(x => x.SceneId == request.SceneId)
            .OrderBy(x => x.Role.Sequence, OrderByType.Asc)
            .Select(x => new AuditorsItemResponse
            {
                Id = x.Id,
                PersonnelId = x.PersonnelId,
                Name = x.Name,
                SceneId = x.SceneId,
                RoleId = x.RoleId,
                RoleName = x.Role.Name,
                Sequence = x.Role.Sequence,
                IsApprover = x.IsApprover,
                Remark = x.Remark
            })
            .ToListAsync(cancellationToken);
    }

    /// <summary>
    /// 获取单条审核人员对象实例
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取单条审核人员对象实例")]
    [HttpGet, ApiDescriptionSettings(Name = "Get")]
    public virtual Task<AuditorsResponse> GetAsync([FromQuery] KeyAuditorsRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.D8000);
        }

        // The query filters on Id only; role fields are projected from the included Role.
        return _repository.AsQueryable()
            .Includes(x => x.Role)
            .Where(x => x.Id == request.Id)
            .Select(x => new AuditorsResponse
            {
                Id = x.Id,
                PersonnelId = x.PersonnelId,
                Name = x.Name,
                SceneId = x.SceneId,
                RoleId = x.RoleId,
                RoleName = x.Role.Name,
                Sequence = x.Role.Sequence,
                IsApprover = x.IsApprover,
                Remark = x.Remark
            })
            .FirstAsync(cancellationToken);
    }

    /// <summary>
    /// 设置审核人员
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("设置审核人员")]
    [HttpPost, ApiDescriptionSettings(Name = "Set")]
    public virtual async Task<bool> SetAsync(SetAuditorsRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.D8000);
        }

        bool result = false;
        // This performs an upsert. When no Id is given but the scene and role are, the Id is taken
        // from the existing row for that pair. For example, Id 0 with scene 5 and role 3 where row
        // 42 holds that pair becomes Id 42 and is updated rather than inserted.
        if (request.Id == 0 && request.SceneId.HasVal() && request.RoleId.HasVal())
        {
            request.Id = await _repository.AsQueryable()
                .Where(x => x.SceneId == request.SceneId && x.RoleId == request.RoleId)
                .Select(x => x.Id)
                .FirstAsync(cancellationToken);
        }

        // The Id is checked against the table because a caller-supplied Id may not exist. In that
        // case the request is inserted, and AddAsync still rejects it if the scene and role pair
        // is taken.
        bool isExists = request.Id > 0 && await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        if (isExists)
        {
            result = await UpdateAsync(request, cancellationToken);
        }
        else
        {
            result = (await AddAsync(request, cancellationToken)).Item1;
        }

        if (result)
        {
            // The refresh uses the request's SceneId, so the cache for the scene named in the
            // request is rebuilt.
            await RefreshCacheWithSceneAuditorsAsync(request.SceneId, cancellationToken).ConfigureAwait(false);
        }

        return result;
    }

    /// <summary>
    /// 同步审核人员
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [NonAction]
    [DisplayName("同步审核人员")]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetAuditorsRequest> request, CancellationToken cancellationToken = default)
    {
        // The result starts as Fail, and a request that matches neither branch keeps it.
        SyncResult syncResult = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        // A delete sync needs a positive business id; otherwise nothing is written and the
        // result stays Fail.
        if (request.IsDeleted && request.BusinessId > 0)
        {
            var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
            // A row that is already gone counts as a successful delete. The existence pre-check
            // also keeps DeleteAsync from throwing D1002 for it.
            syncResult = !exists || await DeleteAsync(new KeyAuditorsRequest { Id = request.BusinessId }, cancellationToken)
                ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        else if (!request.IsDeleted && request.Data.HasVal())
        {
            if (request.BusinessId > 0)
            {
                // BusinessId, when present, seeds the target row Id. An existing row for the same
                // scene and role pair then takes precedence over it.
                request.Data.Id = request.BusinessId;
            }

            bool isExists = request.Data.SceneId.HasVal() && request.Data.RoleId.HasVal()
                && await _repository.IsAnyAsync(x => x.SceneId == request.Data.SceneId && x.RoleId == request.Data.RoleId, cancellationToken);
            if (isExists)
            {
                request.Data.Id = await _repository.AsQueryable()
                    .Where(x => x.SceneId == request.Data.SceneId && x.RoleId == request.Data.RoleId)
                    .Select(x => x.Id)
                    .FirstAsync(cancellationToken);
                if (request.Data.Id > 0)
                {
                    request.BusinessId = request.Data.Id;
                }
            }

            // After the pair lookup, the Id decides the path. An existing row is updated and keeps
            // its Id as BusinessId. Otherwise a new row is inserted, and its generated id becomes
            // BusinessId only on success.
            isExists = request.Data.Id > 0 && await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);
            if (isExists)
            {
                request.BusinessId = request.Data.Id;
                syncResult = await UpdateAsync(request.Data, cancellationToken)
                    ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                    : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                (bool isSuccess, long id) = await AddAsync(request.Data, cancellationToken);
                if (isSuccess)
                {
                    request.BusinessId = id;
                }
                syncResult = isSuccess
                    ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                    : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
        }

        // The result is published only when the sync succeeded and a ResultEventId is given. A
        // successful write without an event id still returns false and skips the cache refresh
        // here.
        if (syncResult != null && syncResult.SyncStatus == SyncStatus.Success && !string.IsNullOrWhiteSpace(request.ResultEventId))
        {
            await MessageCenter.PublishSyncResultAsync(request.ResultEventId, syncResult, cancellationToken);
            // The refresh uses Data's scene only when Data is present; on the delete path,
            // DeleteAsync has already refreshed the deleted row's scene.
            if (request.Data.HasVal())
            {
                await RefreshCacheWithSceneAuditorsAsync(request.Data.SceneId, cancellationToken).ConfigureAwait(false);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// 删除审核人员
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("删除审核人员")]
    [HttpDelete, ApiDescriptionSettings(Name = "Delete")]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyAuditorsRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.D8000);
        }

        // The scene id is read before deleting, because the row, and with it the scene id needed
        // for the cache refresh, is gone afterwards.
        long sceneId = await _repository.AsQueryable()
            .Where(it => it.Id == request.Id)
            .Select(it => it.SceneId)
            .FirstAsync(cancellationToken)
            .ConfigureAwait(false);
        // A missing row raises D1002 instead of returning false; SyncAsync checks existence first
        // to avoid this.
        if (!await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken))
        {
            throw Oops.Oh(ErrorCode.D1002);
        }

        bool result = await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken).ConfigureAwait(false);
        if (result)
        {
            await RefreshCacheWithSceneAuditorsAsync(sceneId, cancellationToken).ConfigureAwait(false);
        }

        return result;
    }

    /// <summary>
    /// Returns (true, new Id) on success and (false, 0) otherwise.
    /// </summary>
    private async Task<(bool, long)> AddAsync(SetAuditorsRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.D8000);
        }

        // D1006 is raised when any row already holds the same scene and role pair.
        if (await _repository.AsQueryable().Where(x => x.SceneId == request.SceneId && x.RoleId == request.RoleId).AnyAsync(cancellationToken))
        {
            throw Oops.Oh(ErrorCode.D1006);
        }

        Auditors item = request.Adapt<Auditors>();
        bool result = false;
        if (item.HasVal() && await _repository.InsertAsync(item, cancellationToken))
        {
            // Success also requires the insert to have filled in a positive Id on the entity,
            // because that Id is handed back to callers.
            result = item.Id > 0;
        }

        return (result, result ? item.Id : 0);
    }

    private async Task<bool> UpdateAsync(SetAuditorsRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.D8000);
        }

        // The duplicate check leaves out the row being updated, so an update that keeps its own
        // scene and role passes.
        if (await _repository.AsQueryable().Where(x => x.SceneId == request.SceneId && x.RoleId == request.RoleId && x.Id != request.Id).AnyAsync(cancellationToken))
        {
            throw Oops.Oh(ErrorCode.D1006);
        }

        Auditors entity = request.Adapt<Auditors>();
        bool result = false;
        if (entity.HasVal())
        {
            // The entity is mapped fresh from the request, and SqlSugar's
            // IgnoreColumns(ignoreAllNullColumns, isOffIdentity, ignoreAllDefaultValue) skips null
            // and default-valued properties. So request fields left null, 0 or false do not
            // overwrite stored values through this path, which also means a flag cannot be cleared
            // to false here.
            result = await _repository.AsUpdateable(entity).IgnoreColumns(true, false, true).ExecuteCommandAsync(cancellationToken) > 0;
        }

        return result;
    }
}
