/*
 * Covers generic access to damage records and cross-system sync. The constructor stores the
 * repository, logger and service provider that every partial file of this class uses. Set and
 * SyncAsync both decide between update and insert by checking whether a positive id already
 * exists. AddAsync and UpdateAsync map the request onto the entity with Mapster. SyncAsync applies
 * a replicated delete or upsert and publishes a sync result only when it succeeds.
 */
using System.ComponentModel;
using Mapster;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using NStandard;
using Newtonsoft.Json;
using RenneVik.CAP;
using RenneVik.Core;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Request;
using RenneVik.Warehouse.Response;
using RenneVik.Warehouse.Abstraction;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using SqlSugar;
using Furion.FriendlyException;
using Furion.DependencyInjection;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 废旧物资流水服务类
/// </summary>
[Description("废旧物资流水服务类"), DisplayName("废旧物资流水服务类"), ApiDescriptionSettings("Warehouse", Module = "wh")]
public partial class DamageRecordService : BaseService, IDamageRecordService
{
    /// <summary>
    /// 服务提供器
    /// </summary>
    private readonly IServiceProvider _provider;

    /// <summary>
    /// Repository for damage records, shared by every partial file. Other repositories and services
    /// are resolved from _provider at each call.
    /// </summary>
    private readonly ISqlSugarRepository<DamageRecord> _repository;

    private readonly ILogger _logger;

    /// <summary>
    /// 废旧物资流水服务类构造函数
    /// </summary>
    /// <param name="provider"></param>
    /// <param name="repository"></param>
    /// <param name="logger"></param>
    public DamageRecordService(IServiceProvider provider, ISqlSugarRepository<DamageRecord> repository, ILogger<DamageRecordService> logger) : base(provider)
    {
        _provider = provider;
        _repository = repository;
        _logger = logger;
    }

    /// <summary>
    /// 获取废旧物资流水分页列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取废旧物资流水分页列表"), NonAction]
    public virtual async Task<IPagedList<DamageRecordItemResponse>> PageAsync(PageDamageRecordRequest request, CancellationToken cancellationToken = default) => await _repository
        .AsQueryable()
        .OrderBuilder(request)
        .ToPagedListAsync<DamageRecord, DamageRecordItemResponse>(request, cancellationToken);

    /// <summary>
    /// 获取废旧物资流水列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取废旧物资流水列表"), ApiDescriptionSettings(Name = "list"), HttpPost]
    public virtual async Task<IEnumerable<DamageRecordItemResponse>> GetListAsync(ListDamageRecordRequest request, CancellationToken cancellationToken = default) => await _repository
        .AsQueryable()
        .Select<DamageRecordItemResponse>()
        .ToListAsync(cancellationToken);


    /// <summary>
    /// 获取单条废旧物资流水对象实例
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Get"), HttpGet, DisplayName("获取单条废旧物资流水对象实例")]
    public virtual Task<DamageRecordResponse> GetAsync([FromQuery] KeyDamageRecordRequest request, CancellationToken cancellationToken = default)
    {
        // A null request throws; the id itself is not range-checked before the query.
        if (request == null) throw Oops.Oh(ErrorCode.D1000);

        return _repository.AsQueryable()
            .Where(x => x.Id == request.Id)
            .Select<DamageRecordResponse>()
            .FirstAsync(cancellationToken);
    }


    /// <summary>
    /// 设置废旧物资流水
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Set"), HttpPost, DisplayName("设置废旧物资流水")]
    public virtual async Task<bool> SetAsync(SetDamageRecordRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null) throw Oops.Oh(ErrorCode.D1000);

        var _flag = false;

        // An update happens only when the id is positive and the row exists. A positive id with no
        // matching row falls through to an insert that creates a new record, and the new id is
        // discarded.
        var _isExist = request.Id > 0;
        if (_isExist)
        {
            // 判断是否存在
            _isExist = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        }

