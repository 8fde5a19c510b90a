/*
 * Exposes read, page, upsert and delete endpoints for the lock realtime entity over a SqlSugar
 * repository, and applies incoming sync messages to the same table. SetAsync and SyncAsync each
 * decide between the private AddAsync and UpdateAsync by checking whether a row with the target Id
 * already exists, and both of those map the request onto a LockRealtime entity with Mapster.
 * SyncAsync also reuses DeleteAsync for delete messages. When a sync succeeds, it publishes its
 * result through MessageCenter.
 */
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Request;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using RenneVik.Authentification.Abstraction;
using RenneVik.CAP;
using RenneVik.CBP;
using RenneVik.CBP.Abstraction;
using RenneVik.Enums;
using RenneVik.Message.Abstraction;
using RenneVik.Warehouse.Abstraction;
using RenneVik.Localization;
using RenneVik.Project.Abstraction;
using Furion.DistributedIDGenerator;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Microsoft.Extensions.Localization;
using SqlSugar;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 实时锁定数据服务类
/// </summary>
[Description("实时锁定数据服务类")]
[DisplayName("实时锁定数据服务类")]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
public class LockRealtimeService : IDynamicApiController, ILockRealtimeService
{
    private readonly IServiceProvider _provider;
    /// <summary>
    /// Every query and write in the class goes through this repository.
    /// </summary>
    private readonly ISqlSugarRepository<LockRealtime> _repository;
    /// <summary>
    /// Initializes a new instance of the <see cref="LockRealtimeService"/> class.
    /// </summary>
    public LockRealtimeService(IServiceProvider provider, ISqlSugarRepository<LockRealtime> repository)
    {
        _provider = provider;
        _repository = repository;
    }

    /// <summary>
    /// 获取实时锁定数据分页列表
    /// </summary>
    /// <returns>
    /// <see cref="IPagedList{LockRealtimeItemResponse}"/>
    /// </returns>
    [DisplayName("获取实时锁定数据分页列表")]
    [ApiDescriptionSettings(Name = "page")]
    [HttpPost]
    public virtual async Task<IPagedList<LockRealtimeItemResponse>> PageAsync(PageLockRealtimeRequest request, CancellationToken cancellationToken = default)
    {
        // Paging and ordering are driven by the request, with "Id" passed as the ordering column
        // argument, and rows are projected to LockRealtimeItemResponse.
        return await _repository.AsQueryable().OrderBuilder(request, "", "Id", true)
            .ToPagedListAsync<LockRealtime, LockRealtimeItemResponse>(request, cancellationToken);
    }

    /// <summary>
    /// 获取实时锁定数据列表
    /// </summary>
    /// <returns>
    /// <see cref="IEnumerable{LockRealtimeItemResponse}"/>
    /// </returns>
    [DisplayName("获取实时锁定数据列表")]
    [ApiDescriptionSettings(Name = "list")]
    [HttpPost]
    public virtual async Task<IEnumerable<LockRealtimeItemResponse>> GetListAsync(ListLockRealtimeRequest request, CancellationToken cancellationToken = default)
    {
        // Returns every row projected to the item response; no filter is built from the request.
        return await _repository.AsQueryable()
            .Select<LockRealtimeItemResponse>()
            .ToListAsync(cancellationToken);
    }

