/*
 * Exposes HTTP create, read, update and delete endpoints over the PurchaseList table through one
 * SqlSugar repository, plus a sync handler that is not exposed as an action. SetAsync and
 * SyncAsync both go through the private AddAsync and UpdateAsync, which map the request onto a
 * PurchaseList entity, and SyncAsync also reuses DeleteAsync. GetAsync, SetAsync, DeleteAsync and
 * the private helpers reject a null request with D1000. SyncAsync publishes a successful outcome
 * to the message centre when a ResultEventId is given.
 */
using RenneVik.CAP;
using RenneVik.Enums;
using RenneVik.Request;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <inheritdoc cref="IPurchaseListService" />
[Description("采购清单服务类")]
[DisplayName("采购清单服务类")]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
public class PurchaseListService(IServiceProvider provider
        , ISqlSugarRepository<PurchaseList> repository)
    : IPurchaseListService
{
    private readonly IServiceProvider _provider = provider;
    private readonly ISqlSugarRepository<PurchaseList> _repository = repository;

    /// <inheritdoc />
    [DisplayName("获取采购清单分页列表")]
    [ApiDescriptionSettings(Name = "page")]
    [HttpPost]
    public virtual async Task<IPagedList<PurchaseListItemResponse>> PageAsync(PagePurchaseListRequest request
        , CancellationToken cancellationToken = default)
    {
        // Sorting is built from the paging request together with the "Id" column and flag passed
        // here; ToPagedListAsync then applies the request's paging and maps each row to an item
        // response.
        var query = _repository.AsQueryable().OrderBuilder(request, "", "Id", true);
        return await query.ToPagedListAsync<PurchaseList, PurchaseListItemResponse>(request, cancellationToken);
    }

    /// <inheritdoc />
    [DisplayName("获取采购清单列表")]
    [ApiDescriptionSettings(Name = "list")]
    [HttpPost]
    public virtual async Task<IEnumerable<PurchaseListItemResponse>> GetListAsync(ListPurchaseListRequest request
        , CancellationToken cancellationToken = default)
        => await _repository.AsQueryable().Select<PurchaseListItemResponse>().ToListAsync(cancellationToken);

    /// <inheritdoc />
    [ApiDescriptionSettings(Name = "Get")]
    [HttpGet]
    [DisplayName("获取单条采购清单对象实例")]
    public virtual Task<PurchaseListResponse> GetAsync([FromQuery] KeyPurchaseListRequest request
        , CancellationToken cancellationToken = default)
    {
        if (request == null) { throw Oops.Oh(ErrorCode.D1000); }
        // Filters on the primary key and projects straight into the response type, so only the
        // first matching row is read.
        return _repository.AsQueryable().Where(x => x.Id == request.Id).Select<PurchaseListResponse>().FirstAsync(cancellationToken);
    }

    /// <inheritdoc />
    [ApiDescriptionSettings(Name = "Set")]
    [HttpPost]
    [DisplayName("设置采购清单")]
    public virtual async Task<bool> SetAsync(SetPurchaseListRequest request
        , CancellationToken cancellationToken = default)
    {
        if (request == null) { throw Oops.Oh(ErrorCode.D1000); }
        var result = false;
        // An Id of zero or less skips the lookup and goes to insert, so sending Id 0 creates a
        // record; a positive Id that matches no row also falls through to insert rather than
        // failing.
        var exists = request.Id > 0 && await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        if (exists) { result = await UpdateAsync(request, cancellationToken); }
        else { result = (await AddAsync(request, cancellationToken)).success; }
        return result;
    }

    /// <inheritdoc />
    [NonAction]
    [DisplayName("同步采购清单")]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetPurchaseListRequest> request
        , CancellationToken cancellationToken = default)
    {
        // Starts as a failure, so a request that matches neither branch, such as a non-deleted
        // message without Data, publishes nothing and returns false.
        var response = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        // A deletion with a BusinessId of zero writes nothing. A record that is
        // already gone locally counts as deleted, so a redelivered delete succeeds.
        if (request.IsDeleted && request.BusinessId > 0)
        {
            var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
            // The existence check matters because DeleteAsync throws D1020 for a missing row;
            // short-circuiting skips that call.
            response = !exists || await DeleteAsync(new KeyPurchaseListRequest { Id = request.BusinessId }, cancellationToken)
            ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
            : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        else if (!request.IsDeleted && request.Data.HasVal())
        {
            // A positive BusinessId overrides any Id in Data. For example, BusinessId 42 with
            // Data.Id 7 updates row 42 if it exists and otherwise inserts.
            if (request.BusinessId > 0) { request.Data.Id = request.BusinessId; }
            var exists = request.Data.Id > 0 && await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);
            if (exists)
            {
                // Copying Data.Id back covers a zero BusinessId with Data naming an existing row,
                // so the published result names the local row.
                request.BusinessId = request.Data.Id;
                response = await UpdateAsync(request.Data, cancellationToken)
               ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
               : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                var result = await AddAsync(request.Data, cancellationToken);
                // The new identity becomes BusinessId, which the published SyncResult carries
                // back; on failure BusinessId keeps its incoming value.
                if (result.success) { request.BusinessId = result.Id; }
                response = result.success
                ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
        }
        // Returns true only when the write succeeded and there is a non-blank ResultEventId to
        // publish to; a successful write without one still returns false.
        if (response != null && response.SyncStatus == SyncStatus.Success
            && !string.IsNullOrWhiteSpace(request.ResultEventId))
        {
            await MessageCenter.PublishSyncResultAsync(request.ResultEventId, response, cancellationToken);
            return true;
        }
        return false;
    }

    /// <inheritdoc />
    [ApiDescriptionSettings(Name = "Delete")]
    [HttpDelete]
    [DisplayName("删除采购清单")]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyPurchaseListRequest request
        , CancellationToken cancellationToken = default)
    {
        if (request == null) { throw Oops.Oh(ErrorCode.D1000); }
        var exists = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        if (!exists) { throw Oops.Oh(ErrorCode.D1020); }
        // The check above turns a missing row into the D1020 error instead of a plain false from
        // the delete.
        return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
    }

    /// <summary>
    /// 增加
    /// </summary>
    /// <param name="request">设置采购清单请求参数</param>
    /// <param name="cancellationToken">取消任务Token</param>
    /// <returns><see cref="Task{true}"/> 增加成功；<see cref="Task{false}"/> 增加失败。</returns>
    private async Task<(bool success, long Id)> AddAsync(SetPurchaseListRequest request
        , CancellationToken cancellationToken = default)
    {
        if (request == null) { throw Oops.Oh(ErrorCode.D1000); }
        var entity = request.Adapt<PurchaseList>();
        var result = false;
        if (entity.HasVal())
        {
            // The database-generated 64-bit key is written back to the entity. A non-positive key
            // counts as failure, and the tuple then carries Id 0.
            entity.Id = await _repository.InsertReturnBigIdentityAsync(entity, cancellationToken);
            result = entity.Id > 0;
        }
        return new(result, result ? entity.Id : 0);
    }

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="request">设置采购清单请求参数</param>
    /// <param name="cancellationToken">取消任务Token</param>
    /// <returns><see cref="Task{true}"/> 修改成功；<see cref="Task{false}"/> 修改失败。</returns>
    private async Task<bool> UpdateAsync(SetPurchaseListRequest request
        , CancellationToken cancellationToken = default)
    {
        if (request == null) { throw Oops.Oh(ErrorCode.D1000); }
        var entity = request.Adapt<PurchaseList>();
        var result = false;
        if (entity.HasVal())
        {
            // IgnoreColumns(true) leaves null properties out of the UPDATE, so fields omitted from
            // the request keep their stored values; success needs at least one affected row.
            result = await _repository.AsUpdateable(entity).IgnoreColumns(true).ExecuteCommandAsync(cancellationToken) > 0;
        }
        return result;
    }
}
