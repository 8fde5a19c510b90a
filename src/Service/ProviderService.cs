/*
 * Exposes supplier records as web API actions backed by one SqlSugar repository: paged and full
 * listing, single fetch, create-or-update, physical delete, and single-column changes to the
 * soft-delete flag, the enabled state and the remark. SetAsync and SyncAsync both choose between
 * the private AddAsync and UpdateAsync by checking whether a positive id already exists, so an
 * unknown id is inserted as a new row rather than rejected. SyncAsync is not routed as an action;
 * it applies an incoming sync message, then publishes a successful result through CAP when a
 * result event id is given. Invalid input and missing rows surface as exceptions built by Oops.Oh.
 */
using DotNetCore.CAP;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Request;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 供应商服务类
/// </summary>
[Description("供应商服务类")]
[DisplayName("供应商服务类")]
[ApiDescriptionSettings(new string[] { "Warehouse" }, Module = "wh")]
public class ProviderService : IProviderService
{
    private readonly IServiceProvider _provider;
    // Repository for Provider rows; every read and write in this service goes through it.
    private readonly ISqlSugarRepository<Provider> _repository;

    /// <summary>
    /// 依据id删除对象
    /// </summary>
    [DisplayName("依据id删除对象")]
    [ApiDescriptionSettings(Name = "deleteById")]
    [HttpPost]
    public async Task<bool> DeleteByIdAsync([FromBody]KeyValuePair<long, bool> request, CancellationToken cancellationToken = default)
    {
        // A non-positive key is rejected before any database access.
        if (!request.HasVal() || request.Key <= 0) throw Oops.Oh(Enums.ErrorCode.InvalidRequest);
        //获取要操作的对象
        var entity = await _repository.GetByIdAsync(request.Key,cancellationToken).ConfigureAwait(false);
        if (!entity.HasVal()) throw Oops.Oh(Enums.ErrorCode.RecordNotExist);
        //判断操作类型
        var value = request.Value ? 1 : 0;
        // Value true maps to IsDelete = 1 and false maps to 0; when the stored flag already
        // matches, the method reports success without issuing an UPDATE.
        if (entity.IsDelete == value) return true;
        //赋值
        entity.IsDelete = value;
        //执行
        var val =await _repository.AsUpdateable(entity).UpdateColumns(it => it.IsDelete).ExecuteCommandAsync(cancellationToken).ConfigureAwait(false);
        //返回值
        return val > 0;
    }

    /// <summary>
    /// 据id启用、禁用
    /// </summary>
    [DisplayName("据id启用、禁用")]
    [ApiDescriptionSettings(Name = "state")]
    [HttpPost]
    public async Task<bool> SetStateAsync([FromBody] KeyValuePair<long, bool> request, CancellationToken cancellationToken = default)
    {
        if (!request.HasVal() || request.Key <= 0) throw Oops.Oh(Enums.ErrorCode.InvalidRequest);
        //获取要操作的对象
        var entity = await _repository.GetByIdAsync(request.Key,cancellationToken).ConfigureAwait(false);
        if (!entity.HasVal()) throw Oops.Oh(Enums.ErrorCode.RecordNotExist);
        //判断操作类型
        var value = request.Value ? 1 : 0;
        // Uses the same mapping as DeleteByIdAsync: true stores State = 1 and false stores 0, and
        // an unchanged state returns true without writing.
        if (entity.State == value) return true;
        //赋值
        entity.State = value;
        //执行
        var val =await _repository.AsUpdateable(entity).UpdateColumns(it => it.State).ExecuteCommandAsync(cancellationToken).ConfigureAwait(false);
        //返回值
        return val > 0;
    }

    /// <summary>
    /// 依据id，更新备注
    /// </summary>
    [DisplayName("依据id，更新备注")]
    [ApiDescriptionSettings(Name = "remark")]
    [HttpPost]
    public async Task<bool> SetRemarkAsync([FromBody] KeyValuePair<long, string> request, CancellationToken cancellationToken = default)
    {
        if (!request.HasVal() || request.Key <= 0) throw Oops.Oh(Enums.ErrorCode.InvalidRequest);
        //获取要操作的对象
        var entity = await _repository.GetByIdAsync(request.Key,cancellationToken).ConfigureAwait(false);
        if (!entity.HasVal()) throw Oops.Oh(Enums.ErrorCode.RecordNotExist);
        // string.Equals here is an ordinal, case-sensitive comparison that treats two nulls as
        // equal, so an identical remark skips the write and a null value clears a stored remark.
        if (string.Equals(entity.Remark, request.Value)) return true;
        //赋值
        entity.Remark = request.Value;
        //执行
        var val =await _repository.AsUpdateable(entity).UpdateColumns(it => it.Remark).ExecuteCommandAsync(cancellationToken).ConfigureAwait(false);
        //返回值
        return val > 0;
    }
    /// <summary>
    /// 构造函数
    /// </summary>
    public ProviderService(IServiceProvider provider, ISqlSugarRepository<Provider> repository)
    {
        _provider = provider;
        _repository = repository;
    }

