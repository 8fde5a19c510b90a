/*
 * Manages a user's saved material collection entries through HTTP endpoints for paging, listing,
 * fetching, setting, adding without duplicates and deleting, plus a non-HTTP sync entry point.
 * Create and edit paths all funnel into the private AddAsync and UpdateAsync helpers, which map
 * the request onto a Collection entity and write it through the shared repository. SetAsync and
 * SyncAsync choose between those helpers by checking whether the given Id already exists. Deletes
 * and duplicate checks are scoped to the current user's CreateBy, so one user cannot remove or
 * reuse another user's rows.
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
using RenneVik.CBP.Abstraction;
using RenneVik.Localization;
using RenneVik.Message.Abstraction;
using RenneVik.Project.Abstraction;
using RenneVik.Warehouse.Abstraction;
using RenneVik.Enums;
using DotNetCore.CAP;
using Furion.DistributedIDGenerator;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Microsoft.Extensions.Localization;
using SqlSugar;
namespace RenneVik.Warehouse.Service;

/// <summary>
/// 物资收藏列服务类
/// </summary>
[Description("物资收藏列服务类")]
[DisplayName("物资收藏列服务类")]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
public class CollectionService : BaseService, IDynamicApiController, ICollectionService
{
    private readonly IServiceProvider _provider;
    private readonly ISqlSugarRepository<Collection> _repository;
    /// <summary>
    /// Initializes a new instance of the <see cref="CollectionService"/> class.
    /// </summary>
    public CollectionService(IServiceProvider provider, ISqlSugarRepository<Collection> repository) : base(provider) 
    {
        _provider = provider;
        _repository = repository;
    }

    /// <summary>
    /// 获取物资收藏列分页列表
    /// </summary>
    /// <returns>
    /// <see cref="IPagedList{CollectionItemResponse}"/>
    /// </returns>
    [DisplayName("获取物资收藏列分页列表")]
    [ApiDescriptionSettings(Name = "page")]
    [HttpPost]
    public virtual async Task<IPagedList<CollectionItemResponse>> PageAsync(PageCollectionRequest request, CancellationToken cancellationToken = default)
    {
        // Builds the ordered query and lets the paging extension both apply the request's paging
        // and map each Collection row to CollectionItemResponse.
        return await _repository.AsQueryable().OrderBuilder(request, "", "Id", true)
            .ToPagedListAsync<Collection, CollectionItemResponse>(request, cancellationToken);
    }
    
    /// <summary>
    /// 获取物资收藏列列表
    /// </summary>
    /// <returns>
    /// <see cref="IEnumerable{CollectionItemResponse}"/>
    /// </returns>
    [DisplayName("获取物资收藏列列表")]
    [ApiDescriptionSettings(Name = "list")]
    [HttpPost]
    public virtual async Task<IEnumerable<CollectionItemResponse>> GetListAsync(ListCollectionRequest request, CancellationToken cancellationToken = default)
    {
        // Returns every collection row, newest first; the request's fields are not read here.
        return await _repository.AsQueryable().OrderByDescending(x => x.CreateTime)
            .Select<CollectionItemResponse>()
            .ToListAsync(cancellationToken);
    }
    
    /// <summary>
    /// 获取单条物资收藏列对象实例
    /// </summary>
    /// <returns>
    /// <see cref="CollectionResponse"/>
    /// </returns>
    [ApiDescriptionSettings(Name = "Get")]
    [HttpGet]
    [DisplayName("获取单条物资收藏列对象实例")]
    public virtual Task<CollectionResponse> GetAsync([FromQuery] KeyCollectionRequest request, CancellationToken cancellationToken = default)
    {
        // A null request is rejected with D1000. A valid request whose Id matches no row goes on
        // to FirstAsync instead.
        if (request == null) throw Oops.Oh(ErrorCode.D1000);
        return _repository.AsQueryable().Where(x => x.Id == request.Id).Select<CollectionResponse>()
            .FirstAsync(cancellationToken);
    }

    /// <summary>
    /// 设置物资收藏列
    /// </summary>
    /// <returns>
    /// <see cref="bool"/>
    /// </returns>
    [ApiDescriptionSettings(Name = "Set")]
    [HttpPost]
    [DisplayName("设置物资收藏列")]
    public virtual async Task<bool> SetAsync(SetCollectionRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null) throw Oops.Oh(ErrorCode.D1000);
        var bResult = false;
        // Short-circuits the database lookup for Id 0 or negative, so those always take the insert
        // path. A positive Id that matches no row is also inserted rather than updated.
        var bEdit = request.Id > 0 && await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        if (bEdit)
        {
            bResult = await UpdateAsync(request, cancellationToken);
        }
        else
        {
            // Only the success flag is kept; the new Id is discarded because this endpoint returns
            // a bool.
            var (flag, _) = await AddAsync(request, cancellationToken);
            bResult = flag;
        }
        return bResult;
    }

    /// <summary>
    /// 新增或设置物资收藏列
    /// </summary>
    [ApiDescriptionSettings(Name = "AddNew")]
    [HttpPost]
    [DisplayName("设置物资收藏列")]
    public virtual async Task<long> AddNewAsync(SetCollectionRequest request, CancellationToken cancellationToken = default)
    {
        // A MaterialId of zero or less is rejected up front, since the duplicate check below keys
        // on it.
        if (request == null || request.MaterialId <= 0) throw Oops.Oh(ErrorCode.D1000);
        // Looks for an existing entry with the same Type and MaterialId created by the current
        // user.
        var dbItem = await _repository.AsQueryable()
            .Where(g => g.Type == request.Type && g.CreateBy == User.UserId && g.MaterialId == request.MaterialId)
            .FirstAsync(cancellationToken);
        // Repeat calls are idempotent: a matching row's Id is returned and nothing is inserted.
        if (dbItem.HasVal()) return dbItem.Id;
        var (flag, id) = await AddAsync(request, cancellationToken);
        // Returns 0 when the insert fails, so callers must treat 0 as "not added".
        return flag ? id : 0;
    }

    /// <summary>
    /// 同步物资收藏列
    /// </summary>
    /// <returns>System.Boolean.</returns>
    [NonAction]
    [DisplayName("同步物资收藏列")]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetCollectionRequest> request, CancellationToken cancellationToken = default)
    {
        // Starts as a failure so that a request matching neither branch (for example, not deleted
        // with no Data) ends up publishing nothing and returning false.
        var syncResult = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        if (request.IsDeleted && request.BusinessId > 0)
        {
            // Deletion is scoped to the current user by DeleteAsync, so a row owned by someone
            // else reports success without being removed.
            syncResult = await DeleteAsync(new KeyCollectionRequest { Id = request.BusinessId }, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        else if (!request.IsDeleted && request.Data.HasVal())
        {
            if (request.BusinessId > 0)
            {
                // BusinessId takes priority over any Id inside Data. For example, BusinessId 7
                // with Data.Id 0 targets row 7.
                request.Data.Id = request.BusinessId;
            }

            var bEdit = request.Data.Id > 0
                        && await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);
            if (bEdit)
            {
                // Echoes the edited row's Id back into BusinessId so that the published result
                // carries it.
                request.BusinessId = request.Data.Id;
                syncResult = await UpdateAsync(request.Data, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                var (flag, id) = await AddAsync(request.Data, cancellationToken);
                // On insert, BusinessId becomes the newly generated Id. If row 7 above did not
                // exist, the result reports the new Id instead of 7.
                if (flag) request.BusinessId = id;
                syncResult = flag ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
        }

        // Publishes only successful results that have a non-blank ResultEventId. A successful
        // write with no event id still returns false.
        if (syncResult != null && syncResult.SyncStatus == SyncStatus.SUCCESS && !string.IsNullOrWhiteSpace(request.ResultEventId))
        {
            await MessageCenter.PublishSyncResultAsync(request.ResultEventId, syncResult, cancellationToken);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 删除物资收藏列
    /// </summary>
    /// <returns>
    /// <see cref="bool"/>
    /// </returns>
    [ApiDescriptionSettings(Name = "Delete")]
    [HttpDelete]
    [DisplayName("删除物资收藏列")]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyCollectionRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null) throw Oops.Oh(ErrorCode.D1000);
        // Both the existence check and the delete filter on Id and the current user's CreateBy.
        var dbItem =  await _repository.IsAnyAsync(x => x.Id == request.Id && x.CreateBy == User.UserId, cancellationToken);
        // A missing or foreign-owned row counts as already deleted, and the call returns true.
        if (!dbItem)
            return true;
        return await _repository.DeleteAsync(x => x.Id == request.Id && x.CreateBy == User.UserId, cancellationToken);
    }

    private async Task<(bool, long)> AddAsync(SetCollectionRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
            throw Oops.Oh(ErrorCode.D1000);
        // Mapster copies the request fields onto a new Collection entity.
        var entity = request.Adapt<Collection>();
        var result = false;
        if (entity.HasVal())
        {
            result = await _repository.InsertAsync(entity,cancellationToken);
            // An insert is reported as successful only if the entity also carries a positive Id
            // afterwards.
            if(result) result = entity.Id > 0;
        }

        // On failure the Id is always reported as 0, whatever the entity holds.
        return (result, result ? entity.Id : 0);
    }

    private async Task< bool> UpdateAsync(SetCollectionRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
            throw Oops.Oh(ErrorCode.D1000);
        var entity = request.Adapt<Collection>();
        var result = false;
        if (entity.HasVal())
        {
            // The first IgnoreColumns flag skips null-valued properties, so request fields left
            // unset do not overwrite stored values. Success means at least one row was affected.
            result = (await _repository.AsUpdateable(entity)
                .IgnoreColumns(true, false, false)
                .ExecuteCommandAsync(cancellationToken)) > 0;
        }
        return result;
    }
}
