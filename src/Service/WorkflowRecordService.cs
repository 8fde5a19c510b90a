/*
 * Stores and exposes status-transition records for subjects identified by SubjectType and
 * SubjectId. The two WriteAsync overloads turn status values into rows holding the numeric value,
 * name, description and language key, filling Result and Notes with a default when they are
 * absent, and then insert one row or a batch. The remaining members mirror the usual page, list,
 * get, set, delete and sync pattern. SetAsync and SyncAsync choose update or insert by a positive
 * existing Id, and SyncAsync publishes successful results through the message center.
 */
using System.ComponentModel;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 操作流转记录服务类
/// </summary>
[Description("操作流转记录服务类")]
[DisplayName("操作流转记录服务类")]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
public class WorkflowRecordService : BaseService, IWorkflowRecordService
{
    /// <summary>
    /// 依赖注入容器
    /// </summary>
    private readonly IServiceProvider _provider;

    /// <summary>
    /// 操作流转记录仓储对象（提供数据访问功能）
    /// </summary>
    private readonly ISqlSugarRepository<DataEntity.WorkflowRecord> _repository;

    /// <summary>
    /// Typed overload: the status is already an enum of TStatus, so its name, description and
    /// language key come straight from it.
    /// </summary>
    [DisplayName("写入操作流转记录")]
    [NonAction]
    public virtual Task<bool> WriteAsync<TStatus>(IEnumerable<WriteWorkflowRecordRequest<TStatus>> request, CancellationToken cancellationToken = default)
        where TStatus : Enum
    {
        // Null or empty input throws D0000. Count() enumerates the sequence once, and the Select
        // below enumerates it again.
        if (request == null || request.Count() == 0)
            throw Oops.Oh(ErrorCode.D0000);
        // Result is the trimmed Result, or else "Description(Name)"; for example, a status named
        // Approved with description 已审核 gives "已审核(Approved)". Notes is the trimmed Notes when it
        // is not blank, and otherwise falls back in the same way as Result.
        var list = request.Select(it =>
        {
            return new DataEntity.WorkflowRecord
            {
                Status = Convert.ToInt32(it.Status),
                StatusName = it.Status.ToString(),
                StatusDescription = it.Status.GetDescription(),
                StatusLanguage = it.Status.GetLanguageKey(),
                Result = it.Result?.Trim() ?? $"{it.Status.GetDescription()}({it.Status.ToString()})",
                Notes = string.IsNullOrWhiteSpace(it.Notes) ? it.Result?.Trim() ?? $"{it.Status.GetDescription()}({it.Status.ToString()})" : it.Notes?.Trim(),
                SubjectType = it.SubjectType,
                SubjectId = it.SubjectId,
            };
        }).ToList();
        if (list.HasVal())
        {
            // Several rows go through one range insert, and a single row goes through a plain
            // insert; both return the repository's success flag.
            if (list.Count > 1)
            {
                return _repository.InsertRangeAsync(list, cancellationToken);
            }
            else
            {
                return _repository.InsertAsync(list.First(), cancellationToken);
            }
        }
        return Task.FromResult(true);
    }

    /// <summary>
    /// Untyped overload: each request carries its status together with StatusType, the enum type to
    /// interpret it against.
    /// </summary>
    [DisplayName("写入操作流转记录")]
    [NonAction]
    public Task<bool> WriteAsync(IEnumerable<WriteWorkflowRecordRequest> request, CancellationToken cancellationToken = default)
    {
        if (request == null || request.Count() == 0)
            throw Oops.Oh(ErrorCode.D0000);
        var list = request.Select(it =>
        {
            // The status text is converted into the StatusType enum so that the name, description
            // and language key come from that type. The numeric Status column is still taken from
            // it.Status directly.
            var status=it.Status.ToString().ToEnum(it.StatusType);
            return new DataEntity.WorkflowRecord
            {
                Status = Convert.ToInt32(it.Status),
                StatusName = status.ToString(),
                StatusDescription = status.GetDescription(),
                StatusLanguage=status.GetLanguageKey(),
                Result = it.Result?.Trim() ?? $"{status.GetDescription()}({status.ToString()})",
                Notes = string.IsNullOrWhiteSpace(it.Notes) ? it.Result?.Trim() ?? $"{status.GetDescription()}({status.ToString()})" : it.Notes?.Trim(),
                SubjectType = it.SubjectType,
                SubjectId = it.SubjectId,
            };
        }).ToList();
        if (list.HasVal())
        {
            if (list.Count > 1)
            {
                return _repository.InsertRangeAsync(list, cancellationToken);
            }
            else
            {
                return _repository.InsertAsync(list.First(), cancellationToken);
            }
        }
        return Task.FromResult(true);
    }

    /// <summary>
    /// 构造函数
    /// </summary>
    public WorkflowRecordService(IServiceProvider provider, ISqlSugarRepository<DataEntity.WorkflowRecord> repository) : base(provider)
    {
        // The provider is kept here and also passed to the base class.
        _provider = provider;
        _repository = repository;
    }

