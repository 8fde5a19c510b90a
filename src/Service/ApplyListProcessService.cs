/*
 * Serves CRUD endpoints for the ApplyListProcess table through a SqlSugar repository, plus
 * SyncAsync, which is not an endpoint and applies one replicated change. After a successful
 * change, SyncAsync publishes the outcome to MessageCenter when an event id is supplied. Query
 * endpoints project rows directly into response types, while SetAsync and SyncAsync map request
 * data onto an ApplyListProcess entity and call the private AddAsync or UpdateAsync. The branch
 * depends on whether a positive Id already exists in the table. Delete requires the row to exist
 * and raises D1005 otherwise.
 */
using Furion;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;

using System.ComponentModel;
using RenneVik.CAP;
using RenneVik.Core;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Request;
using RenneVik.Services;
using RenneVik.Warehouse.DataEntity;

using Mapster;
using SqlSugar;

using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

using Microsoft.AspNetCore.Mvc;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 申领记录流程明细服务类
/// </summary>
[Description("申领记录流程明细服务类")]
[DisplayName("申领记录流程明细服务类")]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
public class ApplyListProcessService : IApplyListProcessService, IDynamicApiController, ITransient
{
    /// <summary>
    /// 服务提供器
    /// </summary>
    private readonly IServiceProvider _provider;

    /// <summary>
    /// 申领记录流程明细仓储
    /// </summary>
    private readonly ISqlSugarRepository<ApplyListProcess> _repository;

    /// <summary>
    /// 构造函数
    /// </summary>
    public ApplyListProcessService(IServiceProvider provider
        , ISqlSugarRepository<ApplyListProcess> repository
        )
    {
        _provider = provider;
        _repository = repository;
    }

    /// <summary>
    /// 获取申领记录流程明细分页列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取申领记录流程明细分页列表")]
    [ApiDescriptionSettings(Name = "page")]
    [HttpPost]
    public virtual async Task<IPagedList<ApplyListProcessItemResponse>> PageAsync(PageApplyListProcessRequest request, CancellationToken cancellationToken = default)
    {
        // Sorting defaults to Id ascending when the request does not supply its own order, and the
        // same request supplies the paging values used for ApplyListProcessItemResponse.
        return await _repository.AsQueryable()
            .OrderBuilder(request, buildFieldName: "Id", defaultOrderAsc: true)
            .ToPagedListAsync<ApplyListProcess, ApplyListProcessItemResponse>(request, cancellationToken);
    }

    /// <summary>
    /// 获取申领记录流程明细列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取申领记录流程明细列表")]
    [ApiDescriptionSettings(Name = "list")]
    [HttpPost]
    public virtual async Task<IEnumerable<ApplyListProcessItemResponse>> GetListAsync(ListApplyListProcessRequest request, CancellationToken cancellationToken = default)
    {
        // Returns the whole table with no filtering, mapped to ApplyListProcessItemResponse by the
        // query itself.
        return await _repository.AsQueryable()
            .Select<ApplyListProcessItemResponse>()
            .ToListAsync(cancellationToken);
    }

    /// <summary>
    /// 获取单条申领记录流程明细对象实例
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Get")]
    [HttpGet]
    [DisplayName("获取单条申领记录流程明细对象实例")]
    public virtual Task<ApplyListProcessResponse> GetAsync([FromQuery] KeyApplyListProcessRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null)
        {
            // D1001 is the shared error for a null request in the public and private methods that
            // take one.
            throw Oops.Oh(ErrorCode.D1001);
        }

