/*
 * Serves the basic read and write endpoints for concrete material rows, plus a sync handler for
 * records that arrive from another system. SetAsync and SyncAsync both choose between the private
 * AddAsync and UpdateAsync helpers, which map a SetConcretesRequest onto the Concretes entity
 * through Mapster. SyncAsync reuses DeleteAsync for deletions and reports its outcome through the
 * message center. All database access goes through the shared _repository field.
 */
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Service.Extensions;
using RenneVik.Service;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;
using Furion;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using SqlSugar;
using System;
using RenneVik.Enums;
using RenneVik.HardCost.Client;
using System.Linq.Expressions;
using RenneVik.Request;
using RenneVik.Message.Request;
using Newtonsoft.Json;
using RenneVik.CAP;

namespace RenneVik.Warehouse.Service;

public partial class ConcretesService
{
    /// <summary>
    /// 获取混凝土物资分页列表
    /// </summary>
    [DisplayName("获取混凝土物资分页列表")]
    [ApiDescriptionSettings(Name = "page")]
    [HttpPost]
    public virtual async Task<IPagedList<ConcretesItemResponse>> PageAsync(PageConcretesRequest request, CancellationToken cancellationToken = default)
    {
        // Sorting comes from the request through OrderBuilder, with Id as the fallback column.
        // Paging and projection to ConcretesItemResponse happen in one database call.
        return await _repository
                 .AsQueryable()
                 .OrderBuilder(request, "", nameof(DataBindEntity.Id))
                 .ToPagedListAsync<Concretes, ConcretesItemResponse>(request, cancellationToken);
    }

    /// <summary>
    /// 获取混凝土物资列表
    /// </summary>
    [DisplayName("获取混凝土物资列表")]
    [ApiDescriptionSettings(Name = "list")]
    [HttpPost]
    public virtual async Task<IEnumerable<ConcretesItemResponse>> GetListAsync(ListConcretesRequest request, CancellationToken cancellationToken = default)
    {
        // The request's contents are not read here: every row is returned, newest modification
        // first.
        return await _repository
                 .AsQueryable()
                 .OrderByDescending(x => x.ModifyTime)
                 .Select<ConcretesItemResponse>()
                 .ToListAsync(cancellationToken);
    }

