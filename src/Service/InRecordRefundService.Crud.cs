/*
 * Provides the basic read, write, delete and sync operations for refund records over one SqlSugar
 * repository. SetAsync and SyncAsync choose between the private AddAsync and UpdateAsync by
 * checking whether a positive Id already exists, so a positive Id with no matching row is inserted
 * as a new record rather than rejected. SyncAsync also reuses DeleteAsync and reports its outcome
 * through MessageCenter only when that outcome is a success. Requests are mapped onto the
 * InRecordRefund entity with Mapster before writing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

using Furion.DynamicApiController;
using Furion.FriendlyException;

using Mapster;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

using SqlSugar;

using RenneVik.CAP;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Warehouse.Abstraction;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 退货记录服务类实现
/// </summary>
public partial class InRecordRefundService
{
    /// <summary>
    /// 获取退货记录分页列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [NonAction]
    [DisplayName("获取退货记录分页列表")]
    public virtual async Task<IPagedList<InRecordRefundItemResponse>> PageAsync(PageInRecordRefundRequest request, CancellationToken cancellationToken = default)
    {
        // Not exposed as an endpoint; OrderBuilder applies ordering from the request, then paging
        // and projection to the item response run as one query.
        return await _repository.AsQueryable()
            .OrderBuilder(request)
            .ToPagedListAsync<InRecordRefund, InRecordRefundItemResponse>(request, cancellationToken);
    }

    /// <summary>
    /// 获取退货记录列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取退货记录列表")]
    [ApiDescriptionSettings(Name = "list"), HttpPost]
    public virtual async Task<IEnumerable<InRecordRefundItemResponse>> GetListAsync(ListInRecordRefundRequest request, CancellationToken cancellationToken = default)
    {
        // Projects rows straight to the item response without paging or ordering.
        return await _repository.AsQueryable()
               .Select<InRecordRefundItemResponse>()
               .ToListAsync(cancellationToken);
    }

    /// <summary>
    /// 获取单条退货记录对象实例
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Get"), HttpGet]
    [DisplayName("获取单条退货记录对象实例")]
    public virtual Task<InRecordRefundResponse> GetAsync([FromQuery] KeyInRecordRefundRequest request, CancellationToken cancellationToken = default)
    {
        // A null request is rejected with D9003, the code used for missing input by each method
        // here that checks for null.
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.D9003);
        }
        return _repository.AsQueryable()
        .Where(x => x.Id == request.Id)
        .Select<InRecordRefundResponse>()
        .FirstAsync(cancellationToken);
    }


    /// <summary>
    /// 设置退货记录
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Set"), HttpPost]
    [DisplayName("设置退货记录")]
    public virtual async Task<bool> SetAsync(SetInRecordRefundRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.D9003);
        }
        bool _r = false;
        // Only a positive Id that matches an existing row leads to an update; Id 0, a negative Id,
        // or an Id with no row all go to AddAsync, where the database assigns a fresh identity.
        // The short-circuit skips the query when Id is not positive.
        var _isExists = request.Id > 0;
        _isExists = _isExists && await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        if (_isExists)
        {
            _r = await UpdateAsync(request, cancellationToken);
        }
        else
        {
            // The generated id is discarded; this caller only reports success.
            var (_success, _) = await AddAsync(request, cancellationToken);
            _r = _success;
        }
        return _r;
    }

    /// <summary>
    /// 同步退货记录
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("同步退货记录")]
    [NonAction]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetInRecordRefundRequest> request, CancellationToken cancellationToken = default)
    {
        // Starts as a failure, so a delete request without a positive BusinessId, or a non-delete
        // request without Data, falls through unchanged and ends with false.
        SyncResult? _result = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        if (request.IsDeleted && request.BusinessId > 0)
        {
            // A missing row counts as a successful delete, and checking first keeps DeleteAsync
            // from throwing D2000 for an already-absent record.
            var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
            _result = !exists || await DeleteAsync(new KeyInRecordRefundRequest() { Id = request.BusinessId }, cancellationToken)
            ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
            : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        else if (!request.IsDeleted && request.Data.HasVal())
        {
            if (request.BusinessId > 0)
            {
                // A positive BusinessId overrides the Id carried in Data, so the sync targets the
                // local record it already knows.
                request.Data.Id = request.BusinessId;
            }
            var _isExists = request.Data.Id > 0;
            _isExists = _isExists && await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);
            if (_isExists)
            {
                request.BusinessId = request.Data.Id;
                _result = await UpdateAsync(request.Data, cancellationToken)
                    ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                    : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                // On insert, the generated id is written back to BusinessId so the published
                // result links the sync entry to the new local record; on failure BusinessId keeps
                // its earlier value.
                var (_success, _id) = await AddAsync(request.Data, cancellationToken);
                if (_success)
                {
                    request.BusinessId = _id;
                }

                _result = _success
                ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }

        }

        // Returns true only when the outcome is a success and a ResultEventId is present to
        // publish to; failures are not published, and a success without an event id returns false.
        if (_result != null && _result.SyncStatus == Enums.SyncStatus.Success && !string.IsNullOrWhiteSpace(request.ResultEventId))
        {
            await MessageCenter.PublishSyncResultAsync(request.ResultEventId, _result, cancellationToken);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 删除退货记录
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Delete"), HttpDelete]
    [DisplayName("删除退货记录")]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyInRecordRefundRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.D9003);
        }
        // Existence is checked first so a missing Id raises D2000 instead of reaching the delete.
        var _isExists = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        if (!_isExists)
        {
            throw Oops.Oh(ErrorCode.D2000);
        }
        return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
    }

    /// <summary>
    /// 新增退货记录
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<(bool, long)> AddAsync(SetInRecordRefundRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.D9003);
        }
        var _po = request.Adapt<InRecordRefund>();
        bool _r = false;
        if (_po.HasVal())
        {
            // The identity returned by the insert replaces any Id from the request, and success
            // means that identity is positive; an insert returning 57 yields (true, 57), a failed
            // one (false, 0).
            _po.Id = await _repository.InsertReturnBigIdentityAsync(_po, cancellationToken);
            _r = _po.Id > 0;
        }
        return (_r, _r ? _po.Id : 0);
    }

    /// <summary>
    /// 修改退货记录
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<bool> UpdateAsync(SetInRecordRefundRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.D9003);
        }
        var _po = request.Adapt<InRecordRefund>();
        bool _r = false;
        if (_po.HasVal())
        {
            // IgnoreColumns with its first argument true leaves columns whose mapped value is null
            // untouched, so a request only overwrites the fields it sets; success means at least
            // one row changed.
            _r = await _repository.AsUpdateable(_po)
                .IgnoreColumns(true, false, false)
                .ExecuteCommandAsync(cancellationToken) > 0;
        }
        return _r;
    }
}