    #region 最基础的操作
    /// <summary>
    /// 获取供应商分页列表
    /// </summary>
    /// <param name="request">分页请求</param>
    /// <param name="cancellationToken">取消操作Token</param>
    /// <returns>供应商集合</returns>
    [DisplayName("获取供应商分页列表")]
    [ApiDescriptionSettings(Name = "page")]
    [HttpPost]
    public virtual async Task<IPagedList<ProviderItemResponse>> PageAsync(PageProviderRequest request, CancellationToken cancellationToken = default)
    {
        // Each filter is added only when its request field is set, and all active filters combine
        // with AND; name and remark match a trimmed substring. Results are sorted by name
        // ascending, then paged using the request and mapped to ProviderItemResponse.
        return await _repository.AsQueryable()
            .WhereIF(request.State.HasValue, g => g.State == request.State!.Value)
            .WhereIF(!request.Name.IsEmpty(), g => g.Name.Contains(request.Name!.Trim()))
            .WhereIF(!request.Remark.IsEmpty(), g => g.Remark.Contains(request.Remark!.Trim()))
            .OrderBy(g => g.Name, OrderByType.Asc)
            .ToPagedListAsync<Provider, ProviderItemResponse>(request, cancellationToken);
    }
    /// <summary>
    /// 获取供应商集合
    /// </summary>
    /// <param name="request">列表请求</param>
    /// <param name="cancellationToken">取消操作Token</param>
    /// <returns>供应商集合</returns>
    [DisplayName("获取供应商列表")]
    [ApiDescriptionSettings(Name = "list")]
    [HttpPost]
    public virtual async Task<IEnumerable<ProviderItemResponse>> GetListAsync(ListProviderRequest request, CancellationToken cancellationToken = default)
    {
        // Returns every row with no filtering or paging, projected to ProviderItemResponse.
        return await _repository.AsQueryable().Select<ProviderItemResponse>().ToListAsync(cancellationToken);
    }
    /// <summary>
    /// 获取供应商
    /// </summary>
    /// <param name="request">主键请求</param>
    /// <param name="cancellationToken">取消操作Token</param>
    /// <returns>供应商</returns>
    [ApiDescriptionSettings(Name = "Get")]
    [HttpGet]
    [DisplayName("获取单条供应商对象实例")]
    public virtual Task<ProviderResponse> GetAsync([FromQuery] KeyProviderRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null) throw Oops.Oh(Enums.ErrorCode.InvalidRequest);
        // Projects to ProviderResponse inside the query rather than loading the entity and mapping
        // it afterwards.
        return _repository.AsQueryable().Where(x => x.Id == request.Id).Select<ProviderResponse>().FirstAsync(cancellationToken);
    }
    /// <summary>
    /// 编辑/保存供应商
    /// </summary>
    /// <param name="request">编辑/保存请求</param>
    /// <param name="cancellationToken">取消操作Token</param>
    /// <returns>供应商</returns>
    [ApiDescriptionSettings(Name = "Set")]
    [HttpPost]
    [DisplayName("设置供应商")]
    public virtual async Task<bool> SetAsync(SetProviderRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null) throw Oops.Oh(Enums.ErrorCode.InvalidRequest);
        bool saved = false;
        // An id counts as an update only if it is positive and a row with it exists: Id 0 goes to
        // add, Id 5 with a stored row goes to update, and Id 5 with no row also goes to add,
        // getting a newly generated id.
        bool flag = request.Id > 0;
        if (flag)
            flag = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        if (flag)
        {
            saved = await UpdateAsync(request, cancellationToken);
        }
        else
        {
            var result = await AddAsync(request, cancellationToken);
            // Only the success flag from AddAsync is used here; the new id is dropped.
            saved = result.Item1;
        }
        return saved;
    }
    /// <summary>
    /// 同步 DotNetCore.Common.Warehouse 供应商
    /// </summary>
    /// <param name="request">编辑/保存请求</param>
    /// <param name="cancellationToken">取消操作Token</param>
    /// <returns>供应商</returns>
    [NonAction]
    [DisplayName("同步供应商")]
    public virtual async Task<bool> SyncAsync(SyncRequest< SetProviderRequest> request, CancellationToken cancellationToken = default)
    {
        // Starts as Fail, so a message that matches neither branch, such as a delete without a
        // positive BusinessId or an upsert without data, ends as Fail.
        SyncResult syncResult = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        if(request.IsDeleted && request.BusinessId > 0)
        {
            // A row that is already gone locally counts as deleted, so a redelivered delete succeeds.
            var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
            syncResult = !exists || await DeleteAsync(new KeyProviderRequest { Id = request.BusinessId }, cancellationToken) ?SyncResult.Success(request.TableName, request.Id, request.BusinessId): SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }else if (!request.IsDeleted && request.Data.HasVal())
        {
            if (request.BusinessId > 0)
            {
                // A positive BusinessId overrides any id in the payload: with BusinessId 42 and
                // Data.Id 7, row 42 is updated if it exists, otherwise a new row is added.
                request.Data.Id = request.BusinessId;
            }
            bool flag = request.Data.Id > 0;
            if (flag)
                flag = await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);
            if (flag)
            {
                // Copies the confirmed id back into BusinessId so the published result carries the
                // local key.
                request.BusinessId = request.Data.Id;
                syncResult = await UpdateAsync(request.Data, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                var result = await AddAsync(request.Data, cancellationToken);
                // After a successful insert, BusinessId becomes the generated id, so the result
                // reports the new local key; on failure it keeps its previous value.
                if (result.Item1) request.BusinessId = result.Item2;
                syncResult = result.Item1 ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
        }
        // Only a synchronized result with a non-blank ResultEventId is published and reported as
        // true; failures publish nothing and return false, and so does a success that has no event
        // id.
        if(syncResult is not null && syncResult.SyncStatus == Enums.SyncStatus.Synchronized && !string.IsNullOrWhiteSpace(request.ResultEventId))
        {
            await CAP.MessageCenter.PublishSyncResultAsync(request.ResultEventId, syncResult, cancellationToken); 
            return true;
        }
        return false;
    }
    /// <summary>
    /// 删除供应商
    /// </summary>
    /// <param name="request">主键请求</param>
    /// <param name="cancellationToken">取消操作Token</param>
    /// <returns>删除结果</returns>
    [ApiDescriptionSettings(Name = "Delete")]
    [HttpDelete]
    [DisplayName("删除供应商")]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyProviderRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null) throw Oops.Oh(Enums.ErrorCode.InvalidRequest);
        var exists = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        // An absent id throws RecordNotExist rather than returning false, which is why SyncAsync
        // checks existence before calling this method.
        if (!exists) throw Oops.Oh(Enums.ErrorCode.RecordNotExist);
        // The row is removed physically; the IsDelete flag set by DeleteByIdAsync is a separate
        // soft-delete path.
        return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
    }
    #endregion


    #region 私有方法
    private async Task< (bool, long)> AddAsync(SetProviderRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null) throw Oops.Oh(Enums.ErrorCode.InvalidRequest);
        // Names must be unique: an exact match on an existing Name throws a localized
        // record-exists error before any mapping or insert.
        if ((await _repository.IsAnyAsync(g => g.Name == request.Name, cancellationToken).ConfigureAwait(false))) throw Oops.Oh(string.Format(L.Get("Record_Exist", "{0}记录存在"), "供应商名称"));
        var entity = request.Adapt<Provider>();
        var result = false;
        if (entity.HasVal())
        {
            // New suppliers always start enabled with State = 1, whatever value the request
            // carried.
            entity.State = 1;
            if (await _repository.InsertAsync(entity, cancellationToken))
            {
                // Success requires both a successful insert and a positive entity.Id afterwards.
                result = entity.Id > 0;
            }
        }
        // Returns (false, 0) on any failure, so callers never pick up an id from a failed add.
        return (result, result ? entity.Id : 0);
    }
    // Writes the mapped entity over the row with the same key; unlike AddAsync it does not check
    // that the name is unique.
    private async Task<bool> UpdateAsync(SetProviderRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null) throw Oops.Oh(Enums.ErrorCode.InvalidRequest);
        var entity = request.Adapt<Provider>();
        var updated = false;
        if (entity.HasVal())
        {
            // IgnoreColumns(true) leaves out every column whose value is null on the mapped
            // entity, so null request fields keep their stored values; the result is true only
            // when at least one row changed.
            updated = await _repository.AsUpdateable(entity).IgnoreColumns(true).ExecuteCommandAsync(cancellationToken) > 0;
        }
        return updated;
    }
    #endregion
}