    /// <summary>
    /// 获取单条混凝土物资对象实例
    /// </summary>
    [DisplayName("获取单条混凝土物资对象实例")]
    [ApiDescriptionSettings(Name = "Get")]
    [HttpGet]
    public virtual Task<ConcretesResponse> GetAsync([FromQuery] KeyConcretesRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null)
        {
            throw Oops.Oh(ErrorCode.D1000);
        }
        return _repository
            .AsQueryable()
            .Where(x => x.Id == request.Id)
            .Select<ConcretesResponse>()
            .FirstAsync(cancellationToken);
    }

    /// <summary>
    /// 设置混凝土物资
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <exception cref="Oops"></exception>
    [DisplayName("设置混凝土物资")]
    [ApiDescriptionSettings(Name = "Set")]
    [HttpPost]
    [IfException(ErrorCode.D6006, "混凝土物料已存在，无法重复添加")]
    public virtual async Task<bool> SetAsync(SetConcretesRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null)
        {
            throw Oops.Oh(ErrorCode.D1000);
        }

        var result = false;

        // A non-positive Id skips the lookup. A positive Id that matches no row also ends up in
        // the add branch below.
        var model = request.Id > 0 ? await _repository.GetByIdAsync(request.Id, cancellationToken) : null;
        // 编辑时
        if (model.HasVal())
        {
            // The stored MaterialId overwrites whatever the caller sent, so an edit can change
            // other fields but never the material a row belongs to.
            request.MaterialId = model.MaterialId;
            result = await UpdateAsync(request, cancellationToken);
        }
        // 新增时
        else
        {
            // Each material may own only one concrete row. A second add for the same MaterialId
            // raises D6006, which the IfException attribute pairs with its duplicate message.
            if (await _repository.IsAnyAsync(g => g.MaterialId == request.MaterialId))
            {
                throw Oops.Oh(ErrorCode.D6006);
            }

            result = (await AddAsync(request, cancellationToken)).Item1;
        }

        return result;
    }

    /// <summary>
    /// 同步混凝土物资
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    [DisplayName("同步混凝土物资")]
    [NonAction]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetConcretesRequest> request, CancellationToken cancellationToken = default)
    {
        // The result starts as failed, so a request that fits neither branch, such as one not
        // deleted but with no Data, is reported as failed.
        var res = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        if (request.IsDeleted && request.BusinessId > 0)
        {
            // Delete is chosen only when a positive BusinessId identifies the local row; a delete
            // flag without it stays failed.
            var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
            // A row that is already gone counts as success, so a repeated delete message still
            // succeeds. The existence check also keeps DeleteAsync from throwing D5000.
            res = !exists || await DeleteAsync(new() { Id = request.BusinessId }, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        else if (!request.IsDeleted && request.Data.HasVal())
        {
            if (request.BusinessId > 0)
            {
                request.BusinessId = request.BusinessId;
                // When the caller supplies a local key, it overrides any Id inside Data, so
                // BusinessId picks the row to update.
                request.Data.Id = request.BusinessId;
            }

            // An Id of zero or less means add, and a positive Id that is not found locally is also
            // treated as an add.
            var isAdd = request.Data.Id <= 0;
            if (!isAdd)
            {
                isAdd = !await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);
            }
            if (!isAdd)
            {
                request.BusinessId = request.Data.Id;
                res = await UpdateAsync(request.Data, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                // On success the generated key is written back to BusinessId, so the published
                // result names the local row that now holds the record. On failure BusinessId
                // keeps its incoming value.
                var (status, id) = await AddAsync(request.Data, cancellationToken);
                if (status)
                {
                    request.BusinessId = id;
                }
                res = status ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
        }

        // The result is published only when the operation succeeded and an event id was given. The
        // method returns true only in that case, so a successful sync without ResultEventId still
        // returns false.
        if (res is { SyncStatus: SyncStatus.Success } && !string.IsNullOrWhiteSpace(request.ResultEventId))
        {
            await MessageCenter.PublishSyncResultAsync(request.ResultEventId, res, cancellationToken);

            return true;
        }

        return false;
    }

    /// <summary>
    /// 删除混凝土物资
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [HttpDelete]
    [DisplayName("删除混凝土物资")]
    [ApiDescriptionSettings(Name = "Delete")]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyConcretesRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null)
        {
            throw Oops.Oh(ErrorCode.D1000);
        }

        // The row is loaded before deletion because its MaterialId is needed afterwards. A missing
        // row raises D5000.
        var _model = await _repository.GetByIdAsync(request.Id, cancellationToken);
        if (!_model.HasVal())
        {
            throw Oops.Oh(ErrorCode.D5000);
        }
        if (!await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken))
        {
            return false;
        }

        // Runs only after a successful delete: sets the material's big type in the budget tree
        // back to MaterialBigType.Default for this single MaterialId.
        await App.GetRequiredService<IBudgetTreesClient>().SetMaterialBigTypeAsync(new() { Value = new List<long>(1) { _model.MaterialId }, Text = MaterialBigType.Default }, cancellationToken);

        return true;
    }

    /// <summary>
    /// 添加混凝土物资
    /// </summary>
    private async Task<(bool, long)> AddAsync(SetConcretesRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null)
        {
            throw Oops.Oh(ErrorCode.D1000);
        }

        var item = request.Adapt<Concretes>();
        bool result = false;
        if (item.HasVal())
        {
            if (await _repository.InsertAsync(item, cancellationToken))
            {
                // Success needs both a successful insert and a positive Id on the entity
                // afterwards. Otherwise the tuple returned is (false, 0).
                result = item.Id > 0;
            }
        }
        return (result, result ? item.Id : 0);
    }

    /// <summary>
    /// 更新混凝土物资
    /// </summary>
    private async Task<bool> UpdateAsync(SetConcretesRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null)
        {
            throw Oops.Oh(ErrorCode.D1000);
        }

        var item = request.Adapt<Concretes>();
        bool res = false;
        if (item.HasVal())
        {
            // IgnoreColumns with true as its first argument makes SqlSugar leave out null
            // properties, so fields the request leaves null keep their stored values. Success
            // means at least one row was affected.
            res = await _repository.AsUpdateable(item).IgnoreColumns(true, false, false).ExecuteCommandAsync(cancellationToken) > 0;
        }
        return res;
    }
}