    /// <summary>
    /// 获取单条实时锁定数据对象实例
    /// </summary>
    /// <returns>
    /// <see cref="LockRealtimeResponse"/>
    /// </returns>
    [ApiDescriptionSettings(Name = "Get")]
    [HttpGet]
    [DisplayName("获取单条实时锁定数据对象实例")]
    public virtual Task<LockRealtimeResponse> GetAsync([FromQuery] KeyLockRealtimeRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null) throw Oops.Oh(ErrorCode.D1000);
        // FirstAsync is given the single Id match, so the result is the row whose key equals
        // request.Id.
        return _repository.AsQueryable().Where(x => x.Id == request.Id).Select<LockRealtimeResponse>()
            .FirstAsync(cancellationToken);
    }

    /// <summary>
    /// 设置实时锁定数据
    /// </summary>
    /// <returns>
    /// <see cref="bool"/>
    /// </returns>
    [ApiDescriptionSettings(Name = "Set")]
    [HttpPost]
    [DisplayName("设置实时锁定数据")]
    public virtual async Task<bool> SetAsync(SetLockRealtimeRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null) throw Oops.Oh(ErrorCode.D1000);
        var bResult = false;
        // The Id > 0 test short-circuits, so an Id of 0 or below inserts without a database
        // lookup. A positive Id that is not found, say 5 with no row 5, also falls through to
        // AddAsync.
        var bEdit = request.Id > 0 && await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        if (bEdit)
        {
            bResult = await UpdateAsync(request, cancellationToken);
        }
        else
        {
            // Only the success flag is returned here; the new Id that AddAsync yields is dropped.
            var(flag,_) = await AddAsync(request, cancellationToken);
            bResult = flag;
        }
        return bResult;
    }

    /// <summary>
    /// 同步实时锁定数据
    /// </summary>
    /// <returns>System.Boolean.</returns>
    [NonAction]
    [DisplayName("同步实时锁定数据")]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetLockRealtimeRequest> request, CancellationToken cancellationToken = default)
    {
        // Starts as a failure, so a delete message with BusinessId 0, or a non-delete message
        // without data, ends as Fail and returns false.
        var syncResult = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        if (request.IsDeleted && request.BusinessId > 0)
        {
            // Existence is checked first because DeleteAsync throws D1005 for a missing row. A row
            // that is already gone counts as a successful delete.
            var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
            syncResult = !exists || await DeleteAsync(new KeyLockRealtimeRequest { Id = request.BusinessId }, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        else if (!request.IsDeleted && request.Data.HasVal())
        {
            if (request.BusinessId > 0)
            {
                // A positive BusinessId overrides the payload's Id, so the message targets the
                // local row it already refers to.
                request.Data.Id = request.BusinessId;
            }

            var bEdit = request.Data.Id > 0
                        && await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);
            if (bEdit)
            {
                // Records the local key on the request, so the published result carries the Id
                // that was updated even when BusinessId arrived as 0.
                request.BusinessId = request.Data.Id;
                syncResult = await UpdateAsync(request.Data, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                var (flag, id) = await AddAsync(request.Data, cancellationToken);
                // BusinessId is overwritten only on success; on failure it keeps its incoming
                // value for the Fail result.
                if (flag) request.BusinessId = id;
                syncResult = flag ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
        }

        // Returns true only when the sync succeeded and a result event id is present. A successful
        // write with a blank ResultEventId still returns false and publishes nothing.
        if (syncResult != null && syncResult.SyncStatus == SyncStatus.SUCCESS && !string.IsNullOrWhiteSpace(request.ResultEventId))
        {
            await MessageCenter.PublishSyncResultAsync(request.ResultEventId, syncResult, cancellationToken);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 删除实时锁定数据
    /// </summary>
    /// <returns>
    /// <see cref="bool"/>
    /// </returns>
    [ApiDescriptionSettings(Name = "Delete")]
    [HttpDelete]
    [DisplayName("删除实时锁定数据")]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyLockRealtimeRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null) throw Oops.Oh(ErrorCode.D1000);
        // Throws D1005 instead of returning false when no row has the Id, so callers see a missing
        // row as an error.
        var dbItem = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        if (!dbItem) throw Oops.Oh(ErrorCode.D1005);
        return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
    }

    /// <summary>
    /// Returns the success flag together with the generated Id, or (false, 0) when nothing was
    /// inserted.
    /// </summary>
    private async Task<(bool, long)> AddAsync(SetLockRealtimeRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
            throw Oops.Oh(ErrorCode.D1000);
        var entity = request.Adapt<LockRealtime>();
        var result = false;
        // No insert is attempted unless HasVal passes on the mapped entity, and the result then
        // stays false.
        if (entity.HasVal())
        {
            result = await _repository.InsertAsync(entity, cancellationToken);
            // A reported insert still counts as a failure unless the entity comes back with a
            // positive Id.
            if (result) result = entity.Id > 0;
        }
        return (result, result ? entity.Id : 0);
    }

    private async Task<bool> UpdateAsync(SetLockRealtimeRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
            throw Oops.Oh(ErrorCode.D1000);
        var entity = request.Adapt<LockRealtime>();
        var result = false;
        if (entity.HasVal())
        {
            // The true first argument makes SqlSugar skip null properties, so null fields in the
            // request leave the stored values unchanged. Success means at least one row was
            // affected.
            result = (await _repository.AsUpdateable(entity)
                .IgnoreColumns(true, false, false)
                .ExecuteCommandAsync(cancellationToken)) > 0;
        }

        return result;
    }
}
