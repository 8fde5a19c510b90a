/*
 * Serves list, page, single-row, upsert and delete endpoints for the ApplyAuditor table through a
 * SqlSugar repository, plus a SyncAsync method that is not exposed as an endpoint. SyncAsync
 * applies a replicated change and reports the outcome through MessageCenter. Reads project rows
 * straight into response types in the query, while writes first map the request onto an
 * ApplyAuditor entity with Mapster. SetAsync and SyncAsync route the same way: a positive Id found
 * in the table goes to UpdateAsync, and anything else goes to AddAsync. The private write helpers
 * return false rather than throwing when nothing is written.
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
/// 申领审核人员服务类
/// </summary>
[Description("申领审核人员服务类")]
[DisplayName("申领审核人员服务类")]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
public class ApplyAuditorService : IApplyAuditorService, IDynamicApiController, ITransient
{
    /// <summary>
    /// 服务提供器
    /// </summary>
    private readonly IServiceProvider _provider;

    /// <summary>
    /// 申领审核人员仓储
    /// </summary>
    private readonly ISqlSugarRepository<ApplyAuditor> _repository;

    /// <summary>
    /// 构造函数
    /// </summary>
    public ApplyAuditorService(IServiceProvider provider
        , ISqlSugarRepository<ApplyAuditor> repository
        )
    {
        _provider = provider;
        _repository = repository;
    }

    /// <summary>
    /// 获取申领审核人员分页列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取申领审核人员分页列表")]
    [ApiDescriptionSettings(Name = "page")]
    [HttpPost]
    public virtual async Task<IPagedList<ApplyAuditorItemResponse>> PageAsync(PageApplyAuditorRequest request, CancellationToken cancellationToken = default)
    {
        // Ordering comes from the request, with Id and ascending passed as the default field and
        // direction; the same request then drives paging and the mapping to
        // ApplyAuditorItemResponse.
        return await _repository.AsQueryable()
            .OrderBuilder(request, buildFieldName: "Id", defaultOrderAsc: true)
            .ToPagedListAsync<ApplyAuditor, ApplyAuditorItemResponse>(request, cancellationToken);
    }

    /// <summary>
    /// 获取申领审核人员列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取申领审核人员列表")]
    [ApiDescriptionSettings(Name = "list")]
    [HttpPost]
    public virtual async Task<IEnumerable<ApplyAuditorItemResponse>> GetListAsync(ListApplyAuditorRequest request, CancellationToken cancellationToken = default)
    {
        // No Where clause is applied, so every row in the table is returned, projected to
        // ApplyAuditorItemResponse inside the query.
        return await _repository.AsQueryable()
            .Select<ApplyAuditorItemResponse>()
            .ToListAsync(cancellationToken);
    }

    /// <summary>
    /// 获取单条申领审核人员对象实例
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Get")]
    [HttpGet]
    [DisplayName("获取单条申领审核人员对象实例")]
    public virtual Task<ApplyAuditorResponse> GetAsync([FromQuery] KeyApplyAuditorRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null)
        {
            // A null request is rejected with D1001; SetAsync, DeleteAsync and both write helpers
            // repeat this guard.
            throw Oops.Oh(ErrorCode.D1001);
        }

        return _repository.AsQueryable()
            .Where(x => x.Id == request.Id)
            .Select<ApplyAuditorResponse>().FirstAsync(cancellationToken);
    }

    /// <summary>
    /// 设置申领审核人员
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Set")]
    [HttpPost]
    [DisplayName("设置申领审核人员")]
    public virtual async Task<bool> SetAsync(SetApplyAuditorRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null)
        {
            throw Oops.Oh(ErrorCode.D1001);
        }
        var result = false;
        // An Id of zero or less counts as new without touching the database; only a positive Id
        // costs an IsAnyAsync lookup.
        var isExist = request.Id > 0;
        if (isExist)
        {
            isExist = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        }
        // A positive Id that is not in the table also falls through to the insert path, so Set
        // behaves as an upsert.
        if (isExist)
        {
            result = await UpdateAsync(request, cancellationToken);
        }
        else
        {
            // Only the success flag from AddAsync is kept; the new Id it returns is not passed
            // back to the caller.
            result = (await AddAsync(request, cancellationToken)).result;
        }

        return result;
    }

    /// <summary>
    /// 同步申领审核人员
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [NonAction]
    [DisplayName("同步申领审核人员")]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetApplyAuditorRequest> request,
        CancellationToken cancellationToken = default)
    {
        var syncResult = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        // A delete needs a positive BusinessId; a delete flag without one writes nothing and the
        // result stays Fail.
        if (request.IsDeleted && request.BusinessId > 0)
        {
            // A row that is already gone locally counts as deleted, so a redelivered delete succeeds.
            var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
            // Existence is checked first because DeleteAsync throws D1005 for a missing row, and
            // that exception would otherwise escape the sync path.
            syncResult = !exists || await DeleteAsync(new() { Id = request.BusinessId }, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        else if (!request.IsDeleted && request.Data.HasVal())
        {
            // A positive BusinessId overrides the payload's own Id: with BusinessId 7 and Data.Id
            // 3, Data.Id becomes 7, and row 7 is the one looked up and updated.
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
                // BusinessId is aligned with Data.Id so the reported result names the local row
                // that was targeted.
                request.BusinessId = request.Data.Id;
                syncResult = await UpdateAsync(request.Data, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                // This insert path covers both a payload without a usable Id and one whose Id is
                // not in the table. For example, with BusinessId 0 and Data.Id 0, an insert that
                // yields Id 42 sets BusinessId to 42 for the result.
                var (result, businessId) = await AddAsync(request.Data, cancellationToken);
                if (result)
                {
                    request.BusinessId = businessId;
                }
                syncResult = result ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
        }

        // Publishing happens only on success with a non-blank ResultEventId; failures are never
        // published. A successful write with a blank ResultEventId still returns false, so true
        // means the success was reported.
        if (syncResult?.SyncStatus == SyncStatus.Success && !string.IsNullOrWhiteSpace(request.ResultEventId))
        {
            await MessageCenter.PublishSyncResultAsync(request.ResultEventId, syncResult, cancellationToken);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 删除申领审核人员
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Delete")]
    [HttpDelete]
    [DisplayName("删除申领审核人员")]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyApplyAuditorRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null)
        {
            throw Oops.Oh(ErrorCode.D1001);
        }
        // The existence check turns a missing Id into a D1005 error before the repository delete
        // is reached.
        var isExist = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        if (!isExist)
        {
            throw Oops.Oh(ErrorCode.D1005);
        }
        return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
    }


    /// <summary>
    /// 新增申领审核人员
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<(bool result, long businessId)> AddAsync(SetApplyAuditorRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null)
        {
            throw Oops.Oh(ErrorCode.D1001);
        }
        // Mapster copies the request fields, Id included, onto a new ApplyAuditor entity.
        var data = request.Adapt<ApplyAuditor>();
        var result = false;
        if (data.HasVal())
        {

            var isOk = await _repository.InsertAsync(data, cancellationToken);
            if (isOk)
            {
                // Success needs a true insert result and a positive Id on the entity afterwards;
                // businessId is 0 whenever result is false.
                result = data.Id > 0;
            }
        }
        return (result, result ? data.Id : 0);
    }

    /// <summary>
    /// 更新申领审核人员
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<bool> UpdateAsync(SetApplyAuditorRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null)
        {
            throw Oops.Oh(ErrorCode.D1001);
        }
        var data = request.Adapt<ApplyAuditor>();
        var result = false;
        if (data.HasVal())
        {
            // Null properties are left out of the UPDATE, so fields the request leaves null keep
            // their stored values; success means at least one row was affected.
            result = await _repository.AsUpdateable(data)
                    .IgnoreColumns(ignoreAllNullColumns: true)
                    .ExecuteCommandAsync(cancellationToken) > 0;
        }
        return result;
    }
}
