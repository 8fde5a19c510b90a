/*
 * Serves HTTP endpoints to page, list, get, set and delete real-time inbound record pointers
 * stored through a SqlSugar repository, and also applies cross-system sync messages through
 * SyncAsync, which is not exposed as an action. SetAsync and SyncAsync share one rule: update when
 * the Id is positive and already stored, otherwise insert. Both then go through the private
 * AddAsync and UpdateAsync, which map the request onto the entity with Mapster. SyncAsync reports
 * a success through the message center only when the caller supplied a result event ID.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.ComponentModel;
using Furion.FriendlyException;
using Mapster;
using SqlSugar;
using RenneVik.Enums;
using RenneVik.Request;
using RenneVik.CAP;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 实时入库指针服务类
/// </summary>
[Description("实时入库指针服务类")]
[DisplayName("实时入库指针服务类")]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
public class RealInRecordPointerService : BaseService, IRealInRecordPointerService
{
    private readonly IServiceProvider _provider;
    private readonly ISqlSugarRepository<RealInRecordPointer> _repository;

    /// <summary>
    /// 实时入库指针服务类构造函数
    /// </summary>
    /// <param name="provider" ></param >
    /// <param name="repository" ></param >
    public RealInRecordPointerService(IServiceProvider provider,
        ISqlSugarRepository<RealInRecordPointer> repository)
    : base(provider)
{
    _provider = provider;
    _repository = repository;
}

/// <summary>
/// 获取实时入库指针分页列表
/// </summary>
/// <param name = "request" ></ param >
/// < param name="cancellationToken"></param >
/// < returns ></ returns >
[DisplayName( "获取实时入库指针分页列表")]
[ApiDescriptionSettings(Name = "page")]
[HttpPost]
public virtual async Task<IPagedList<RealInRecordPointerItemResponse>> PageAsync(PageRealInRecordPointerRequest request, CancellationToken cancellationToken = default)
{
    // 构建查询表达式
    return await _repository.AsQueryable()
        .OrderBuilder(request)
        .ToPagedListAsync<RealInRecordPointer, RealInRecordPointerItemResponse>(request, cancellationToken);
}

/// <summary>
/// 获取实时入库指针列表
/// </summary>
/// <param name= "request" ></param >
/// < param name="cancellationToken"></param >
/// < returns ></ returns >
[DisplayName("获取实时入库指针列表")]
[ApiDescriptionSettings(Name = "list")]
[HttpPost]
public virtual async Task<IEnumerable<RealInRecordPointerItemResponse>> GetListAsync(ListRealInRecordPointerRequest request, CancellationToken cancellationToken = default)
{
    // Returns every stored pointer, projected to the item response, with no filtering or paging
    // applied.
    return await _repository.AsQueryable().Select<RealInRecordPointerItemResponse>().ToListAsync(cancellationToken);
}

/// <summary>
/// 获取单条实时入库指针对象实例
/// </summary>
/// <param name = "request" ></ param >
/// < param name="cancellationToken"></param >
/// < returns ></ returns >
[ApiDescriptionSettings(Name = "Get")]
[HttpGet]
[DisplayName("获取单条实时入库指针对象实例")]
public virtual Task<RealInRecordPointerResponse> GetAsync([FromQuery] KeyRealInRecordPointerRequest request, CancellationToken cancellationToken = default)
{
    // A missing request is rejected with error D0008, the same check that every write path below
    // makes.
    if (request == null) throw Oops.Oh(ErrorCode.D0008);
    return _repository.AsQueryable()
        .Where(x => x.Id == request.Id)
        .Select<RealInRecordPointerResponse>()
        .FirstAsync(cancellationToken);
}

/// <summary>
/// 设置实时入库指针
/// </summary>
/// <param name = "request" ></ param >
/// < param name="cancellationToken"></param >
/// < returns ></ returns >
[ApiDescriptionSettings(Name = "Set")]
[HttpPost]
[DisplayName("设置实时入库指针")]
public virtual async Task<bool> SetAsync(SetRealInRecordPointerRequest request, CancellationToken cancellationToken = default)
{
    if (request == null) throw Oops.Oh(ErrorCode.D0008);
    var result = false;

    // 如果Id大于0，则表示修改，否则表示新增
    var hasUpdated = request.Id > 0 &&
                     await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);

    // For example, Id 0 always inserts. Id 42 updates only if row 42 exists, and otherwise falls
    // through to an insert.
    if (hasUpdated)
    {
        result = await UpdateAsync(request, cancellationToken);
    }
    else
    {
        // The new Id that AddAsync returns is discarded here; only the success flag reaches the
        // caller.
        result = (await AddAsync(request, cancellationToken)).Result;
    }

    return result;
}

/// <summary>
/// 同步实时入库指针
/// </summary>
/// <param name= "request" ></param >
/// < param name="cancellationToken"></param >
/// < returns ></ returns >
[DisplayName("同步实时入库指针")]
[NonAction]
public virtual async Task<bool> SyncAsync(SyncRequest<SetRealInRecordPointerRequest> request, CancellationToken cancellationToken = default)
{
    // The result starts as a failure, so a message that matches neither branch, such as a
    // non-delete message with no Data, ends as a failure and returns false.
    var syncResult = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
    
    // Deletion needs BusinessId, the local key; a delete message with BusinessId of zero or less
    // writes nothing. A row that is already gone locally counts as deleted, so
    // a redelivered delete succeeds.
    if (request.IsDeleted && request.BusinessId > 0)
    {
        // Checked first because DeleteAsync throws D0009 for a missing key. The existence check
        // turns that case into a success instead of an exception.
        var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
        syncResult = !exists || await DeleteAsync(new KeyRealInRecordPointerRequest { Id = request.BusinessId }, cancellationToken)
        ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
        : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
    }
    else if (!request.IsDeleted && request.Data.HasVal())
    {
        if (request.BusinessId > 0)
        {
            // The local key in BusinessId overrides any Id inside the payload, so a resent message
            // updates the row it created earlier.
            request.Data.Id = request.BusinessId;
        }
        var hasUpdated = request.Data.Id > 0 &&
                     await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);

        if (hasUpdated)
        {
                // Keeps BusinessId equal to the local key that was updated, so the published
                // result names the right row.
                request.BusinessId = request.Data.Id;
                syncResult = await UpdateAsync(request.Data, cancellationToken)
                ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        else
        {
            var add = await AddAsync(request.Data, cancellationToken);
                if (add.Result)
                {
                    // After an insert, BusinessId carries the new local Id. The sender can then
                    // pair its own record Id with this key on later updates or deletes.
                    request.BusinessId = add.Id;
                }
                syncResult = add.Result
                ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
    }

    // Publishing happens only on success with a non-blank ResultEventId. A successful write
    // without a ResultEventId still returns false, so the return value means "result published",
    // not "write succeeded".
    if (syncResult is not null && syncResult.SyncStatus == SyncStatus.Success && !string.IsNullOrWhiteSpace(request.ResultEventId))
    {
        // 发布同步结果
        await MessageCenter.PublishSyncResultAsync(request.ResultEventId, syncResult, cancellationToken);
        return true;
    }

    return false;
}

/// <summary>
/// 删除实时入库指针
/// </summary>
/// <param name = "request" ></ param >
/// < param name="cancellationToken"></param >
/// < returns ></ returns >
[ApiDescriptionSettings(Name = "Delete"), HttpDelete]
[DisplayName("删除实时入库指针")]
public virtual async Task<bool> DeleteAsync([FromQuery] KeyRealInRecordPointerRequest request, CancellationToken cancellationToken = default)
{
    if (request == null) throw Oops.Oh(ErrorCode.D0008);

    // 主键(根据业务需求自行调整)
    var hasKey = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
    // Deleting a missing Id throws D0009 instead of returning false.
    if (!hasKey) throw Oops.Oh(ErrorCode.D0009);

    // Returns the repository's success flag for the delete.
    return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
}

/// <summary>
/// 添加实时入库指针
/// </summary>
/// <param name = "request" ></ param >
/// < param name="cancellationToken"></param >
/// < returns ></ returns >
private async Task<(bool Result, long Id)> AddAsync(SetRealInRecordPointerRequest request, CancellationToken cancellationToken = default)
{
    if (request == null) throw Oops.Oh(ErrorCode.D0008);
    var model = request.Adapt<RealInRecordPointer>();
    var result = false;
    // If mapping yields no model, the method returns (false, 0) without touching the database.
    if (model.HasVal())
    {
        // 添加一条记录并返回ID
        var insert = await _repository.InsertAsync(model, cancellationToken);
        if (insert)
        {
            // Success needs both a successful insert and a positive Id on the model after the
            // insert. Otherwise the returned Id is 0.
            result = model.Id > 0;
        }
    }
    return (result, result ? model.Id : 0);
}

/// <summary>
/// 修改实时入库指针
/// </summary>
/// <param name = "request" ></ param >
/// < param name="cancellationToken"></param >
/// < returns ></ returns >
private async Task<bool> UpdateAsync(SetRealInRecordPointerRequest request, CancellationToken cancellationToken = default)
{
    if (request == null) throw Oops.Oh(ErrorCode.D0008);

    var model = request.Adapt<RealInRecordPointer>();
    var result = false;
    if (model.HasVal())
    {
        // SqlSugar's IgnoreColumns(true) skips null-valued properties, so fields left null in the
        // request keep their stored values. The update is matched on the entity's primary key.
        var update = await _repository.AsUpdateable(model).IgnoreColumns(true).ExecuteCommandAsync(cancellationToken);
        // Success means at least one row changed. Zero rows, for example when the key no longer
        // exists, gives false.
        result = update > 0;
    }
    return result;
}
}
