/*
 * Exposes create-or-update, batch, paging, listing, single lookup, delete and message-driven sync
 * for purchase order auditor records, all backed by one SqlSugar repository. SetAsync and
 * SyncAsync both decide between insert and update by checking whether a positive Id already
 * exists. They then hand off to the private AddAsync or UpdateAsync, which map the request to the
 * entity with Adapt. BatchAsync repeats SetAsync item by item. SyncAsync also reuses DeleteAsync
 * and reports successful outcomes through MessageCenter.
 */
namespace RenneVik.Warehouse.Service;

/// <summary>
/// 采购订单审核人员服务类
/// </summary>
public interface IPurchaseOrderAuditorService : IService, ITransient
{
    /// <summary>
    /// 批量设置采购订单审核人员
    /// </summary>
    /// <param name="request">实体对象参数</param>
    /// <param name="cancellationToken">取消任务令牌</param>
    /// <returns>200 OK</returns>
    Task<bool> BatchAsync(IEnumerable<SetPurchaseOrderAuditorRequest> request, CancellationToken cancellationToken = default);

    /// <summary>
    /// 获取采购订单审核人员分页列表
    /// </summary>
    /// <param name="request">查询分页对象</param>
    /// <param name="cancellationToken">取消任务令牌</param>
    /// <returns>200 OK</returns>
    Task<IPagedList<PurchaseOrderAuditorItemResponse>> PageAsync(PagePurchaseOrderAuditorRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// 获取采购订单审核人员列表
    /// </summary>
    /// <param name="request">查询分页对象</param>
    /// <param name="cancellationToken">取消任务令牌</param>
    /// <returns>200 OK</returns>
    Task<IEnumerable<PurchaseOrderAuditorItemResponse>> GetListAsync(ListPurchaseOrderAuditorRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// 设置采购订单审核人员
    /// </summary>
    /// <param name="request">实体对象参数</param>
    /// <param name="cancellationToken">取消任务令牌</param>
    /// <returns>200 OK</returns>
    Task<bool> SetAsync(SetPurchaseOrderAuditorRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// 获取单条采购订单审核人员对象实例
    /// </summary>
    /// <param name="request">主键对象</param>
    /// <param name="cancellationToken">取消任务令牌</param>
    /// <returns>200 OK</returns>
    Task<PurchaseOrderAuditorResponse> GetAsync(KeyPurchaseOrderAuditorRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// 同步采购订单审核人员
    /// </summary>
    /// <param name="request">同步请求参数</param>
    /// <param name="cancellationToken">取消任务令牌</param>
    /// <returns>200 OK</returns>
    Task<bool> SyncAsync(SyncRequest<SetPurchaseOrderAuditorRequest> request, CancellationToken cancellationToken = default);

    /// <summary>
    /// 删除采购订单审核人员
    /// </summary>
    /// <param name="request">主键对象</param>
    /// <param name="cancellationToken">取消任务令牌</param>
    /// <returns>200 OK</returns>
    Task<bool> DeleteAsync(KeyPurchaseOrderAuditorRequest request, CancellationToken cancellationToken = default);
}

/// <summary>
/// 采购订单审核人员服务类
/// </summary>
[ApiDescriptionSettings("Warehouse", Module = "wh")]
[Description("采购订单审核人员服务类")]
[DisplayName("采购订单审核人员服务类")]
public class PurchaseOrderAuditorService : BaseService, IPurchaseOrderAuditorService
{
    #region 成员变量

    /// <summary>
    /// IServiceProvider
    /// </summary>
    private readonly IServiceProvider _provider;

    /// <summary>
    /// 仓储对象
    /// </summary>
    private readonly ISqlSugarRepository<PurchaseOrderAuditor> _repository;
    #endregion 成员变量

    /// <summary>
    /// IServiceProvider
    /// </summary>
    /// <param name="provider"></param>
    /// <param name="repository">仓储对象</param>
    public PurchaseOrderAuditorService(
        IServiceProvider provider,
        ISqlSugarRepository<PurchaseOrderAuditor> repository
        ) : base(provider)
    {
        // The provider goes to the base class as well as into this field.
        _provider = provider;
        // Every query and write in the service goes through this repository; no other data source
        // is touched.
        _repository = repository;
    }

    /// <summary>
    /// 批量设置采购订单审核人员
    /// </summary>
    /// <param name="request">实体对象参数</param>
    /// <param name="cancellationToken">取消任务令牌</param>
    /// <returns>200 OK</returns>
    [DisplayName("批量设置采购订单审核人员")]
    [ApiDescriptionSettings(Name = "Batch"), HttpPost]
    [UnitOfWork]
    public virtual async Task<bool> BatchAsync(IEnumerable<SetPurchaseOrderAuditorRequest> request, CancellationToken cancellationToken = default)
    {
        // A null sequence is rejected with D1200, the same code the single-item methods use for a
        // null request.
        if (request is null)
            throw Oops.Oh(ErrorCode.D1200);
        // Starts as false, so an empty sequence returns false even though nothing failed.
        bool result = false;
        // Items run one after another in input order, each reusing the upsert rules of SetAsync.
        foreach (var item in request)
        {
            result = await SetAsync(item, cancellationToken).ConfigureAwait(false);
            // Stops at the first failure, so later items are not attempted; for inputs A, B, C
            // where B fails, C is never set and the result is false.
            if (!result) break;
        }
        // Holds the outcome of the last item that ran, which is true only if every item succeeded.
        return result;
    }

    #region 分页查询采购订单审核人员  +virtual PageAsync(PagePurchaseOrderAuditorRequest request, CancellationToken cancellationToken = default)

    /// <summary>
    /// 获取采购订单审核人员分页列表
    /// </summary>
    /// <param name="request">查询分页对象</param>
    /// <param name="cancellationToken">取消任务令牌</param>
    /// <returns>200 OK</returns>
    [DisplayName("获取采购订单审核人员分页列表")]
    [ApiDescriptionSettings(Name = "page"), HttpPost]
    public virtual async Task<IPagedList<PurchaseOrderAuditorItemResponse>> PageAsync(PagePurchaseOrderAuditorRequest request, CancellationToken cancellationToken = default)
    {
        // OrderBuilder receives the request together with "Id" and true, and ToPagedListAsync
        // pages the ordered query and projects each row to the item response using the same
        // request.
        return await _repository.AsQueryable().OrderBuilder(request, "", "Id", true)
               .ToPagedListAsync<PurchaseOrderAuditor, PurchaseOrderAuditorItemResponse>(request, cancellationToken);
    }
    #endregion 分页查询采购订单审核人员  +virtual PageAsync(PagePurchaseOrderAuditorRequest request, CancellationToken cancellationToken = default)

    #region 列表查询采购订单审核人员  +virtual GetListAsync(ListPurchaseOrderAuditorRequest request, CancellationToken cancellationToken = default)

    /// <summary>
    /// 获取采购订单审核人员列表
    /// </summary>
    /// <param name="request">查询分页对象</param>
    /// <param name="cancellationToken">取消任务令牌</param>
    /// <returns>200 OK</returns>
    [DisplayName("获取采购订单审核人员列表")]
    [ApiDescriptionSettings(Name = "list"), HttpPost]
    public virtual async Task<IEnumerable<PurchaseOrderAuditorItemResponse>> GetListAsync(ListPurchaseOrderAuditorRequest request, CancellationToken cancellationToken = default)
    {
        // Returns every row projected to the item response shape, with no filter or paging
        // applied.
        return await _repository.AsQueryable()
         .Select<PurchaseOrderAuditorItemResponse>()
         .ToListAsync(cancellationToken);
    }
    #endregion 列表查询采购订单审核人员  +virtual GetListAsync(ListPurchaseOrderAuditorRequest request, CancellationToken cancellationToken = default)

    #region 获取单条采购订单审核人员实例  +virtual GetAsync(KeyPurchaseOrderAuditorRequest request, CancellationToken cancellationToken = default)
    /// <summary>
    /// 获取单条采购订单审核人员对象实例
    /// </summary>
    /// <param name="request">主键对象</param>
    /// <param name="cancellationToken">取消任务令牌</param>
    /// <returns>200 OK</returns>
    [DisplayName("获取单条采购订单审核人员对象实例")]
    [ApiDescriptionSettings(Name = "Get"), HttpGet]
    public virtual Task<PurchaseOrderAuditorResponse> GetAsync([FromQuery] KeyPurchaseOrderAuditorRequest request, CancellationToken cancellationToken = default)
    {
        // The null guard runs before the query is built, because the Where lambda reads
        // request.Id.
        if (request is null) throw Oops.Oh(ErrorCode.D1200);
        // Filters on the primary key and projects to the response type before taking the first
        // match.
        return _repository.AsQueryable()
            .Where(x => x.Id == request.Id)
            .Select<PurchaseOrderAuditorResponse>()
            .FirstAsync(cancellationToken);
    }
    #endregion 获取单条采购订单审核人员实例  +virtual GetAsync(KeyPurchaseOrderAuditorRequest request, CancellationToken cancellationToken = default)

    #region 设置实体采购订单审核人员  +virtual SetAsync(SetPurchaseOrderAuditorRequest request, CancellationToken cancellationToken = default)

    /// <summary>
    /// 设置采购订单审核人员
    /// </summary>
    /// <param name="request">实体对象参数</param>
    /// <param name="cancellationToken">取消任务令牌</param>
    /// <returns>200 OK</returns>
    [DisplayName("设置采购订单审核人员")]
    [ApiDescriptionSettings(Name = "Set"), HttpPost]
    public virtual async Task<bool> SetAsync(SetPurchaseOrderAuditorRequest request, CancellationToken cancellationToken = default)
    {
        // D1200 is thrown for a null request rather than returning false.
        if (request is null) throw Oops.Oh(ErrorCode.D1200);
        bool result = false;
        // An Id of zero or below skips the database check and goes straight to insert.
        var hasId = request.Id > 0;
        if (hasId)
        {
            // A positive Id must also exist in the table to count as an update; otherwise the
            // record is inserted.
            hasId = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        }
        // Examples: Id 0 is inserted; Id 7 with no row is inserted; Id 7 with an existing row is
        // updated.
        if (hasId)
        {
            result = await UpdateAsync(request, cancellationToken);
        }
        else
        {
            (result, _) = await AddAsync(request, cancellationToken);
        }
        // False means the mapped entity had no value or the write affected nothing.
        return result;
    }

    #endregion 设置实体采购订单审核人员  +virtual SetAsync(SetPurchaseOrderAuditorRequest request, CancellationToken cancellationToken = default)

    #region 同步采购订单审核人员  +virtual SyncAsync(SyncRequest<SetPurchaseOrderAuditorRequest> request, CancellationToken cancellationToken = default)

    /// <summary>
    /// 同步采购订单审核人员
    /// </summary>
    /// <param name="request">同步请求参数</param>
    /// <param name="cancellationToken">取消任务令牌</param>
    /// <returns>200 OK</returns>
    [DisplayName("同步采购订单审核人员")]
    [NonAction]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetPurchaseOrderAuditorRequest> request,
        CancellationToken cancellationToken = default)
    {
        // Starts as a failure, so any request that matches neither branch below ends unpublished
        // and the method returns false.
        var syncResult = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        // A delete is only attempted when BusinessId is positive. A delete flag with BusinessId 0
        // writes nothing. A record that
        // is already gone locally counts as deleted, so a redelivered delete succeeds.
        if (request.IsDeleted && request.BusinessId > 0)
        {
            // Checking existence first keeps DeleteAsync from throwing D1600 for a missing row.
            var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
            // The short-circuit means DeleteAsync runs only when the row is present.
            syncResult = !exists || await DeleteAsync(new KeyPurchaseOrderAuditorRequest { Id = request.BusinessId }, cancellationToken)
                ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        else if (!request.IsDeleted && request.Data.HasVal())
        {
            if (request.BusinessId > 0)
            {
                // A positive BusinessId overrides whatever Id the incoming data carries, so the
                // sync targets the local record it names.
                request.Data.Id = request.BusinessId;
            }
            // The same upsert rule as SetAsync: a positive Id that exists means update, anything
            // else means insert.
            var hasId = request.Data.Id > 0;
            if (hasId)
            {
                hasId = await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);
            }
            if (hasId)
            {
                // Echoes the resolved local Id back into the request so the published result
                // carries it.
                request.BusinessId = request.Data.Id;
                syncResult = await UpdateAsync(request.Data, cancellationToken)
                     ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                     : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                // Item1 is the success flag and Item2 the new key, which is zero on failure.
                var item = await AddAsync(request.Data, cancellationToken);
                // Only a successful insert replaces BusinessId; on failure the original value is
                // reported in the failure result.
                if (item.Item1) request.BusinessId = item.Item2;
                syncResult = item.Item1
                    ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                    : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
        }

        // Only successful results with a non-blank ResultEventId are published; failures are never
        // sent.
        if (syncResult is not null && syncResult.SyncStatus == SyncStatus.Success && !string.IsNullOrWhiteSpace(request.ResultEventId))
        {
            await MessageCenter.PublishSyncResultAsync(request.ResultEventId, syncResult, cancellationToken);
            // True means both the write succeeded and the result was published.
            return true;
        }
        // Reached on any failure, on a request that matched no branch, or on success without a
        // ResultEventId.
        return false;
    }
    #endregion 同步采购订单审核人员  +virtual SyncAsync(SyncRequest<SetPurchaseOrderAuditorRequest> request, CancellationToken cancellationToken = default)

    #region 删除采购订单审核人员数据  +virtual DeleteAsync(KeyPurchaseOrderAuditorRequest request, CancellationToken cancellationToken = default)

    /// <summary>
    /// 删除采购订单审核人员
    /// </summary>
    /// <param name="request">主键对象</param>
    /// <param name="cancellationToken">取消任务令牌</param>
    /// <returns>200 OK</returns>
    [DisplayName("删除采购订单审核人员")]
    [ApiDescriptionSettings(Name = "Delete"), HttpDelete]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyPurchaseOrderAuditorRequest request, CancellationToken cancellationToken = default)
    {
        // A null request is reported with D1200, and a missing row with D1600 just below.
        if (request is null) throw Oops.Oh(ErrorCode.D1200);
        // Existence is checked first, so deleting a row that is not there throws instead of
        // returning false.
        if (!await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken))
            throw Oops.Oh(ErrorCode.D1600);
        // Deletes by primary key and returns the repository's success flag.
        return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
    }
    #endregion 删除采购订单审核人员数据  +virtual DeleteAsync(KeyPurchaseOrderAuditorRequest request, CancellationToken cancellationToken = default)

    /// <summary>
    /// 创建采购订单审核人员
    /// </summary>
    /// <param name="request">实体对象参数</param>
    /// <param name="cancellationToken">取消任务令牌</param>
    /// <returns>是否成功</returns>
    private async Task<(bool, long)> AddAsync(SetPurchaseOrderAuditorRequest request, CancellationToken cancellationToken = default)
    {
        // Called with a null request, this throws rather than returning (false, 0).
        if (request is null) throw Oops.Oh(ErrorCode.D1200);
        // Maps the request onto a new entity, so every field the mapping copies is written on
        // insert.
        var item = request.Adapt<PurchaseOrderAuditor>();
        bool result = false;
        // HasVal decides whether the mapped entity is worth inserting; when it does not pass, the
        // method returns (false, 0) without touching the database.
        if (item.HasVal())
        {
            if (await _repository.InsertAsync(item, cancellationToken))
            {
                // Success also requires the entity to hold a positive Id after the insert, which
                // is the key handed back to SyncAsync.
                result = item.Id > 0;
            }
        }
        // The key is returned only with success; every failure yields (false, 0).
        return (result, result ? item.Id : 0);
    }

    /// <summary>
    ///  更新采购订单审核人员
    /// </summary>
    /// <param name="request">实体对象参数</param>
    /// <param name="cancellationToken">取消任务令牌</param>
    /// <returns>是否成功</returns>
    private async Task<bool> UpdateAsync(SetPurchaseOrderAuditorRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null) throw Oops.Oh(ErrorCode.D1200);
        // The mapped entity carries the request's Id, which selects the row to update.
        var item = request.Adapt<PurchaseOrderAuditor>();
        bool result = false;
        if (item.HasVal())
        {
            // The first argument of IgnoreColumns tells SqlSugar to skip null columns, so null
            // fields in the request leave stored values unchanged, and success means at least one
            // row was affected.
            result = await _repository.AsUpdateable(item)
            .IgnoreColumns(true, false, false)
            .ExecuteCommandAsync(cancellationToken) > 0;
        }
        // False when HasVal rejects the mapped entity or no row matched its Id.
        return result;
    }
}
