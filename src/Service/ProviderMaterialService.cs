/*
 * Exposes provider-material records as HTTP endpoints for paging, listing, fetching, upserting and
 * deleting, plus a non-HTTP sync entry point for replicated changes. SetAsync and SyncAsync both
 * resolve the target row first by its provider/material pair, then by Id, and route to the private
 * AddAsync or UpdateAsync. Those two helpers refuse to write a provider/material pair that another
 * row already holds, throwing a friendly error. SyncAsync reports a successful outcome through the
 * message center and returns true only when it has published.
 */
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;

using Mapster;

using Microsoft.AspNetCore.Mvc;

using NStandard;

using SqlSugar;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

using RenneVik;
using RenneVik.CAP;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Helpers;
using RenneVik.Request;
using RenneVik.Warehouse;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 供应商物料服务类
/// </summary>
[ApiDescriptionSettings( "Warehouse", Module = "wh" )]
[Description( "供应商物料服务类" )]
[DisplayName( "供应商物料服务类" )]
public partial class ProviderMaterialService( IServiceProvider provider, ISqlSugarRepository<ProviderMaterial> repository )
: BaseService( provider ), IDynamicApiController, IProviderMaterialService, ITransient
{
    private readonly IServiceProvider _provider = provider;
    private readonly ISqlSugarRepository<ProviderMaterial> _repository = repository;

    /// <summary>
    /// 获取供应商物料分页列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [ApiDescriptionSettings( Name = "page" )]
    [HttpPost]
    [DisplayName( "获取供应商物料分页列表" )]
    public virtual async Task<IPagedList<ProviderMaterialItemResponse>> PageAsync(
        PageProviderMaterialRequest request,
        CancellationToken cancellationToken = default )
    {
        // The request is passed to both the ordering step and the paging step, and rows are mapped
        // to ProviderMaterialItemResponse inside the query.
        return await _repository
            .AsQueryable()
            .OrderBuilder( request )
            .ToPagedListAsync<ProviderMaterial, ProviderMaterialItemResponse>( request, cancellationToken );
    }

    /// <summary>
    /// 获取供应商物料列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [ApiDescriptionSettings( Name = "list" )]
    [HttpPost]
    [DisplayName( "获取供应商物料列表" )]
    public virtual async Task<IEnumerable<ProviderMaterialItemResponse>> GetListAsync(
        ListProviderMaterialRequest request,
        CancellationToken cancellationToken = default )
    {
        // The request is not used for filtering here: every row is returned, most recently
        // modified first.
        return await _repository
            .AsQueryable()
            .OrderByDescending( x => x.ModifyTime )
            .Select<ProviderMaterialItemResponse>()
            .ToListAsync( cancellationToken );
    }

    /// <summary>
    /// 获取单条供应商物料对象实例
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    /// <exception cref="FriendlyException"></exception>
    [ApiDescriptionSettings( Name = "Get" )]
    [HttpGet]
    [DisplayName( "获取单条供应商物料对象实例" )]
    public virtual Task<ProviderMaterialResponse> GetAsync(
        [FromQuery] KeyProviderMaterialRequest request,
        CancellationToken cancellationToken = default )
    {
        // A missing query object is rejected with a parameter error before any database access.
        if( request is null )
        {
            throw Oops.Oh( ErrorCode.param );
        }

        // Looks up by Id only; when no row matches, the caller gets whatever FirstAsync yields for
        // an empty set rather than an error.
        return _repository
            .AsQueryable()
            .Where( x => x.Id == request.Id )
            .Select<ProviderMaterialResponse>()
            .FirstAsync( cancellationToken );
    }

    /// <summary>
    /// 设置供应商物料
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    /// <exception cref="FriendlyException"></exception>
    [ApiDescriptionSettings( Name = "Set" )]
    [HttpPost]
    [DisplayName( "设置供应商物料" )]
    public virtual async Task<bool> SetAsync(
        SetProviderMaterialRequest request,
        CancellationToken cancellationToken = default )
    {
        if( request is null )
        {
            throw Oops.Oh( ErrorCode.param );
        }

        bool result = false;
        // An Id of 0 with both keys present means the caller identifies the row by its pair, e.g.
        // ProviderId 5 and MaterialId 9 stored as row 12 turn the request into Id 12.
        if( request.Id == 0
            && request.ProviderId.HasVal()
            && request.MaterialId.HasVal() )
        {
            request.Id = await _repository
                .AsQueryable()
                .Where( x => x.ProviderId == request.ProviderId
                        && x.MaterialId == request.MaterialId )
                .Select( x => x.Id )
                .FirstAsync( cancellationToken );
        }

        // A positive Id must still exist; an Id such as 7 with no stored row falls through to the
        // add path, where AddAsync still rejects a pair that is already stored.
        bool isUpdate = request.Id > 0;
        if( isUpdate )
        {
            isUpdate = await _repository.IsAnyAsync( x => x.Id == request.Id, cancellationToken );
        }

        if( isUpdate )
        {
            result = await this.UpdateAsync( request, cancellationToken );
        }
        else
        {
            (result, _) = await this.AddAsync( request, cancellationToken );
        }

        return result;
    }

    /// <summary>
    /// 同步供应商物料
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [NonAction]
    [DisplayName( "同步供应商物料" )]
    public virtual async Task<bool> SyncAsync(
        SyncRequest<SetProviderMaterialRequest> request,
        CancellationToken cancellationToken = default )
    {
        // Starts as a failure so that requests matching neither branch, such as a delete without a
        // BusinessId or an upsert without Data, end with false.
        SyncResult result = SyncResult.Fail( request.TableName, request.Id, request.BusinessId );
        if( request.IsDeleted && request.BusinessId > 0 )
        {
            // A row that is already gone locally counts as deleted, so a redelivered delete succeeds.
            var exists = await _repository.IsAnyAsync( x => x.Id == request.BusinessId, cancellationToken );
            // The existence check also keeps DeleteAsync from throwing data_not_found for a row
            // that is missing.
            result = !exists || await this.DeleteAsync( new KeyProviderMaterialRequest()
            {
                Id = request.BusinessId,
            }, cancellationToken ) ? SyncResult.Success( request.TableName, request.Id, request.BusinessId )
                : SyncResult.Fail( request.TableName, request.Id, request.BusinessId );
        }
        else if( !request.IsDeleted && request.Data.HasVal() )
        {
            // The remote BusinessId is the first guess at the local row Id, but a stored row with
            // the same provider/material pair overrides it below.
            if( request.BusinessId > 0 )
            {
                request.Data.Id = request.BusinessId;
            }

            bool syncIdentity = request.Data.ProviderId.HasVal()
                && request.Data.MaterialId.HasVal();
            if( syncIdentity )
            {
                // Becomes true only when a stored row already holds this pair.
                syncIdentity = await _repository.IsAnyAsync( x => x.ProviderId == request.Data.ProviderId
                            && x.MaterialId == request.Data.MaterialId, cancellationToken );
            }

            if( syncIdentity )
            {
                // e.g. BusinessId 30 arrives but the pair is stored as row 12, so Data.Id and
                // BusinessId both become 12 and row 12 is updated instead of a duplicate being
                // added.
                request.Data.Id = await _repository
                    .AsQueryable()
                    .Where( x => x.ProviderId == request.Data.ProviderId
                            && x.MaterialId == request.Data.MaterialId )
                    .Select( x => x.Id )
                    .FirstAsync( cancellationToken );
                if( request.Data.Id > 0 )
                {
                    request.BusinessId = request.Data.Id;
                }
            }

            // As in SetAsync, a positive Id leads to an update only if that row exists; otherwise
            // the add path runs.
            bool isUpdate = request.Data.Id > 0;
            if( isUpdate )
            {
                isUpdate = await _repository.IsAnyAsync( x => x.Id == request.Data.Id, cancellationToken );
            }

            if( isUpdate )
            {
                // BusinessId is set to the row actually updated so that the published result names
                // it.
                request.BusinessId = request.Data.Id;
                result = await this.UpdateAsync( request.Data, cancellationToken )
                    ? SyncResult.Success( request.TableName, request.Id, request.BusinessId )
                    : SyncResult.Fail( request.TableName, request.Id, request.BusinessId );
            }
            else
            {
                (bool addResult, long businessId) = await this.AddAsync( request.Data, cancellationToken );
                // On failure BusinessId keeps its earlier value, and the failure result carries
                // that value.
                if( addResult )
                {
                    request.BusinessId = businessId;
                }
                result = addResult ? SyncResult.Success( request.TableName, request.Id, request.BusinessId )
                    : SyncResult.Fail( request.TableName, request.Id, request.BusinessId );
            }
        }

        // Only successes are published, and only when a result event id was supplied; a successful
        // sync without ResultEventId still returns false.
        if( result is not null
            && result.SyncStatus == SyncStatus.OK
            && !string.IsNullOrWhiteSpace( request.ResultEventId ) )
        {
            // The publish call's return value is ignored; true signals that the sync succeeded and
            // its result was sent.
            _ = await MessageCenter.PublishSyncResultAsync( request.ResultEventId, result, cancellationToken );
            return true;
        }

        return false;
    }


    /// <summary>
    /// 删除供应商物料
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    /// <exception cref="FriendlyException"></exception>
    [ApiDescriptionSettings( Name = "Delete" )]
    [HttpDelete]
    [DisplayName( "删除供应商物料" )]
    public virtual async Task<bool> DeleteAsync(
        [FromQuery] KeyProviderMaterialRequest request,
        CancellationToken cancellationToken = default )
    {
        if( request is null )
        {
            throw Oops.Oh( ErrorCode.param );
        }

        // Deleting a missing Id is an error rather than a no-op, which is why SyncAsync checks
        // existence first.
        if( !await _repository.IsAnyAsync( x => x.Id == request.Id, cancellationToken ) )
        {
            throw Oops.Oh( ErrorCode.data_not_found );
        }

        return await _repository.DeleteAsync( x => x.Id == request.Id, cancellationToken );
    }

    /// <summary>
    /// Inserts a new row and returns whether it worked together with the new Id, or 0 when it
    /// failed.
    /// </summary>
    private async Task<(bool Result, long BusinessId)> AddAsync(
        SetProviderMaterialRequest request,
        CancellationToken cancellationToken = default )
    {
        if( request is null )
        {
            throw Oops.Oh( ErrorCode.param );
        }

        // A provider/material pair already stored in any row blocks the insert with
        // data_already_exists, so an add never creates a second row for the same pair.
        if( await _repository.IsAnyAsync( x => x.ProviderId == request.ProviderId
            && x.MaterialId == request.MaterialId, cancellationToken ) )
        {
            throw Oops.Oh( ErrorCode.data_already_exists );
        }

        // Mapster copies matching request properties onto a new entity.
        var item = request.Adapt<ProviderMaterial>();
        bool result = false;
        if( item.HasVal()
            && await _repository.InsertAsync( item, cancellationToken ) )
        {
            // Success also requires the entity to carry a positive Id after the insert.
            result = item.Id > 0;
        }

        return (result, result ? item.Id : 0);
    }

    /// <summary>
    /// Writes the request's values onto the row whose Id it carries and returns true if at least
    /// one row changed.
    /// </summary>
    private async Task<bool> UpdateAsync(
        SetProviderMaterialRequest request,
        CancellationToken cancellationToken = default )
    {
        if( request is null )
        {
            throw Oops.Oh( ErrorCode.param );
        }

        // The pair may stay on its own row, but if any row with a different Id already holds it,
        // the update is refused.
        if( await _repository.IsAnyAsync( x => x.ProviderId == request.ProviderId
            && x.MaterialId == request.MaterialId
            && x.Id != request.Id, cancellationToken ) )
        {
            throw Oops.Oh( ErrorCode.data_already_exists );
        }

        var data = request.Adapt<ProviderMaterial>();

        bool result = false;
        if( data.HasVal() )
        {
            // Null properties on the mapped entity are left out of the UPDATE, so a partial
            // request keeps the stored values for them, while default values such as 0 and time
            // columns are still written.
            result = await _repository.AsUpdateable( data )
                .IgnoreColumns( ignoreAllNullColumns: true, ignoreAllDefaultValue: false, ignoreAllTime: false )
                .ExecuteCommandAsync( cancellationToken ) > 0;
        }

        return result;
    }
}
