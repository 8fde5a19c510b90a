/*
 * Manages requisition records: paged, full and single lookups, an upsert that updates when the id
 * already exists and inserts otherwise, deletion, and a sync entry that applies a remote change
 * and publishes its outcome. SetAsync and SyncAsync both go through the private AddAsync and
 * UpdateAsync, which map the request to an ApplyList entity with Mapster before writing. Private
 * helpers remove a stock lock tied to a record, append a status history row, and create one record
 * per material request together with its ApplyObject rows. Some repositories are injected, while
 * others are resolved from the service provider on each call.
 */
using System.ComponentModel;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using NStandard;
using SqlSugar;
using RenneVik.CAP;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Request;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 申领记录服务类
/// </summary>
public partial class ApplyListService : BaseService, IApplyListService
{
    /// <summary>
    /// 根据消息MsgId获取申领记录id并解锁库存
    /// </summary>
    /// <param name="applyId">申领记录id</param>
    /// <param name="cancellationToken"></param>
    private async Task<bool> UnlockApplyListByOriginId(long applyId, CancellationToken cancellationToken = default)
    {
        var _lockRealTimeRepository = _provider.GetRequiredService<ISqlSugarRepository<LockRealtime>>();
        // Only the first lock matching this origin id and the ApplyOutBill event type is fetched,
        // so a single call removes at most one lock row.
        var lockRealTime = await _lockRealTimeRepository.AsQueryable()
            .Where(g => g.OriginId == applyId && g.EventType == EventType.ApplyOutBill)
            .FirstAsync(cancellationToken).ConfigureAwait(false);
        // A missing lock counts as already unlocked, so the method returns true and a repeated
        // call does not fail.
        if (!lockRealTime.HasVal()) return true;
        return await _lockRealTimeRepository.DeleteAsync(lockRealTime).ConfigureAwait(false);
    }

    /// <summary>
    /// 写申领记录流程
    /// </summary>
    /// <param name="request"></param>
    /// <param name="status"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private Task<bool> WriteProcessAsync(BaseAuditRequest request, ApplyStatus status, CancellationToken cancellationToken = default)
    {
        var _applyListProcessRepository = _provider.GetRequiredService<ISqlSugarRepository<ApplyListProcess>>();
        // The result text joins the enum's description and its name; a status described as X with
        // name Y is stored as "X(Y)".
        var processDesc = status.GetDescription();
        // CreateUserId prefers the request's user over the current user, and it ends up as an
        // empty string when neither is set.
        var process = new ApplyListProcess
        {
            ApplyListId = request.Id,
            ApplyState = status,
            Result = $"{processDesc}({status})",
            Remark = request.Remark,
            CreateUserId = (request.UserId ?? User?.UserId).ToString() ?? string.Empty,
            CreateUserName = request.UserName
        };
        // The try only covers exceptions thrown while starting the insert. A failure inside the
        // returned task reaches whoever awaits it.
        try
        {
            return _applyListProcessRepository.InsertAsync(process, cancellationToken);
        }
        catch (Exception)
        {
            return Task.FromResult(false);
        }
    }

