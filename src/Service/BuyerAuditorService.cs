/*
 * Exposes buyer auditor records through a Furion dynamic API for paging, listing, single lookup,
 * set and delete, and also applies incoming sync messages to the same table. Reads project
 * BuyerAuditor rows directly into response types. Writes from SetAsync and SyncAsync first test
 * whether a row with the target id exists, then go through the private AddAsync or UpdateAsync,
 * which map the request onto a BuyerAuditor with Mapster. A sync that succeeds is announced
 * through the message center when the message carries a result event id.
 */
using System.ComponentModel;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using SqlSugar;
using RenneVik.DataAccess.SqlSugar;
using Microsoft.AspNetCore.Mvc;
using RenneVik.CAP;
using RenneVik.Enums;
using RenneVik.Request;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 采购审核人员服务类。
/// </summary>
[Description("采购审核人员服务类")]
[DisplayName("采购审核人员服务类")]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
public class BuyerAuditorService(IServiceProvider provider, ISqlSugarRepository<BuyerAuditor> repository)
    : IDynamicApiController, IBuyerAuditorService, ITransient
{
    private readonly IServiceProvider _provider = provider;
    /// <summary>
    /// The only repository for BuyerAuditor rows; every query and write in this class is issued
    /// through it.
    /// </summary>
    private readonly ISqlSugarRepository<BuyerAuditor> _repository = repository;

    /// <summary>
    /// 获取采购审核人员分页列表。
    /// </summary>
    /// <param name="request">搜索参数</param>
    /// <returns></returns>
    [DisplayName("获取采购审核人员分页列表")]
    [ApiDescriptionSettings(Name = "page")]
    [HttpPost]
    public virtual async Task<IPagedList<BuyerAuditorItemResponse>> PageAsync(PageBuyerAuditorRequest request,
        CancellationToken cancellationToken = default)
        => await _repository.AsQueryable().OrderBuilder(request).ToPagedListAsync<BuyerAuditor, BuyerAuditorItemResponse>(request, cancellationToken);

    /// <summary>
    /// 获取采购审核人员列表。
    /// </summary>
    /// <returns></returns>
    [DisplayName("获取采购审核人员列表")]
    [ApiDescriptionSettings(Name = "list")]
    [HttpPost]
    public virtual async Task<IEnumerable<BuyerAuditorItemResponse>> GetListAsync(ListBuyerAuditorRequest request,
        CancellationToken cancellationToken = default)
        => await _repository.AsQueryable().Select<BuyerAuditorItemResponse>().ToListAsync(cancellationToken);

    /// <summary>
    /// 获取单条采购审核人员对象实例
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Get")]
    [HttpGet]
    [DisplayName("获取单条采购审核人员对象实例")]
    public virtual Task<BuyerAuditorResponse> GetAsync([FromQuery] KeyBuyerAuditorRequest request,
        CancellationToken cancellationToken = default)
    {
        // Null requests fail with NotHasParamenters; a missing id is not an error at this point.
        if (request is null)
            throw Oops.Oh(ErrorCode.NotHasParamenters);
        // Composes the filter only; FirstAsync executes it and maps the first match into
        // BuyerAuditorResponse.
        var couponReceive = _repository.AsQueryable().Where(x => x.Id == request.Id);

        return couponReceive.Select<BuyerAuditorResponse>().FirstAsync(cancellationToken);
    }

    /// <summary>
    /// 设置采购审核人员。
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Set")]
    [HttpPost]
    [DisplayName("设置采购审核人员")]
    public virtual async Task<bool> SetAsync(SetBuyerAuditorRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null)
            throw Oops.Oh(ErrorCode.NotHasParamenters);
        bool result = false;
        // Zero or a negative id always leads to an insert; a positive id leads to an update only
        // when that row exists.
        bool isUpdate = request.Id > 0;
        if (isUpdate)
        {
            // Example: Id = 15 with no stored row 15 turns isUpdate back to false, and the request
            // is inserted as it stands.
            isUpdate = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        }
        if (isUpdate)
        {
            result = await UpdateAsync(request, cancellationToken);
        }
        else
        {
            // The id produced by AddAsync is discarded here; only whether the insert succeeded is
            // returned.
            result = (await AddAsync(request, cancellationToken)).Success;
        }
        return result;
    }

    /// <summary>
    /// 同步采购审核人员。
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    [NonAction]
    [DisplayName("同步采购审核人员")]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetBuyerAuditorRequest> request, CancellationToken cancellationToken = default)
    {
        // The default Fail covers messages that reach no branch below, such as a delete with
        // BusinessId 0 or an upsert without Data; these return false.
        SyncResult syncResult = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        // 删除
        if (request.IsDeleted && request.BusinessId > 0)
        {
            // A row that is already gone locally counts as deleted, so a redelivered delete succeeds.
            var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
            // The existence check also avoids the NotFoundException that DeleteAsync raises for a
            // row that is not there.
            syncResult = !exists || await DeleteAsync(new() { Id = request.BusinessId }, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        // 新增或更新
        else if (!request.IsDeleted && request.Data.HasVal())
        {
            // A positive BusinessId names the local row and replaces the payload's id; with
            // BusinessId = 3 and Data.Id = 9, row 3 is the one checked and updated.
            if (request.BusinessId > 0)
                request.Data.Id = request.BusinessId;
            bool isUpdate = request.Data.Id > 0;
            if (isUpdate)
            {
                // When the chosen row does not exist, control falls to the insert branch rather
                // than failing.
                isUpdate = await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);
            }
            if (isUpdate)
            {
                // Copying Data.Id into BusinessId makes the published result name the local row
                // even when only the payload supplied the id.
                request.BusinessId = request.Data.Id;
                syncResult = await UpdateAsync(request.Data, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                var (success, businessId) = await AddAsync(request.Data, cancellationToken);
                // After a successful insert, BusinessId carries the new local id back to the
                // sender; a failed insert leaves the incoming value.
                if (success)
                    request.BusinessId = businessId;
                syncResult = success ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
        }
        // true is returned only when a successful result was published; success without a
        // ResultEventId returns false, and failures are not published.
        if (syncResult is not null && syncResult.SyncStatus == Enums.SyncStatus.Success && !request.ResultEventId.IsNullOrWhiteSpace()) // 发布成功消息
        {
            await MessageCenter.PublishSyncResultAsync(request.ResultEventId, syncResult, cancellationToken);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 删除采购审核人员。
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Delete")]
    [HttpDelete]
    [DisplayName("删除采购审核人员")]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyBuyerAuditorRequest request, CancellationToken cancellationToken = default)
    {
        // Both a null request and an id with no row raise errors before anything is deleted.
        if (request is null)
            throw Oops.Oh(ErrorCode.NotHasParamenters);
        var isAny = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        if (!isAny)
            throw Oops.Oh(ErrorCode.NotFoundException);

        // The result is the repository's report for deleting the rows that match the id.
        return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
    }

    /// <summary>
    /// 新增采购审核人员。
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns>返回新增是否成功和新增记录的Id</returns>
    private async Task<(bool Success, long BusinessId)> AddAsync(SetBuyerAuditorRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null)
            throw Oops.Oh(ErrorCode.NotHasParamenters);
        // Mapster copies the request's same-named properties onto a fresh BuyerAuditor entity.
        var data = request.Adapt<BuyerAuditor>();
        bool result = false;
        if (data.HasVal())
        {
            var success = await _repository.InsertAsync(data, cancellationToken);
            if (success)
            {
                // The insert counts as successful only if the repository reports success and the
                // entity ends up with a positive Id; otherwise (false, 0) is returned.
                result = data.Id > 0;
            }
        }
        return new(result, result ? data.Id : 0);
    }

    /// <summary>
    /// 更新采购审核人员。
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<bool> UpdateAsync(SetBuyerAuditorRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null)
            throw Oops.Oh(ErrorCode.NotHasParamenters);
        var entity = request.Adapt<BuyerAuditor>();
        bool result = false;
        if (entity.HasVal())
        {
            // With the first IgnoreColumns flag set, null properties are left out of the UPDATE so
            // their stored values survive; true means at least one row changed.
            result = await _repository.AsUpdateable(entity).IgnoreColumns(true, false, false).ExecuteCommandAsync(cancellationToken) > 0;
        }
        return result;
    }
}
