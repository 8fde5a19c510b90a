/*
 * Serves paged, list and single-record reads, plus writes, deletes and sync for audit process
 * detail rows stored through a SqlSugar repository. A row is found either by Id or by the business
 * key of SceneId, SubjectId and Sequence, narrowed by ProjectId only when it is positive. SetAsync
 * and SyncAsync both try to resolve the Id from that key first. They then check that the row
 * really exists and route to the private UpdateAsync or AddAsync helpers, which reject a second
 * row with the same key. SyncAsync also handles deletions and publishes a result event through the
 * message center when it succeeds.
 */
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Request;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;
using SqlSugar;
using System;
using System.Linq;
using Mapster;
using MapsterMapper;
using Furion.DynamicApiController;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.AspNetCore.Mvc;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using RenneVik.CAP;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 审核流程明细服务类
/// </summary>
[Description("审核流程明细服务类")]
[DisplayName("审核流程明细服务类")]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
public class AuditProcessService : BaseService, IAuditProcessService
{
    private readonly IServiceProvider _provider;
    /// <summary>
    /// Single store for every read and write; all methods below query or change AuditProcess rows
    /// only through it.
    /// </summary>
    private readonly ISqlSugarRepository<AuditProcess> _repository;

    public AuditProcessService(IServiceProvider provider, ISqlSugarRepository<AuditProcess> repository) : base(provider)
    {
        _provider = provider;
        _repository = repository;
    }

    #region 查询

    /// <summary>
    /// 获取审核流程明细分页列表
    /// </summary>
    /// <param name="request">分页请求</param>
    /// <param name="cancellationToken">取消令箭</param>
    [DisplayName("获取审核流程明细分页列表")]
    [ApiDescriptionSettings(Name = "page")]
    [HttpPost]
    public virtual async Task<IPagedList<AuditProcessItemResponse>> PageAsync(PageAuditProcessRequest request, CancellationToken cancellationToken = default)
    {
        // A SceneId or SubjectId of zero or less drops that filter, so SceneId 5 with SubjectId 0
        // returns every subject in scene 5. OrderBuilder gets the request and the Id column name
        // before paging maps rows to item responses.
        return await _repository.AsQueryable()
            .WhereIF(request.SceneId > 0, x => x.SceneId == request.SceneId)
            .WhereIF(request.SubjectId > 0, x => x.SubjectId == request.SubjectId)
            .OrderBuilder(request, "", nameof(AuditProcess.Id), true)
            .ToPagedListAsync<AuditProcess, AuditProcessItemResponse>(request, cancellationToken);
    }

    /// <summary>
    /// 获取审核流程明细列表
    /// </summary>
    /// <param name="request">分页请求</param>
    /// <param name="cancellationToken">取消令箭</param>
    [DisplayName("获取审核流程明细列表")]
    [ApiDescriptionSettings(Name = "list")]
    [HttpPost]
    public virtual async Task<IEnumerable<AuditProcessItemResponse>> GetListAsync(ListAuditProcessRequest request, CancellationToken cancellationToken = default)
    {
        // Same filters as the paged query, but unpaged and ordered by CreateTime ascending, so a
        // request with both fields at zero returns the whole table.
        return await _repository.AsQueryable()
            .WhereIF(request.SceneId > 0, x => x.SceneId == request.SceneId)
            .WhereIF(request.SubjectId > 0, x => x.SubjectId == request.SubjectId)
            .OrderBy(x => x.CreateTime)
            .Select<AuditProcessItemResponse>()
            .ToListAsync(cancellationToken);
    }

    /// <summary>
    /// 获取单条审核流程明细对象实例
    /// </summary>
    /// <param name="request">审核流程明细查询请求</param>
    /// <param name="cancellationToken">取消令箭</param>
    [ApiDescriptionSettings(Name = "Get")]
    [HttpGet]
    [DisplayName("获取单条审核流程明细对象实例")]
    public virtual Task<AuditProcessResponse> GetAsync([FromQuery] KeyAuditProcessRequest request, CancellationToken cancellationToken = default)
    {
        // Because this method is not async, a null request throws at call time rather than through
        // the returned task.
        if (request is null) throw Oops.Oh(ErrorCode.invalid_request);
        // Unlike DeleteAsync, no existence check is made before the lookup.
        return _repository.AsQueryable().Where(x => x.Id == request.Id)
            .Select<AuditProcessResponse>()
            .FirstAsync(cancellationToken);
    }

    #endregion

