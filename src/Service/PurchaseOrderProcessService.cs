/*
 * Provides HTTP create, read, update, delete and status endpoints for PurchaseOrderProcess records
 * through one SqlSugar repository, plus a sync handler that is not exposed as an action. SetAsync
 * and SyncAsync choose between the private AddAsync and UpdateAsync by checking whether the target
 * Id already exists, and SyncAsync sends deletes through DeleteAsync. After a successful synced
 * write, the outcome is published to the message centre under the request's ResultEventId. The
 * class also derives from BaseService, which receives the same service provider.
 */
using RenneVik.CAP;
using RenneVik.Enums;
using RenneVik.Request;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <inheritdoc cref="IPurchaseOrderProcessService" />
[Description("采购订单流程明细服务类")]
[DisplayName("采购订单流程明细服务类")]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
public class PurchaseOrderProcessService(IServiceProvider provider
        , ISqlSugarRepository<PurchaseOrderProcess> repository)
    : BaseService(provider), IPurchaseOrderProcessService
{
    private readonly IServiceProvider _provider = provider;
    private readonly ISqlSugarRepository<PurchaseOrderProcess> _repository = repository;

    /// <inheritdoc />
    [DisplayName("获取采购订单流程明细分页列表")]
    [ApiDescriptionSettings(Name = "page")]
    [HttpPost]
    public virtual async Task<IPagedList<PurchaseOrderProcessItemResponse>> PageAsync(PagePurchaseOrderProcessRequest request
        , CancellationToken cancellationToken = default)
    {
        // Ordering is composed from the paging request together with the "Id" column and flag
        // passed here, before paging and mapping to item responses.
        var query = _repository.AsQueryable()
            .OrderBuilder(request, "", "Id", true);
        return await query.ToPagedListAsync<PurchaseOrderProcess, PurchaseOrderProcessItemResponse>(request, cancellationToken);
    }

    /// <inheritdoc />
    [DisplayName("获取采购订单流程明细列表")]
    [ApiDescriptionSettings(Name = "list")]
    [HttpPost]
    public virtual async Task<IEnumerable<PurchaseOrderProcessItemResponse>> GetListAsync(ListPurchaseOrderProcessRequest request
        , CancellationToken cancellationToken = default)
        => await _repository.AsQueryable().OrderByDescending(x=>x.CreateTime).Select<PurchaseOrderProcessItemResponse>().ToListAsync(cancellationToken);

    /// <inheritdoc />
    [ApiDescriptionSettings(Name = "Get")]
    [HttpGet]
    [DisplayName("获取单条采购订单流程明细对象实例")]
    public virtual Task<PurchaseOrderProcessResponse> GetAsync([FromQuery] KeyPurchaseOrderProcessRequest request
        , CancellationToken cancellationToken = default)
    {
        if (request == null) { throw Oops.Oh(ErrorCode.D1000); }
        return _repository.AsQueryable().Where(x => x.Id == request.Id).Select<PurchaseOrderProcessResponse>().FirstAsync(cancellationToken);
    }

    /// <inheritdoc />
    [ApiDescriptionSettings(Name = "Set")]
    [HttpPost]
    [DisplayName("设置采购订单流程明细")]
    public virtual async Task<bool> SetAsync(SetPurchaseOrderProcessRequest request
        , CancellationToken cancellationToken = default)
    {
        if (request == null) { throw Oops.Oh(ErrorCode.D1000); }
        var result = false;
        // Insert is chosen whenever Id is not positive or names no stored row; only a positive Id
        // found in the table leads to an update.
        var exists = request.Id > 0 && await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        if (exists) { result = await UpdateAsync(request, cancellationToken); }
        else { result = (await AddAsync(request, cancellationToken)).success; }
        return result;
    }

    /// <inheritdoc />
    [ApiDescriptionSettings(Name = "SetStatus")]
    [HttpPost]
    [DisplayName("设置采购订单流程明细启/禁用状态")]
    public virtual async Task<bool> SetStatusAsync(SetPurchaseOrderStatusRequest request
        , CancellationToken cancellationToken = default)
    {
        if (request == null) { throw Oops.Oh(ErrorCode.D1000); }
        // The status is checked against the PurchaseOrderStatus enum before any database access,
        // so a value outside its defined members throws D9002 and nothing is read.
        if (!Enum.IsDefined(typeof(PurchaseOrderStatus), request.Status))
        {
            throw Oops.Oh(ErrorCode.D9002);
        }
        var result = true;
        // Loading the stored row means the update writes back its current values with only Status
        // replaced.
        var entity = await _repository.AsQueryable().FirstAsync(x => x.Id == request.Id, cancellationToken);
        if (entity.HasVal())
        {
            // ReSetValue assigns the requested Status on the entity, and IgnoreColumns(true) drops
            // null columns from the UPDATE; a positive affected count is success.
            var count = await _repository.AsUpdateable(entity).ReSetValue(x => x.Status = request.Status).IgnoreColumns(true).ExecuteCommandAsync(cancellationToken);
            result = count > 0;
        }
        return result;
    }

    /// <inheritdoc />
    [NonAction]
    [DisplayName("同步采购订单流程明细")]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetPurchaseOrderProcessRequest> request
        , CancellationToken cancellationToken = default)
    {
        // Starts as a failure result. A delete without a positive BusinessId, or an upsert without
        // Data, falls through, publishes nothing and returns false.
        var response = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        // A record that is already gone locally counts as deleted, so a redelivered delete succeeds.
        if (request.IsDeleted && request.BusinessId > 0)
        {
            var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
            // The existence guard avoids calling DeleteAsync, which throws D1020 when the row is
            // missing.
            response = !exists || await DeleteAsync(new KeyPurchaseOrderProcessRequest { Id = request.BusinessId }, cancellationToken)
            ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
            : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        else if (!request.IsDeleted && request.Data.HasVal())
        {
            // A positive BusinessId is the local key and overrides Data.Id; with BusinessId 0, the
            // Id inside Data is used as sent.
            if (request.BusinessId > 0) { request.Data.Id = request.BusinessId; }
            var exists = request.Data.Id > 0 && await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);
            if (exists)
            {
                // BusinessId is set to the matched local Id, so the published result names the
                // updated row.
                request.BusinessId = request.Data.Id;
                response = await UpdateAsync(request.Data, cancellationToken)
               ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
               : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                var result = await AddAsync(request.Data, cancellationToken);
                // The identity from the insert becomes BusinessId for the published result; on
                // failure BusinessId keeps its incoming value.
                if (result.success) { request.BusinessId = result.Id; }
                response = result.success
                ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
        }
        // Publishing happens only for a successful result with a non-blank ResultEventId. The
        // return value reports whether it was published, not whether the write succeeded.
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
    [DisplayName("删除采购订单流程明细")]
    [HttpDelete]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyPurchaseOrderProcessRequest request
        , CancellationToken cancellationToken = default)
    {
        if (request == null) { throw Oops.Oh(ErrorCode.D1000); }
        var exists = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        // A missing row raises D1020 here instead of returning false.
        if (!exists) { throw Oops.Oh(ErrorCode.D1020); }
        return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
    }

    /// <summary>
    /// 增加
    /// </summary>
    /// <param name="request">设置采购订单流程明细请求参数</param>
    /// <param name="cancellationToken">取消任务Token</param>
    /// <returns><see cref="Task{true}"/> 增加成功；<see cref="Task{false}"/> 增加失败。</returns>
    private async Task<(bool success, long Id)> AddAsync(SetPurchaseOrderProcessRequest request
        , CancellationToken cancellationToken = default)
    {
        if (request == null) { throw Oops.Oh(ErrorCode.D1000); }
        var item = request.Adapt<PurchaseOrderProcess>();
        var result = false;
        if (item.HasVal())
        {
            // InsertAsync reports success as a bool. The record counts as added only if the
            // entity's Id is also positive afterwards; that Id goes into the tuple, and 0
            // otherwise.
            var count = await _repository.InsertAsync(item, cancellationToken);
            if (count)
            {
                result = item.Id > 0;
            }
        }
        return new(result, result ? item.Id : 0);
    }

    /// <summary>
    /// 修改
    /// </summary>
    /// <param name="request">设置采购订单流程明细请求参数</param>
    /// <param name="cancellationToken">取消任务Token</param>
    /// <returns><see cref="Task{true}"/> 修改成功；<see cref="Task{false}"/> 修改失败。</returns>
    private async Task<bool> UpdateAsync(SetPurchaseOrderProcessRequest request
        , CancellationToken cancellationToken = default)
    {
        if (request == null) { throw Oops.Oh(ErrorCode.D1000); }
        var item = request.Adapt<PurchaseOrderProcess>();
        var result = false;
        if (item.HasVal())
        {
            // Null properties of the mapped entity are excluded from the UPDATE, so a partial
            // request leaves the other stored columns unchanged; at least one affected row is
            // needed for true.
            var count = await _repository.AsUpdateable(item).IgnoreColumns(true).ExecuteCommandAsync(cancellationToken);
            result = count > 0;
        }
        return result;
    }
}