    /// <summary>
    /// 保存领用数据
    /// </summary>
    /// <param name="requests">工单请求体</param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<bool> ApplyAsync(IEnumerable<MaterialApplyRequest> requests, CancellationToken cancellationToken = default)
    {
        // The team id and name come from the current user and are shared by every record created
        // in this call.
        var _teamId = this._userManager.TeamId.ToString();
        var _teamName = this._userManager.GetValue<string>("http://schemas.xmlsoap.org/ws/2009/09/identity/claims/SampleUser/account/teamname");
        // The time is captured once, so all records from one call share the same expected arrival
        // time.
        var _hopeArriveTime = DateTime.Now;
        var _list = new List<ApplyObject>();
        ApplyList _apply = null;
        foreach (var item in requests)
        {
            // Every record is created with AutoPass false, IsCollect true and IsApplyTask true.
            var data = new AddApplyRequest
            {
                MaterialNameListId = item.MaterialNameListId,
                AutoPass = false,
                IsCollect = true,
                ApplyNum = item.ApplyNum,
                HopeArriveTime = _hopeArriveTime,
                TakeUserTeamId = _teamId,
                TakeUserTeamName = _teamName,
                IsApplyTask = true
            };
            // If any item yields no record, the method returns false at once, and the ApplyObject
            // rows collected so far are never inserted.
            _apply = await DoApplyAsync(data, cancellationToken);
            if (!_apply.HasVal()) return false;
            // Each requested object is linked to the record just created through its Id and starts
            // in state 0.
            _list.AddRange(item.ApplyObjects.Select(s => new ApplyObject()
            {
                ApplyListId = _apply.Id,
                State = 0,
                ApplyNum = s.ApplyNum,
                UserId = s.UserId,
                UserName = s.UserName,
                TeamId = s.TeamId,
                TeamName = s.TeamName,
            }));
        }

        // The method returns false when no objects were collected, for example with empty requests
        // or items without ApplyObjects, even if records were created.
        if (_list.Count <= 0) return false;
        // All objects are inserted in one batch only after every item has been processed.
        return await _applyObjectRepository.InsertRangeAsync(_list, cancellationToken);
    }

    /// <summary>
    /// 初始化申领记录服务类
    /// </summary>
    public ApplyListService(IServiceProvider provider, ISqlSugarRepository<ApplyList> repository
        , IUserManager userManager, ISqlSugarRepository<ApplyObject> applyObjectRepository
        , ISqlSugarRepository<OutRecord> outRecordRepository,
        ISqlSugarRepository<ApplyListProcess> processRepository,
        ILogger<ApplyListService> logger, ICapPublisher capPublisher) : base(provider)
    {
        this._provider = provider;
        this._repository = repository;
        _userManager = userManager;
        _applyObjectRepository = applyObjectRepository;
        _outRecordRepository = outRecordRepository;
        _processRepository = processRepository;
        this._logger = logger;
        this._capPublisher = capPublisher;
    }

    /// <summary>
    /// 获取申领记录分页列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取申领记录分页列表")]
    [ApiDescriptionSettings(Name = "page")]
    [HttpPost]
    public virtual async Task<IPagedList<ApplyListItemResponse>> PageAsync(PageApplyListRequest request, CancellationToken cancellationToken = default)
    {
        // Sorting is built from the request with "Id" passed as the default field, and the page is
        // then projected to ApplyListItemResponse.
        return await _repository.AsQueryable()
            .OrderBuilder(request, "", "Id", true)
            .ToPagedListAsync<ApplyList, ApplyListItemResponse>(request, cancellationToken);
    }

    /// <summary>
    /// 获取申领记录列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取申领记录列表")]
    [ApiDescriptionSettings(Name = "list")]
    [HttpPost]
    public virtual async Task<IEnumerable<ApplyListItemResponse>> GetListAsync(ListApplyListRequest request, CancellationToken cancellationToken = default)
    {
        // The request is not used in the query, so every record is returned without filtering.
        return await _repository.AsQueryable().Select<ApplyListItemResponse>().ToListAsync(cancellationToken);
    }

    /// <summary>
    /// 获取单条申领记录对象实例
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Get")]
    [HttpGet]
    [DisplayName("获取单条申领记录对象实例")]
    public virtual Task<ApplyListResponse> GetAsync([FromQuery] KeyApplyListRequest request, CancellationToken cancellationToken = default)
    {
        // A null request throws S0404. An unknown id simply falls through to FirstAsync, and this
        // method does not throw for it.
        if (request == null) throw Oops.Oh(ErrorCode.S0404);
        return _repository.AsQueryable()
            .Where(x => x.Id == request.Id)
            .Select<ApplyListResponse>().FirstAsync(cancellationToken);
    }