    #region 写入

    /// <summary>
    /// 设置审核流程明细
    /// </summary>
    /// <param name="request">设置请求</param>
    /// <param name="cancellationToken">取消令箭</param>
    [ApiDescriptionSettings(Name = "Set")]
    [HttpPost]
    [DisplayName("设置审核流程明细")]
    public virtual async Task<bool> SetAsync(SetAuditProcessRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null) throw Oops.Oh(ErrorCode.invalid_request);

        var result = false;

        //当根据ID查询没有但根据业务字段查询有时同步Id
        if (request.Id == 0 && request.SceneId.HasVal() && request.SubjectId.HasVal() && request.Sequence.HasVal())
        {
            // Runs only when no Id was given and all three key parts are present; with ProjectId 0
            // the project is ignored. If nothing matches, Id stays zero and the request goes down
            // the add path.
            request.Id = await _repository.AsQueryable()
                .WhereIF(request.ProjectId > 0, x => x.ProjectId == request.ProjectId)
                .Where(x => x.SceneId == request.SceneId && x.SubjectId == request.SubjectId && x.Sequence == request.Sequence)
                .Select(x => x.Id)
                .FirstAsync(cancellationToken);
        }

        // A positive Id is not enough on its own: it may point at a row that no longer exists, so
        // existence is checked next and a missing row falls through to AddAsync, which inserts a
        // new one.
        var isUpdate = request.Id > 0;

        if (isUpdate)
        {
            isUpdate = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        }

        if (isUpdate)
        {
            result = await UpdateAsync(request, cancellationToken);
        }
        else
        {
            (result, _) = await AddAsync(request, cancellationToken);
        }