        if (_isExist)
        {
            _flag = await UpdateAsync(request, cancellationToken);
        }
        else
        {
            (_flag, _) = await AddAsync(request, cancellationToken);
        }

        return _flag;
    }

    /// <summary>
    /// 同步废旧物资流水
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [NonAction, DisplayName("同步废旧物资流水")]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetDamageRecordRequest> request, CancellationToken cancellationToken = default)
    {
        // The result starts as a failure and stays one when the request is neither a delete with a
        // positive BusinessId nor a non-delete carrying data.
        var _result = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);

        // 删除
        if (request.IsDeleted && request.BusinessId > 0)
        {
            // A row that is already gone locally counts as deleted, so a redelivered delete succeeds.
            var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
            _result = !exists || await DeleteAsync(new KeyDamageRecordRequest() { Id = request.BusinessId }, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }

        // 处理数据
        else if (!request.IsDeleted && request.Data.HasVal())
        {
            if (request.BusinessId > 0)
            {
                // A positive BusinessId overrides the incoming Data.Id, so the write targets the
                // local row already mapped to the sender's record.
                request.Data!.Id = request.BusinessId;
            }

            // 判断是否存在
            var _isExist = request.Data.Id > 0;
            if (_isExist)
            {
                // 判断是否存在
                _isExist = await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);
            }

            if (_isExist)
            {
                // BusinessId is set to the local id so the published result names the updated row.
                request.BusinessId = request.Data.Id;
                _result = await UpdateAsync(request.Data, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                var (_flag, _businessId) = await AddAsync(request.Data, cancellationToken);
                if (_flag)
                {
                    // On a successful insert the new local id goes into BusinessId, so the sender
                    // learns the mapping from the published result.
                    request.BusinessId = _businessId;
                }
                _result = _flag ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
        }

        // 推送结果
        if (_result != null && _result.SyncStatus == SyncStatus.Success && !string.IsNullOrWhiteSpace(request.ResultEventId))
        {
            // A result is published only on success and only when a result event id is given.
            // Failures return false without publishing anything.
            await MessageCenter.PublishSyncResultAsync(request.ResultEventId, _result, cancellationToken);
            return true;
        }

        return false;
    }

    /// <summary>
    /// 删除废旧物资流水
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Delete"), HttpDelete, DisplayName("删除废旧物资流水")]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyDamageRecordRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null) throw Oops.Oh(ErrorCode.D1000);

        // 判断是否存在
        if (!await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken))
        {
            // A missing record throws here instead of returning false; SyncAsync checks existence
            // first to avoid this.
            throw Oops.Oh(ErrorCode.S5004);
        }

        return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
    }

    /// <summary>
    /// Returns (true, new id) only when the mapped entity is non-empty, the insert succeeds and the
    /// entity's Id is above zero afterwards; otherwise it returns (false, 0).
    /// </summary>
    private async Task<(bool, long)> AddAsync(SetDamageRecordRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null) throw Oops.Oh(ErrorCode.D1000);

        var _item = request.Adapt<DamageRecord>();

        var _result = false;
        if (_item.HasVal())
        {
            // 保存到数据库
            if (await _repository.InsertAsync(_item, cancellationToken))
            {
                _result = _item.Id > 0;
            }
        }

        return (_result, _result ? _item.Id : 0);
    }

    private async Task<bool> UpdateAsync(SetDamageRecordRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null) throw Oops.Oh(ErrorCode.D1000);

        var updateItem = request.Adapt<DamageRecord>();

        var _flag = false;
        if (updateItem.HasVal())
        {
            // Null columns are skipped, so a partial request leaves the other columns unchanged,
            // and no field can be cleared to null through this path. The row is chosen by the
            // mapped entity's key.
            _flag = await _repository.AsUpdateable(updateItem)
                .IgnoreColumns(ignoreAllNullColumns: true)
                .ExecuteCommandAsync(cancellationToken) > 0;
        }

        return _flag;
    }
}