    /// <summary>
    /// 获取操作流转记录分页列表
    /// </summary>
    /// <param name="request">操作流转记录分页列表参数</param>
    /// <returns></returns>
    [DisplayName("获取操作流转记录分页列表")]
    [ApiDescriptionSettings(Name = "page"), HttpPost]
    public virtual async Task<IPagedList<WorkflowRecordItemResponse>> PageAsync(PageWorkflowRecordRequest request, CancellationToken cancellationToken = default)
    {
        // Sorting from the request is applied, and the paged rows are mapped to
        // WorkflowRecordItemResponse.
        return await _repository.AsQueryable()
            .OrderBuilder(request)
            .ToPagedListAsync<DataEntity.WorkflowRecord, WorkflowRecordItemResponse>(request, cancellationToken)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// 获取操作流转记录列表
    /// </summary>
    /// <param name="request">操作流转记录列表参数</param>
    /// <returns></returns>
    [DisplayName("获取操作流转记录列表")]
    [ApiDescriptionSettings(Name = "list"), HttpPost]
    public virtual async Task<IEnumerable<WorkflowRecordItemResponse>> GetListAsync(ListWorkflowRecordRequest request, CancellationToken cancellationToken = default)
    {
        // Returns every record, newest CreateTime first; no filter is taken from the request.
        return await _repository.AsQueryable()
            .OrderByDescending(x => x.CreateTime)
            .Select<WorkflowRecordItemResponse>()
            .ToListAsync(cancellationToken);
    }

    /// <summary>
    /// 获取单条操作流转记录对象实例
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken">取消操作的令牌</param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Get"), HttpGet]
    [DisplayName("获取单条操作流转记录对象实例")]
    public virtual Task<WorkflowRecordResponse> GetAsync([FromQuery] KeyWorkflowRecordRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
            throw Oops.Oh(ErrorCode.D0000);
        // Unlike a cached lookup, this always queries the table by Id.
        return _repository.AsQueryable()
            .Where(x => x.Id == request.Id)
            .Select<WorkflowRecordResponse>()
            .FirstAsync(cancellationToken);
    }

    /// <summary>
    /// 设置操作流转记录
    /// </summary>
    /// <param name="request">操作流转记录参数</param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Set"), HttpPost]
    [DisplayName("设置操作流转记录")]
    public virtual async Task<bool> SetAsync(SetWorkflowRecordRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
            throw Oops.Oh(ErrorCode.D0000);
        var flag = false;
        // Zero or a negative Id means insert. A positive Id is updated only if the row exists, and
        // is inserted otherwise.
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
        return flag;
    }

    /// <summary>
    /// 同步操作流转记录
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [NonAction]
    [DisplayName("同步操作流转记录")]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetWorkflowRecordRequest> request, CancellationToken cancellationToken = default)
    {
        // Default failure, so a delete without a positive BusinessId, or an upsert without Data,
        // returns false with nothing published.
        var result = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);

        // A delete needs a positive BusinessId. A row that is already gone locally counts as
        // deleted, so a redelivered delete succeeds.
        if (request.IsDeleted && request.BusinessId > 0)
        {
            // Looking first avoids DeleteAsync's D0005 error for a row that is already absent.
            var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken).ConfigureAwait(false);
            result = !exists || await DeleteAsync(new KeyWorkflowRecordRequest { Id = request.BusinessId }, cancellationToken).ConfigureAwait(false)
                ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        else if (!request.IsDeleted && request.Data.HasVal())
        {
            if (request.BusinessId > 0)
            {
                // A positive BusinessId replaces the payload's Id, so the local row is targeted.
                request.Data.Id = request.BusinessId;
            }
            bool isExist = request.Data.Id > 0;
            if (isExist)
                isExist = await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken).ConfigureAwait(false);
            if (isExist)
            {
                // Records the updated row's Id in BusinessId for the published result.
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
                    // A new row's Id is written back to BusinessId so the sender can link its
                    // record to it.
                    request.BusinessId = id;
                }
                result = isok
                    ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                    : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
        }
        // True only when the sync succeeded and a ResultEventId was supplied; success without an
        // event id still returns false.
        if (result?.SyncStatus == Enums.SyncStatus.Success
            && !string.IsNullOrWhiteSpace(request.ResultEventId))
        {
            await MessageCenter.PublishSyncResultAsync(request.ResultEventId, result, cancellationToken).ConfigureAwait(false); return true;

        }
        return false;
    }

    /// <summary>
    /// 删除操作流转记录
    /// </summary>
    /// <param name="request">操作流转记录参数</param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Delete"), HttpDelete]
    [DisplayName("删除操作流转记录")]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyWorkflowRecordRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
            throw Oops.Oh(ErrorCode.D0000);
        if (!await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken).ConfigureAwait(false))
            throw Oops.Oh(ErrorCode.D0005);

        // Reached only after the existence check, so a missing Id surfaces as D0005 rather than
        // false.
        return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// 新增操作流转记录
    /// </summary>
    /// <param name="request">操作流转记录参数</param>
    /// <param name="cancellationToken">取消操作的令牌</param>
    /// <returns></returns>
    private async Task<(bool, long)> AddAsync(SetWorkflowRecordRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
            throw Oops.Oh(ErrorCode.D0000);
        // The mapped entity is inserted only if HasVal accepts it.
        var item = request.Adapt<DataEntity.WorkflowRecord>();
        bool flag = false;
        if (item.HasVal())
        {
            if (await _repository.InsertAsync(item, cancellationToken).ConfigureAwait(false))
            {
                // Insert success counts only if the entity then has a positive Id, which is
                // returned as the new key.
                flag = item.Id > 0;
            }
        }
        return (flag, flag ? item.Id : 0);
    }

    /// <summary>
    /// 更新操作流转记录
    /// </summary>    
    /// <param name="request">操作流转记录参数</param>
    /// <param name="cancellationToken">取消操作的令牌</param>
    /// <returns></returns>
    private async Task<bool> UpdateAsync(SetWorkflowRecordRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
            throw Oops.Oh(ErrorCode.D0000);
        var item = request.Adapt<DataEntity.WorkflowRecord>();
        var flag = false;
        if (item.HasVal())
        {
            // Null-valued columns are skipped, so unset request fields keep their stored values.
            // The result tells whether a row changed.
            flag = await _repository
                .AsUpdateable(item)
                .IgnoreColumns(ignoreNullColumn: true)
                .ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
        }
        return flag;
    }
}