        return result;
    }

    /// <summary>
    /// 同步审核流程明细
    /// </summary>
    /// <param name="request">同步请求</param>
    /// <param name="cancellationToken">取消令箭</param>
    [NonAction]
    [DisplayName("同步审核流程明细")]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetAuditProcessRequest> request, CancellationToken cancellationToken = default)
    {
        // Starts as a failure, so a request that is neither a delete with a BusinessId nor a
        // non-delete carrying data ends by returning false.
        var result = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);

        if (request.IsDeleted && request.BusinessId > 0)
        {
            // A delete counts as successful when the row is already gone. The check is needed
            // because DeleteAsync throws not_exist for a missing row instead of returning false.
            var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
            result = !exists || await DeleteAsync(new KeyAuditProcessRequest { Id = request.BusinessId }, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        else if (!request.IsDeleted && request.Data.HasVal())
        {
            if (request.BusinessId > 0)
            {
                // A BusinessId from an earlier sync overrides whatever Id the payload carried.
                request.Data.Id = request.BusinessId;
            }

            var isFindByBusiness = false;

            //当根据ID查询没有但根据业务字段查询有时同步Id
            if (request.Data.SceneId.HasVal() && request.Data.SubjectId.HasVal() && request.Data.Sequence.HasVal())
            {
                // This existence check drops the project filter when ProjectId is not positive,
                // the same as the lookup below, so the two queries match the same rows.
                isFindByBusiness = await _repository.AsQueryable()
                    .WhereIF(request.Data.ProjectId > 0, x => x.ProjectId == request.Data.ProjectId)
                    .Where(x => x.SceneId == request.Data.SceneId && x.SubjectId == request.Data.SubjectId && x.Sequence == request.Data.Sequence)
                    .AnyAsync(cancellationToken);
            }

            if (isFindByBusiness)
            {
                // The business key wins over BusinessId: if a row with the same key exists, its Id
                // replaces both the payload Id and BusinessId, so a repeated sync updates that row
                // instead of adding a duplicate.
                request.Data.Id = await _repository.AsQueryable()
                    .WhereIF(request.Data.ProjectId > 0, x => x.ProjectId == request.Data.ProjectId)
                    .Where(x => x.SceneId == request.Data.SceneId && x.SubjectId == request.Data.SubjectId && x.Sequence == request.Data.Sequence)
                    .Select(x => x.Id)
                    .FirstAsync(cancellationToken);

                if (request.Data.Id > 0)
                {
                    request.BusinessId = request.Data.Id;
                }
            }

            //判断是否已同步
            var isUpdate = request.Data.Id > 0;

            if (isUpdate)
            {
                // An Id with no matching row falls through to AddAsync, which gives the row a new
                // Id.
                isUpdate = await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);
            }

            if (isUpdate)
            {
                request.BusinessId = request.Data.Id;
                result = await UpdateAsync(request.Data, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                // AddAsync and UpdateAsync throw record_exist on a key clash, and that exception
                // leaves SyncAsync without publishing anything.
                var (isAdded, businessId) = await AddAsync(request.Data, cancellationToken);
                if (isAdded)
                {
                    // Only a successful insert changes BusinessId, so a failed add reports the
                    // BusinessId the request arrived with.
                    request.BusinessId = businessId;
                }
                result = isAdded ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
        }

        // True is returned only when the sync succeeded and a ResultEventId was given. A
        // successful sync without an event Id still returns false and publishes nothing.
        if (result?.SyncStatus == SyncStatus.Success && !string.IsNullOrWhiteSpace(request.ResultEventId))
        {
            await MessageCenter.PublishSyncResultAsync(request.ResultEventId, result, cancellationToken);
            return true;
        }

        return false;
    }

    /// <summary>
    /// 删除审核流程明细
    /// </summary>
    /// <param name="request">删除请求</param>
    /// <param name="cancellationToken">取消令箭</param>
    [ApiDescriptionSettings(Name = "Delete")]
    [HttpDelete]
    [DisplayName("删除审核流程明细")]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyAuditProcessRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null) throw Oops.Oh(ErrorCode.invalid_request);

        //是否存在
        var isExist = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        // Throws rather than returning false, which is why SyncAsync checks existence before
        // calling here.
        if (!isExist) throw Oops.Oh(ErrorCode.not_exist);

        return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
    }

    /// <summary>
    /// 添加审核流程明细
    /// </summary>
    /// <param name="request">添加参数</param>
    /// <param name="cancellationToken">取消令箭</param>
    private async Task<(bool IsSuccess, long BusinessId)> AddAsync(SetAuditProcessRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null) throw Oops.Oh(ErrorCode.invalid_request);

        //判断是否存在
        var isExists = await _repository.AsQueryable()
             .WhereIF(request.ProjectId > 0, x => x.ProjectId == request.ProjectId)
             .Where(x => x.SceneId == request.SceneId && x.SubjectId == request.SubjectId && x.Sequence == request.Sequence)
            .AnyAsync(cancellationToken);

        // Uniqueness rule: at most one row per SceneId, SubjectId and Sequence, scoped to the
        // project when ProjectId is positive. A clash throws record_exist instead of returning
        // false.
        if (isExists) throw Oops.Oh(ErrorCode.record_exist);

        // Mapster copies the matching request properties onto a new entity.
        var addInput = request.Adapt<AuditProcess>();

        var result = false;
        if (addInput.HasVal())
        {
            if (await _repository.InsertAsync(addInput, cancellationToken))
            {
                // Success needs both a reported insert and a positive Id on the entity afterwards;
                // the returned tuple pairs that flag with the Id, or with 0 on failure.
                result = addInput.Id > 0;
            }
        }

        return (result, result ? addInput.Id : 0);
    }

    /// <summary>
    /// 修改审核流程明细
    /// </summary>
    /// <param name="request">修改参数</param>
    /// <param name="cancellationToken">取消令箭</param>
    private async Task<bool> UpdateAsync(SetAuditProcessRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null) throw Oops.Oh(ErrorCode.invalid_request);

        //判断是否存在
        var isExists = await _repository.AsQueryable()
            .WhereIF(request.ProjectId > 0, x => x.ProjectId == request.ProjectId)
            .Where(x => x.SceneId == request.SceneId && x.SubjectId == request.SubjectId && x.Sequence == request.Sequence && x.Id != request.Id)
            .AnyAsync(cancellationToken);

        // Same uniqueness rule as AddAsync, but the row being updated is excluded, so saving a row
        // with its own unchanged key passes.
        if (isExists) throw Oops.Oh(ErrorCode.record_exist);

        var updateInput = request.Adapt<AuditProcess>();

        var result = false;
        if (updateInput.HasVal())
        {
            // Null properties are left out of the UPDATE, while default values are still written.
            // A numeric property sent as 0 therefore overwrites the column with 0, but a null
            // optional field keeps its stored value. Success means at least one row was affected.
            result = await _repository
                .AsUpdateable(updateInput)
                .IgnoreColumns(ignoreAllNullColumns: true, ignoreAllDefaultValue: false, ignoreNullColumn: false)
                .ExecuteCommandAsync(cancellationToken) > 0;
        }

        return result;
    }

    #endregion
}