        // Looks up by primary key and projects the match into ApplyListProcessResponse.
        return _repository.AsQueryable()
            .Where(x => x.Id == request.Id)
            .Select<ApplyListProcessResponse>().FirstAsync(cancellationToken);
    }

    /// <summary>
    /// 设置申领记录流程明细
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Set")]
    [HttpPost]
    [DisplayName("设置申领记录流程明细")]
    public virtual async Task<bool> SetAsync(SetApplyListProcessRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null)
        {
            throw Oops.Oh(ErrorCode.D1001);
        }
        var result = false;
        // Zero or a negative Id skips the lookup and goes straight to insert.
        var isExist = request.Id > 0;
        if (isExist)
        {
            isExist = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        }
        // Update runs only when the positive Id was actually found; an unknown positive Id is
        // inserted instead.
        if (isExist)
        {
            result = await UpdateAsync(request, cancellationToken);
        }
        else
        {
            result = (await AddAsync(request, cancellationToken)).result;
        }

        return result;
    }

    /// <summary>
    /// 同步申领记录流程明细
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [NonAction]
    [DisplayName("同步申领记录流程明细")]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetApplyListProcessRequest> request,
        CancellationToken cancellationToken = default)
    {
        var syncResult = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        // When IsDeleted is set, this branch runs only for a positive BusinessId; otherwise
        // syncResult keeps its initial Fail value and nothing is written.
        if (request.IsDeleted && request.BusinessId > 0)
        {
            // A row that is already gone locally counts as deleted, so a redelivered delete succeeds.
            var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
            // A missing row is reported as Success without calling DeleteAsync, which would
            // otherwise throw D1005 and break the sync.
            syncResult = !exists || await DeleteAsync(new() { Id = request.BusinessId }, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        else if (!request.IsDeleted && request.Data.HasVal())
        {
            // The sender's BusinessId takes priority: with BusinessId 12 and Data.Id 0, Data.Id
            // becomes 12 and row 12 is checked for an update.
            if (request.BusinessId > 0)
            {
                request.Data.Id = request.BusinessId;
            }
            var isExist = request.Data.Id > 0;
            if (isExist)
            {
                isExist = await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);
            }
            if (isExist)
            {
                // The Success or Fail result reports the row id that was actually updated.
                request.BusinessId = request.Data.Id;
                syncResult = await UpdateAsync(request.Data, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                // On a successful insert, the generated key replaces BusinessId so the published
                // result carries it; on failure, BusinessId keeps its incoming value.
                var (result, businessId) = await AddAsync(request.Data, cancellationToken);
                if (result)
                {
                    request.BusinessId = businessId;
                }
                syncResult = result ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
        }

        // True is returned only after a successful result has been published; a successful write
        // without a ResultEventId returns false, the same as a failed one.
        if (syncResult?.SyncStatus == SyncStatus.Success && !string.IsNullOrWhiteSpace(request.ResultEventId))
        {
            await MessageCenter.PublishSyncResultAsync(request.ResultEventId, syncResult, cancellationToken);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 删除申领记录流程明细
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Delete")]
    [HttpDelete]
    [DisplayName("删除申领记录流程明细")]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyApplyListProcessRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null)
        {
            throw Oops.Oh(ErrorCode.D1001);
        }
        // A missing Id is reported as error D1005 instead of being passed to the repository
        // delete.
        var isExist = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        if (!isExist)
        {
            throw Oops.Oh(ErrorCode.D1005);
        }
        return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
    }


    /// <summary>
    /// 新增申领记录流程明细
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<(bool result, long businessId)> AddAsync(SetApplyListProcessRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null)
        {
            throw Oops.Oh(ErrorCode.D1001);
        }
        // The request, Id included, is mapped onto a fresh ApplyListProcess entity.
        var data = request.Adapt<ApplyListProcess>();
        var result = false;
        if (data.HasVal())
        {

            var isOk = await _repository.InsertAsync(data, cancellationToken);
            if (isOk)
            {
                // An insert that reports success but leaves the entity's Id at zero or below still
                // counts as a failure here.
                result = data.Id > 0;
            }
        }
        return (result, result ? data.Id : 0);
    }

    /// <summary>
    /// 更新申领记录流程明细
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<bool> UpdateAsync(SetApplyListProcessRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null)
        {
            throw Oops.Oh(ErrorCode.D1001);
        }
        var data = request.Adapt<ApplyListProcess>();
        var result = false;
        if (data.HasVal())
        {
            // Columns whose mapped value is null are excluded from the UPDATE, which lets a
            // partial request change only the fields it sets.
            result = await _repository.AsUpdateable(data)
                    .IgnoreColumns(ignoreAllNullColumns: true)
                    .ExecuteCommandAsync(cancellationToken) > 0;
        }
        return result;
    }
}
