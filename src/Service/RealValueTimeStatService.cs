/*
 * Serves records of material stock figures kept per material and month: incoming, outgoing and
 * salvage totals, plus current totals computed as In minus Out. Paging, listing, reading, setting
 * and deleting rows all go through the SqlSugar repository. SetAsync and SyncAsync choose between
 * update and insert by first checking whether the target Id exists, then call the private AddAsync
 * or UpdateAsync. SetMaterialRealTimeStatAsync applies a batch of stock movements to the current
 * month's rows, adding figures for items with Status 1 and subtracting them otherwise. The
 * analysis methods read these rows, join them to MaterialNameList for names and category flags,
 * and GetInventoryAnalysisAsync gathers their results into one response, while the detail and
 * export methods hand the request to other services picked by its Type.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using Furion;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using MapsterMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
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
///     实时库存统计服务类
/// </summary>
[DisplayName("实时库存统计服务类")]
[Description("实时库存统计服务类")]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
public class RealValueTimeStatService(IServiceProvider provider,
        ISqlSugarRepository<RealValueTimeStat> repository) :
    BaseService(provider),
    IDynamicApiController, IRealValueTimeStatService, ITransient
{
    /// <summary>
    /// Kept so GetDetailItemsAsync and ExportDetailItemsAsync can resolve the record services only
    /// when a request needs them, instead of taking them all as constructor dependencies.
    /// </summary>
    private readonly IServiceProvider _provider = provider;
    /// <summary>
    /// Every query, insert, update and delete in this class goes through this repository, including
    /// the raw Updateable calls reached through AsSugarClient.
    /// </summary>
    private readonly ISqlSugarRepository<RealValueTimeStat> _repository = repository;

    /// <summary>
    ///     获取实时库存统计分页列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取实时库存统计分页列表")]
    [HttpPost, ApiDescriptionSettings(Name = "page")]
    public virtual async Task<IPagedList<RealValueTimeStatItemResponse>>
        PageAsync(PageRealValueTimeStatRequest request, CancellationToken cancellationToken = default)
    {
        // The whole table is passed through OrderBuilder with the request and then to
        // ToPagedListAsync, which gets the same request and maps each RealValueTimeStat row to
        // RealValueTimeStatItemResponse.
        return await _repository.AsQueryable()
            .OrderBuilder(request)
            .ToPagedListAsync<RealValueTimeStat, RealValueTimeStatItemResponse>(request, cancellationToken);
    }

    /// <summary>
    ///     获取实时库存统计列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取实时库存统计列表")]
    [HttpPost, ApiDescriptionSettings(Name = "list")]
    public virtual async Task<IEnumerable<RealValueTimeStatItemResponse>> GetListAsync(
        ListRealValueTimeStatRequest request, CancellationToken cancellationToken = default)
    {
        // Projects every row of the table to the item response with no condition, so the result
        // grows with the table; an empty table gives an empty list.
        return await _repository.AsQueryable()
            .Select<RealValueTimeStatItemResponse>()
            .ToListAsync(cancellationToken);
    }

    /// <summary>
    ///     获取单条实时库存统计对象实例
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    /// <exception cref="AppFriendlyException"></exception>
    [DisplayName("获取单条实时库存统计对象实例")]
    [HttpGet, ApiDescriptionSettings(Name = "Get")]
    public virtual Task<RealValueTimeStatResponse> GetAsync([FromQuery] KeyRealValueTimeStatRequest request,
        CancellationToken cancellationToken = default)
    {
        // A missing request is rejected with the DataIsNull friendly error before any query runs.
        if (request is null) throw Oops.Oh(ErrorCode.DataIsNull);

        // The method is not async and returns the repository task directly; the row with the
        // matching Id is projected to RealValueTimeStatResponse and the first match is returned.
        return _repository.AsQueryable().Where(x => x.Id == request.Id).Select<RealValueTimeStatResponse>()
            .FirstAsync(cancellationToken);
    }

    /// <summary>
    ///     设置实时库存统计
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("设置实时库存统计")]
    [HttpPost, ApiDescriptionSettings(Name = "Set")]
    public virtual async Task<bool> SetAsync(SetRealValueTimeStatRequest request,
        CancellationToken cancellationToken = default)
    {
        // Rejected before the existence check so that neither AddAsync nor UpdateAsync sees a null
        // request.
        if (request is null) throw Oops.Oh(ErrorCode.DataIsNull);

        var result = false;
        // An Id above zero only makes the row a candidate for update. The next line confirms it
        // exists, so a request with Id 7 and no row 7 falls through to the insert path.
        var update = request.Id > 0;
        if (update) update = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);

        // UpdateAsync reports whether any row changed. AddAsync also returns the new Id, which is
        // dropped here because the caller only gets a bool.
        if (update)
            result = await UpdateAsync(request, cancellationToken);
        else
            (result, _) = await AddAsync(request, cancellationToken);

        return result;
    }

    /// <summary>
    ///     同步实时库存统计
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("同步实时库存统计")]
    [NonAction]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetRealValueTimeStatRequest> request,
        CancellationToken cancellationToken = default)
    {
        // Starts as a failure, and stays one when the request is neither a delete with a positive
        // BusinessId nor a non-delete carrying Data.
        var result = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        // A delete is only carried out when BusinessId names the local row; a delete request with
        // BusinessId 0 keeps the failed result.
        if (request.IsDeleted && request.BusinessId > 0)
        {
            // A row that is already gone counts as a successful delete, so repeating the same
            // delete message still succeeds. Checking first also keeps DeleteAsync from throwing
            // DataNotExist for a missing row.
            var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
            result = !exists || await DeleteAsync(new KeyRealValueTimeStatRequest { Id = request.BusinessId }, cancellationToken)
                ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        else if (!request.IsDeleted && request.Data.HasVal())
        {
            // A positive BusinessId overrides whatever Id the payload carries, so the row already
            // linked to the source record is the one targeted.
            if (request.BusinessId > 0) request.Data.Id = request.BusinessId;

            // Same rule as SetAsync: a positive Id only leads to an update if the row is found,
            // otherwise the payload is inserted.
            var update = request.Data.Id > 0;
            if (update) update = await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);

            if (update)
            {
                // BusinessId is set before building the result so the published result carries the
                // Id of the row that was updated.
                request.BusinessId = request.Data.Id;
                result = await UpdateAsync(request.Data, cancellationToken)
                    ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                    : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                (var addResult, var newId) = await AddAsync(request.Data, cancellationToken);
                // Only a successful insert writes the new Id back. With BusinessId 0 and a new row
                // 42, the result is built as Success with BusinessId 42, linking the source record
                // to the new local row.
                if (addResult) request.BusinessId = newId;
                result = addResult
                    ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                    : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
        }

        // The result is published only when it is a success and ResultEventId is not blank. A
        // success with no event id still returns false, and failures are never published.
        if (result is { SyncStatus: SyncStatus.Success } && !string.IsNullOrWhiteSpace(request.ResultEventId))
        {
            //发布同步执行结果消息
            await MessageCenter.PublishSyncResultAsync(request.ResultEventId, result, cancellationToken);
            // True means the operation succeeded and its result was published.
            return true;
        }

        // Reached for any failed operation and for a success that had no ResultEventId to publish
        // to.
        return false;
    }

    /// <summary>
    ///     删除实时库存统计
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    /// <exception cref="AppFriendlyException"></exception>
    [DisplayName("删除实时库存统计")]
    [HttpDelete, ApiDescriptionSettings(Name = "Delete")]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyRealValueTimeStatRequest request,
        CancellationToken cancellationToken = default)
    {
        // Both checks run before the delete, so a null request and an unknown Id throw friendly
        // errors instead of returning false.
        if (request is null) throw Oops.Oh(ErrorCode.DataIsNull);

        // An Id with no row throws DataNotExist. SyncAsync checks existence itself before calling
        // here so that a missing row does not throw.
        if (!await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken))
            throw Oops.Oh(ErrorCode.DataNotExist);

        // The bool from the repository delete is passed straight back to the caller.
        return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
    }

    /// <summary>
    ///     新增实时库存统计
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    /// <exception cref="AppFriendlyException"></exception>
    private async Task<(bool, long)> AddAsync(SetRealValueTimeStatRequest request,
        CancellationToken cancellationToken = default)
    {
        // Guarded here as well as in the public callers, since both SetAsync and SyncAsync pass
        // request objects in.
        if (request is null) throw Oops.Oh(ErrorCode.DataIsNull);

        // Mapster copies the request's matching properties onto a new RealValueTimeStat entity.
        var item = request.Adapt<RealValueTimeStat>();
        var result = false;
        // Success needs both a true insert result and an Id above zero on the entity after the
        // insert. An insert that leaves Id at 0 is reported as a failure.
        if (item.HasVal())
            if (await _repository.InsertAsync(item, cancellationToken))
                result = item.Id > 0;

        // On failure the Id is 0, so callers can use either part of the tuple to detect it.
        return (result, result ? item.Id : 0);
    }

    /// <summary>
    ///     更新实时库存统计
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    /// <exception cref="AppFriendlyException"></exception>
    private async Task<bool> UpdateAsync(SetRealValueTimeStatRequest request,
        CancellationToken cancellationToken = default)
    {
        // Guarded because UpdateAsync is reached from both SetAsync and SyncAsync with a request
        // object.
        if (request is null) throw Oops.Oh(ErrorCode.DataIsNull);

        // Mapster builds a fresh entity from the request. The update below then targets the row by
        // that entity's key.
        var entity = request.Adapt<RealValueTimeStat>();
        var result = false;
        // IgnoreColumns(true) leaves out properties that are null on the entity, so nullable
        // fields missing from the request keep their stored values. A result of zero affected
        // rows, for example a key that matches nothing, returns false.
        if (entity.HasVal())
            result = await _repository.AsUpdateable(entity).IgnoreColumns(true)
                .ExecuteCommandAsync(cancellationToken) > 0;

        return result;
    }

    /// <summary>
    ///     根据物料统计值更新实时统计
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("物料实时统计")]
    [NonAction]
    public async Task<bool> SetMaterialRealTimeStatAsync(SetRealTimeMaterialStatRequest request,
        CancellationToken cancellationToken = default)
    {
        // The time is read once so every month comparison in this call uses the same month.
        // AddMonths(-1) is used for both Year and Month, so in January the previous month is
        // December of the year before.
        var _dt = DateTime.Now;
        // This only checks whether the request-level MaterialNameListId has a row in the current
        // or previous month. The answer chooses between the two loops below, while each loop works
        // with its items' own MaterialNameListId.
        var datas = await
            _repository.AsQueryable()
                .Where(x => x.MaterialNameListId == request.MaterialNameListId &&
                            ((x.Month.Year == _dt.Year && x.Month.Month == _dt.Month) ||
                             (x.Month.Year == _dt.AddMonths(-1).Year && x.Month.Month == _dt.AddMonths(-1).Month)))
                .ToListAsync(cancellationToken).ConfigureAwait(false);
        // Only inserts assign result; the Updateable calls run without touching it. The method
        // therefore returns the outcome of the last insert, and a batch that only updates returns
        // false.
        var result = false;
        // In this branch an item with Status 1 is merged into its latest row, and any other Status
        // subtracts the item's figures from the current month's row.
        if (datas.Any())
            foreach (var item in request.Items)
                if (item.Status == 1)
                {
                    // The item's latest row of the current or previous month is read from the
                    // store, so rows inserted earlier in this call are found too.
                    var record = await _repository.AsQueryable()
                        .Where(i => i.MaterialNameListId == item.MaterialNameListId &&
                                    ((i.Month.Year == _dt.Year && i.Month.Month == _dt.Month) ||
                                     (i.Month.Year == _dt.AddMonths(-1).Year && i.Month.Month == _dt.AddMonths(-1).Month)))
                        .OrderByDescending(i => i.Month)
                        .FirstAsync(cancellationToken).ConfigureAwait(false);
                    // No row for this item's material in the current or previous month sends it to
                    // the insert in the else branch below.
                    if (record.HasVal())
                    {
                        // Because the row was limited to the current or previous month, comparing
                        // the Month number alone tells them apart, even in January against
                        // December. A current-month row gets the item's figures added in one
                        // UPDATE, for example TotalNumIn 80 plus 30 gives 110. If the latest row
                        // is from last month, a new current-month row is inserted from the item's
                        // figures alone, with none of the previous month's totals carried over.
                        if (record.Month.Month == _dt.Month)
                            await _repository.AsSugarClient().Updateable<RealValueTimeStat>()
                                .SetColumns(x => x.TotalAmountIn == x.TotalAmountIn + item.TotalAmountIn)
                                .SetColumns(x => x.TotalValueIn == x.TotalValueIn + item.TotalValueIn)
                                .SetColumns(x => x.TotalNumIn == x.TotalNumIn + item.TotalNumIn)
                                .SetColumns(x => x.TotalWeightIn == x.TotalWeightIn + item.TotalWeightIn)
                                .SetColumns(x => x.TotalAmountOut == x.TotalAmountOut + item.TotalAmountOut)
                                .SetColumns(x => x.TotalValueOut == x.TotalValueOut + item.TotalValueOut)
                                .SetColumns(x => x.TotalNumOut == x.TotalNumOut + item.TotalNumOut)
                                .SetColumns(x => x.TotalWeightOut == x.TotalWeightOut + item.TotalWeightOut)
                                .SetColumns(x => x.TotalAmountSalvage == x.TotalAmountSalvage + item.TotalAmountSalvage)
                                .SetColumns(x => x.TotalValueSalvage == x.TotalValueSalvage + item.TotalValueSalvage)
                                .SetColumns(x => x.TotalNumSalvage == x.TotalNumSalvage + item.TotalNumSalvage)
                                .SetColumns(x => x.TotalWeightSalvage == x.TotalWeightSalvage + item.TotalWeightSalvage)
                                .SetColumns(x => x.CurrentTotalAmount == x.TotalAmountIn - x.TotalAmountOut)
                                .SetColumns(x => x.CurrentTotalValue == x.TotalValueIn - x.TotalValueOut)
                                .SetColumns(x => x.CurrentTotalNum == x.TotalNumIn - x.TotalNumOut)
                                .Where(x => x.MaterialNameListId == item.MaterialNameListId &&
                                            x.Month.Year == _dt.Year && x.Month.Month == _dt.Month).ExecuteCommandAsync(cancellationToken);
                        else
                            result = await _repository.InsertAsync(new RealValueTimeStat
                            {
                                MaterialNameListId = item.MaterialNameListId,
                                MaterialCode = item.MaterialCode,
                                MaterialName = item.MaterialName,
                                DictDataId = item.DictDataId,
                                DictData = item.DictData,
                                TotalAmountIn = item.TotalAmountIn,
                                TotalValueIn = item.TotalValueIn,
                                TotalNumIn = item.TotalNumIn,
                                TotalWeightIn = item.TotalWeightIn,
                                TotalAmountOut = item.TotalAmountOut,
                                TotalValueOut = item.TotalValueOut,
                                TotalNumOut = item.TotalNumOut,
                                TotalWeightOut = item.TotalWeightOut,
                                TotalAmountSalvage = item.TotalAmountSalvage,
                                TotalValueSalvage = item.TotalValueSalvage,
                                TotalNumSalvage = item.TotalNumSalvage,
                                TotalWeightSalvage = item.TotalWeightSalvage,
                                CurrentTotalAmount = item.TotalAmountIn - item.TotalAmountOut,
                                CurrentTotalValue = item.TotalValueIn - item.TotalValueOut,
                                CurrentTotalNum = item.TotalNumIn - item.TotalNumOut,
                                Month = new DateTime(_dt.Year, _dt.Month, 1)
                            }, cancellationToken);
                    }
                    else
                    {
                        // This material has no current or previous-month row, so the item starts the
                        // current month's row. Month is stored as the first day of the month, and
                        // the current figures are In minus Out: 50 in and 20 out gives 30.
                        result = await _repository.InsertAsync(new RealValueTimeStat
                        {
                            MaterialNameListId = item.MaterialNameListId,
                            MaterialCode = item.MaterialCode,
                            MaterialName = item.MaterialName,
                            DictDataId = item.DictDataId,
                            DictData = item.DictData,
                            TotalAmountIn = item.TotalAmountIn,
                            TotalValueIn = item.TotalValueIn,
                            TotalNumIn = item.TotalNumIn,
                            TotalWeightIn = item.TotalWeightIn,
                            TotalAmountOut = item.TotalAmountOut,
                            TotalValueOut = item.TotalValueOut,
                            TotalNumOut = item.TotalNumOut,
                            TotalWeightOut = item.TotalWeightOut,
                            TotalAmountSalvage = item.TotalAmountSalvage,
                            TotalValueSalvage = item.TotalValueSalvage,
                            TotalNumSalvage = item.TotalNumSalvage,
                            TotalWeightSalvage = item.TotalWeightSalvage,
                            CurrentTotalAmount = item.TotalAmountIn - item.TotalAmountOut,
                            CurrentTotalValue = item.TotalValueIn - item.TotalValueOut,
                            CurrentTotalNum = item.TotalNumIn - item.TotalNumOut,
                            Month = new DateTime(_dt.Year, _dt.Month, 1)
                        }, cancellationToken);
                    }
                }
                else
                {
                    // Any Status other than 1 reverses a movement: each total drops by the item's
                    // figure, for example TotalNumIn 80 minus 30 gives 50. Only the current
                    // month's row is matched, so if there is none the update changes nothing.
                    await _repository.AsSugarClient().Updateable<RealValueTimeStat>()
                        .SetColumns(x => x.TotalAmountIn == x.TotalAmountIn - item.TotalAmountIn)
                        .SetColumns(x => x.TotalValueIn == x.TotalValueIn - item.TotalValueIn)
                        .SetColumns(x => x.TotalNumIn == x.TotalNumIn - item.TotalNumIn)
                        .SetColumns(x => x.TotalWeightIn == x.TotalWeightIn - item.TotalWeightIn)
                        .SetColumns(x => x.TotalAmountOut == x.TotalAmountOut - item.TotalAmountOut)
                        .SetColumns(x => x.TotalValueOut == x.TotalValueOut - item.TotalValueOut)
                        .SetColumns(x => x.TotalNumOut == x.TotalNumOut - item.TotalNumOut)
                        .SetColumns(x => x.TotalWeightOut == x.TotalWeightOut - item.TotalWeightOut)
                        .SetColumns(x => x.TotalAmountSalvage == x.TotalAmountSalvage - item.TotalAmountSalvage)
                        .SetColumns(x => x.TotalValueSalvage == x.TotalValueSalvage - item.TotalValueSalvage)
                        .SetColumns(x => x.TotalNumSalvage == x.TotalNumSalvage - item.TotalNumSalvage)
                        .SetColumns(x => x.TotalWeightSalvage == x.TotalWeightSalvage - item.TotalWeightSalvage)
                        .SetColumns(x => x.CurrentTotalAmount == x.TotalAmountIn - x.TotalAmountOut)
                        .SetColumns(x => x.CurrentTotalValue == x.TotalValueIn - x.TotalValueOut)
                        .SetColumns(x => x.CurrentTotalNum == x.TotalNumIn - x.TotalNumOut)
                        .Where(x => x.MaterialNameListId == item.MaterialNameListId &&
                                    x.Month.Year == _dt.Year && x.Month.Month == _dt.Month).ExecuteCommandAsync(cancellationToken);
                }
        else
            foreach (var item in request.Items.Where(x => x.MaterialNameListId > 0))
            {
                // In this branch, items with MaterialNameListId 0 or below are skipped. Status 1
                // inserts a new current-month row without checking for an existing row for that
                // item's material, and any other Status subtracts from the current month's row if
                // one matches.
                if (item.Status == 1)
                    result = await _repository.InsertAsync(new RealValueTimeStat
                    {
                        MaterialNameListId = item.MaterialNameListId,
                        MaterialCode = item.MaterialCode,
                        MaterialName = item.MaterialName,
                        DictDataId = item.DictDataId,
                        DictData = item.DictData,
                        TotalAmountIn = item.TotalAmountIn,
                        TotalValueIn = item.TotalValueIn,
                        TotalNumIn = item.TotalNumIn,
                        TotalWeightIn = item.TotalWeightIn,
                        TotalAmountOut = item.TotalAmountOut,
                        TotalValueOut = item.TotalValueOut,
                        TotalNumOut = item.TotalNumOut,
                        TotalWeightOut = item.TotalWeightOut,
                        TotalAmountSalvage = item.TotalAmountSalvage,
                        TotalValueSalvage = item.TotalValueSalvage,
                        TotalNumSalvage = item.TotalNumSalvage,
                        TotalWeightSalvage = item.TotalWeightSalvage,
                        CurrentTotalAmount = item.TotalAmountIn - item.TotalAmountOut,
                        CurrentTotalValue = item.TotalValueIn - item.TotalValueOut,
                        CurrentTotalNum = item.TotalNumIn - item.TotalNumOut,
                        Month = new DateTime(_dt.Year, _dt.Month, 1)
                    }, cancellationToken);
                else
                    await _repository.AsSugarClient().Updateable<RealValueTimeStat>()
                        .SetColumns(x => x.TotalAmountIn == x.TotalAmountIn - item.TotalAmountIn)
                        .SetColumns(x => x.TotalValueIn == x.TotalValueIn - item.TotalValueIn)
                        .SetColumns(x => x.TotalNumIn == x.TotalNumIn - item.TotalNumIn)
                        .SetColumns(x => x.TotalWeightIn == x.TotalWeightIn - item.TotalWeightIn)
                        .SetColumns(x => x.TotalAmountOut == x.TotalAmountOut - item.TotalAmountOut)
                        .SetColumns(x => x.TotalValueOut == x.TotalValueOut - item.TotalValueOut)
                        .SetColumns(x => x.TotalNumOut == x.TotalNumOut - item.TotalNumOut)
                        .SetColumns(x => x.TotalWeightOut == x.TotalWeightOut - item.TotalWeightOut)
                        .SetColumns(x => x.TotalAmountSalvage == x.TotalAmountSalvage - item.TotalAmountSalvage)
                        .SetColumns(x => x.TotalValueSalvage == x.TotalValueSalvage - item.TotalValueSalvage)
                        .SetColumns(x => x.TotalNumSalvage == x.TotalNumSalvage - item.TotalNumSalvage)
                        .SetColumns(x => x.TotalWeightSalvage == x.TotalWeightSalvage - item.TotalWeightSalvage)
                        .SetColumns(x => x.CurrentTotalAmount == x.TotalAmountIn - x.TotalAmountOut)
                        .SetColumns(x => x.CurrentTotalValue == x.TotalValueIn - x.TotalValueOut)
                        .SetColumns(x => x.CurrentTotalNum == x.TotalNumIn - x.TotalNumOut)
                        .Where(x => x.MaterialNameListId == item.MaterialNameListId &&
                                    x.Month.Year == _dt.Year && x.Month.Month == _dt.Month).ExecuteCommandAsync(cancellationToken);
            }

        // The value is the last insert's outcome, or false when no insert ran, including when
        // Items is empty.
        return result;
    }

    /// <summary>
    ///     汇总统计物料数据
    /// </summary>
    /// <param name="dt"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("汇总统计物料数据")]
    [NonAction]
    public async Task<bool> CollectMaterialStatAsync(DateTime dt, CancellationToken cancellationToken = default)
    {
        return false;
    }


    /// <summary>
    ///     获取库存分析页面统计信息
    /// </summary>
    /// <param name="top"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取库存分析页面统计信息")]
    [HttpGet, ApiDescriptionSettings(Name = "InventoryAnalysis")]
    public async Task<InventoryAnalysisResponse> GetInventoryAnalysisAsync(int top,
        CancellationToken cancellationToken = default)
    {
        // The six queries are awaited one after another, not in parallel. All but the main stat
        // receive top, while the inventory list always takes at most 15 rows whatever top is.
        return new InventoryAnalysisResponse
        {
            MainStat = await GetStockAnalysisStatAsync(cancellationToken),
            MaterialValueStatItems = await GetCurrentMonthStatAsync(top, cancellationToken),
            RoutineStatItems = await GetCurrentMonthOutByRoutineStatAsync(top, cancellationToken),
            RebarStatItems = await GetCurrentMonthOutByRebarStatAsync(top, cancellationToken),
            ConcreteStatItems = await GetCurrentMonthOutByConcreteStatAsync(top, cancellationToken),
            InventoryStatItems = await GetMaterialInventoryStatAsync(top, cancellationToken)
        };
    }

    /// <summary>
    ///     根据类型分页获取库存价值明细
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("根据类型分页获取库存价值明细")]
    [HttpPost, ApiDescriptionSettings(Name = "DetailItems")]
    public async Task<IPagedList<InventoryValueDetailResponse>> GetDetailItemsAsync(
        InventoryValueDetailRequest request, CancellationToken cancellationToken = default)
    {
        // The request's Type chooses the service that builds the detail page. The services are
        // resolved from the provider on each call, and GetRequiredService throws if the chosen one
        // is not registered.
        switch (request.Type)
        {
            // Types 0 and 1 both go to the real-time summary service, which gets the request
            // unchanged and can tell them apart by Type.
            case 0:
            case 1:
                return await _provider.GetRequiredService<IRealTimeSummaryService>()
                    .GetDetailItemsAsync(request, cancellationToken);
            // Type 2 is served from in-records.
            case 2:
                return await _provider.GetRequiredService<IInRecordService>()
                    .GetDetailItemsAsync(request, cancellationToken);
            // Type 3 is served from out-records.
            case 3:
                return await _provider.GetRequiredService<IOutRecordService>()
                    .GetDetailItemsAsync(request, cancellationToken);
            // Every other value, including negatives and values above 3, ends up with the
            // damage-record service.
            default:
                return await _provider.GetRequiredService<IDamageRecordService>()
                    .GetDetailItemsAsync(request, cancellationToken);
        }
    }

    /// <summary>
    ///     根据类型导出库存价值明细
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("根据类型导出库存价值明细")]
    [HttpPost, ApiDescriptionSettings(Name = "ExportDetailItems")]
    public async Task<FileResult> ExportDetailItemsAsync(InventoryValueDetailRequest request,
        CancellationToken cancellationToken = default)
    {
        // Uses the same Type routing as GetDetailItemsAsync, so an export matches the page shown
        // for the same request. A change to one switch must be made in the other as well.
        switch (request.Type)
        {
            case 0:
            case 1:
                return await _provider.GetRequiredService<IRealTimeSummaryService>()
                    .ExportDetailItemsAsync(request, cancellationToken);
            case 2:
                return await _provider.GetRequiredService<IInRecordService>()
                    .ExportDetailItemsAsync(request, cancellationToken);
            case 3:
                return await _provider.GetRequiredService<IOutRecordService>()
                    .ExportDetailItemsAsync(request, cancellationToken);
            default:
                return await _provider.GetRequiredService<IDamageRecordService>()
                    .ExportDetailItemsAsync(request, cancellationToken);
        }
    }

    /// <summary>
    ///     获取库存价值统计（开累库存价值/当前库存价值/入库价值量/出库价值量/废旧价值量）
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取库存价值统计（开累库存价值/当前库存价值/入库价值量/出库价值量/废旧价值量）")]
    [HttpGet, ApiDescriptionSettings(Name = "StockStat")]
    [NonAction]
    public async Task<StockAnalysisStatResponse> GetStockAnalysisStatAsync(CancellationToken cancellationToken = default)
    {
        // Only rows whose Month falls in the current calendar month are read, one per material,
        // and their values are summed into the response.
        var _dt = DateTime.Now;
        var stats = await _repository.AsQueryable()
            .Where(r => r.Month.Year == _dt.Year && r.Month.Month == _dt.Month)
            .Select<StockAnalysisStatResponse>()
            .ToListAsync(cancellationToken).ConfigureAwait(false);
        // Sum over an empty list gives 0, so a month with no rows yields a response with every
        // value at zero.
        var stat = new StockAnalysisStatResponse
        {
            TotalValue = stats.Sum(s => s.TotalValue),
            CurrentTotalValue = stats.Sum(s => s.CurrentTotalValue),
            InventoryValue = stats.Sum(s => s.InventoryValue),
            OutboundValue = stats.Sum(s => s.OutboundValue),
            ScrapValue = stats.Sum(s => s.ScrapValue)
        };

        var before = await _repository.AsQueryable()
            .Where(r => r.Month.Year == _dt.AddMonths(-1).Year && r.Month.Month == _dt.AddMonths(-1).Month)
            .FirstAsync(cancellationToken).ConfigureAwait(false);


        return stat;
    }

    /// <summary>
    ///     获取当月物料库存价值统计（当前库存中价值总额Top15物料）
    /// </summary>
    /// <param name="top"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取当月物料库存价值统计（当前库存中价值总额Top15物料）")]
    [HttpGet, ApiDescriptionSettings(Name = "GetCurrentMonthStat")]
    [NonAction]
    public async Task<IEnumerable<ValueText<string, decimal>>> GetCurrentMonthStatAsync(int top,
        CancellationToken cancellationToken = default)
    {
        // This query has no Month condition, so rows from every month are ranked together. The
        // inner join drops rows whose MaterialNameListId has no MaterialNameList entry, and only
        // the first page of top rows by CurrentTotalValue is fetched.
        var result = await _repository.AsQueryable().InnerJoin<MaterialNameList>((r, m) => m.Id == r.MaterialNameListId)
            .Where(r => r.MaterialNameListId > 0)
            .Select((r, m) => new { m.Name, r.CurrentTotalValue })
            .OrderByDescending(r => r.CurrentTotalValue)
            .ToPageListAsync(1, top, 0, cancellationToken).ConfigureAwait(false);

        // Value carries the material name and Text carries the amount. When no rows come back, an
        // empty collection is returned.
        return result.HasVal() ? result.Select(s => new ValueText<string, decimal>
        {
            Value = s.Name,
            Text = s.CurrentTotalValue
        }) : [];
    }


    /// <summary>
    ///     当月常规类物料出库价值统计
    /// </summary>
    /// <param name="top"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("当月常规类物料出库价值统计")]
    [HttpGet, ApiDescriptionSettings(Name = "CurrentMonthOutByRoutineStat")]
    [NonAction]
    public async Task<IEnumerable<ValueText<string, decimal>>> GetCurrentMonthOutByRoutineStatAsync(int top,
        CancellationToken cancellationToken = default)
    {
        var _dt = DateTime.Now;
        // Routine materials are those with both IsRebar and IsConcrete at 0. Only current-month
        // rows are ranked by OutboundValue, and with top 5 the five largest are returned.
        var result = await _repository.AsQueryable().InnerJoin<MaterialNameList>((r, m) => m.Id == r.MaterialNameListId)
            .Where((r, m) => r.MaterialNameListId > 0 && m.IsRebar == 0 && m.IsConcrete == 0 && r.Month.Year == _dt.Year && r.Month.Month == _dt.Month)
            .Select((r, m) => new { m.Name, r.OutboundValue })
            .OrderByDescending(r => r.OutboundValue)
            .ToPageListAsync(1, top, 0, cancellationToken).ConfigureAwait(false);

        // The same name and amount pairing as GetCurrentMonthStatAsync, with OutboundValue as the
        // amount.
        return result.HasVal() ? result.Select(s => new ValueText<string, decimal>
        {
            Value = s.Name,
            Text = s.OutboundValue
        }) : [];
    }

    /// <summary>
    ///     当月钢筋类物料出库价值统计
    /// </summary>
    /// <param name="top"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("当月钢筋类物料出库价值统计")]
    [HttpGet, ApiDescriptionSettings(Name = "CurrentMonthOutByRebarStat")]
    [NonAction]
    public async Task<IEnumerable<ValueText<string, decimal>>> GetCurrentMonthOutByRebarStatAsync(int top,
        CancellationToken cancellationToken = default)
    {
        var _dt = DateTime.Now;
        // Only IsRebar is tested here, so a material flagged both rebar and concrete shows up in
        // this list and in the concrete list.
        var result = await _repository.AsQueryable().InnerJoin<MaterialNameList>((r, m) => m.Id == r.MaterialNameListId)
            .Where((r, m) => r.MaterialNameListId > 0 && m.IsRebar == 1 && r.Month.Year == _dt.Year && r.Month.Month == _dt.Month)
            .Select((r, m) => new { m.Name, r.OutboundValue })
            .OrderByDescending(r => r.OutboundValue)
            .ToPageListAsync(1, top, 0, cancellationToken).ConfigureAwait(false);

        // Pairs each material name with its current-month outbound value; an empty result gives an
        // empty collection.
        return result.HasVal() ? result.Select(s => new ValueText<string, decimal>
        {
            Value = s.Name,
            Text = s.OutboundValue
        }) : [];
    }

    /// <summary>
    ///     当月混凝土类物料出库价值统计
    /// </summary>
    /// <param name="top"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("当月混凝土类物料出库价值统计")]
    [HttpGet, ApiDescriptionSettings(Name = "CurrentMonthOutByConcreteStat")]
    [NonAction]
    public async Task<IEnumerable<ValueText<string, decimal>>> GetCurrentMonthOutByConcreteStatAsync(int top,
        CancellationToken cancellationToken = default)
    {
        var _dt = DateTime.Now;
        // Selects current-month rows of materials with IsConcrete set to 1, ranked by
        // OutboundValue and cut to top rows.
        var result = await _repository.AsQueryable().InnerJoin<MaterialNameList>((r, m) => m.Id == r.MaterialNameListId)
            .Where((r, m) => r.MaterialNameListId > 0 && m.IsConcrete == 1 && r.Month.Year == _dt.Year && r.Month.Month == _dt.Month)
            .Select((r, m) => new { m.Name, r.OutboundValue })
            .OrderByDescending(r => r.OutboundValue)
            .ToPageListAsync(1, top, 0, cancellationToken).ConfigureAwait(false);

        // Each remaining row becomes a name and outbound-value pair; no rows gives an empty
        // collection.
        return result.HasVal() ? result.Select(s => new ValueText<string, decimal>
        {
            Value = s.Name,
            Text = s.OutboundValue
        }) : [];
    }

    /// <summary>
    ///     获取常用物资库存量统计（近一月出库量top15库存量及库存状态）
    /// </summary>
    /// <param name="top"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取常用物资库存量统计（近一月出库量top15库存量及库存状态）")]
    [HttpGet, ApiDescriptionSettings(Name = "MaterialInventoryStat")]
    [NonAction]
    public async Task<IEnumerable<MaterialInventoryStatItemResponse>> GetMaterialInventoryStatAsync(int top,
        CancellationToken cancellationToken = default)
    {
        // Rows qualify when either warning threshold is positive. Take(15) is applied in the query
        // whatever top is, and with no ordering, the database decides which 15 qualifying rows are
        // returned.
        var result = await _repository.AsQueryable()
            .Where(r => r.MaterialNameListId > 0)
            .Where(g => g.WarningNumYellow > 0 || g.WarningNumRed > 0)
            .Take(15)
            .Select<MaterialInventoryStatItemResponse>()
            .ToListAsync(cancellationToken).ConfigureAwait(false);

        // The yellow or red condition is applied again to the projected responses, so only items
        // whose mapped warning values are positive are returned.
        return result.HasVal() ? result.Where(g => g.WarningNumYellow > 0 || g.WarningNumRed > 0) : [];
    }
}