    /// <summary>
    /// 设置申领记录
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Set")]
    [HttpPost]
    [DisplayName("设置申领记录")]
    public virtual async Task<bool> SetAsync(SetApplyListRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null) throw Oops.Oh(ErrorCode.S0404);
        var isUpdate = false;
        // Only a positive id that already exists leads to an update. An id of 0, a negative id, or
        // an unknown id all go to AddAsync.
        if (request.Id > 0)
            isUpdate = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        if (isUpdate)
            return await UpdateAsync(request, cancellationToken);
        // Only the success flag is returned, and the new id from AddAsync is dropped.
        return (await AddAsync(request, cancellationToken)).Item1;
    }

    /// <summary>
    /// SyncAsync
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [NonAction]
    [DisplayName("同步申领记录")]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetApplyListRequest> request, CancellationToken cancellationToken = default)
    {
        // The result starts as a failure, so a deletion without a BusinessId, or a non-deletion
        // without Data, ends as a failure.
        var result = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        if (request.IsDeleted && request.BusinessId > 0)
        {
            var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
            // A record that is already gone counts as success, so repeated delete messages are
            // harmless. The existence check also avoids the S0405 that DeleteAsync throws for
            // missing ids.
            result = !exists || await DeleteAsync(new KeyApplyListRequest { Id = request.BusinessId }, cancellationToken)
                ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        else if (!request.IsDeleted && request.Data.HasVal())
        {
            // A positive BusinessId overrides the payload's own id, so the sync targets the local
            // record it names.
            if (request.BusinessId > 0) request.Data.Id = request.BusinessId;
            var isUpdate = request.Data.Id > 0;
            if (isUpdate)
                isUpdate = await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);
            if (isUpdate)
            {
                // BusinessId is set to the updated id so the published result identifies the local
                // record.
                request.BusinessId = request.Data.Id;
                result = await UpdateAsync(request.Data, cancellationToken)
                    ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                    : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                var (ret, id) = await AddAsync(request.Data, cancellationToken);
                // The id of the new record is written back to BusinessId before the result is
                // built, so the published success carries it.
                if (ret) request.BusinessId = id;
                result = ret ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
        }

        // The result is published and true is returned only for a success with a non-blank
        // ResultEventId. A successful write without an event id still returns false.
        if (result is { SyncStatus: SyncStatus.Success } && !string.IsNullOrWhiteSpace(request.ResultEventId))
        {
            await MessageCenter.PublishSyncResultAsync(request.ResultEventId, result, cancellationToken);
            return true;
        }

        return false;
    }

    /// <summary>
    /// 删除申领记录
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Delete")]
    [HttpDelete]
    [DisplayName("删除申领记录")]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyApplyListRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null) throw Oops.Oh(ErrorCode.S0404);
        // Deleting an id that does not exist throws S0405 instead of returning false.
        if (!await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken))
            throw Oops.Oh(ErrorCode.S0405);
        return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
    }

    /// <summary>
    /// 新增申领记录
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<(bool, long)> AddAsync(SetApplyListRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null) throw Oops.Oh(ErrorCode.S0404);
        // Mapster copies the request fields onto a new entity, and any that are not set keep their
        // default values.
        var item = request.Adapt<ApplyList>();
        var result = false;
        if (item.HasVal())
        {
            if (await _repository.InsertAsync(item, cancellationToken))
            {
                // Success requires both the insert to report true and the entity's Id to be
                // positive afterwards, so the insert must fill in the generated key.
                result = item.Id > 0;
            }
        }
        // On failure the returned id is 0, which callers treat as "no record".
        return (result, result ? item.Id : 0);
    }

    /// <summary>
    /// 更新申领记录
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<bool> UpdateAsync(SetApplyListRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null) throw Oops.Oh(ErrorCode.S0404);
        var item = request.Adapt<ApplyList>();
        bool result = false;
        if (item.HasVal())
        {
            // Null columns are skipped, so a request that carries only some fields leaves the
            // others unchanged. The update counts as done when at least one row is affected.
            result = await _repository.AsUpdateable(item)
                .IgnoreColumns(ignoreAllNullColumns: true)
                .ExecuteCommandAsync(cancellationToken) > 0;
        }
        return result;
    }
}
