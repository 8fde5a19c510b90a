/*
 * Serves purchase order detail rows as dynamic API endpoints and keeps them in step with sync
 * messages. Paging, listing, single reads, upserts, audit quantity updates and deletes run against
 * the injected detail repository. The price history query joins each detail to its order and
 * provider. A keyword is first resolved to a material id through a material name repository
 * fetched from the service provider. SetAsync and SyncAsync both pick update or insert by checking
 * whether the id already exists, then call the private AddAsync or UpdateAsync, which map the
 * request onto the entity.
 */
using System.ComponentModel;

using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;

using Mapster;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

using SqlSugar;

using RenneVik.CAP;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Request;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Generic;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 采购订单明细服务类
/// </summary>
[ApiDescriptionSettings("Warehouse", Module = "wh")]
[Description("采购订单明细服务类"), DisplayName("采购订单明细服务类")]
public partial class PurchaseOrderDetailService(IServiceProvider provider, ISqlSugarRepository<PurchaseOrderDetail> repository) : BaseService(provider), IDynamicApiController, IPurchaseOrderDetailService, ITransient
{
    /// <summary>
    /// Used only by GetMaterialIdAsync, to resolve the material name repository when it is needed
    /// rather than injecting it.
    /// </summary>
    private readonly IServiceProvider _provider = provider;
    private readonly ISqlSugarRepository<PurchaseOrderDetail> _repository = repository;

    #region Crud

    /// <summary>
    /// 获取采购订单明细分页列表
    /// </summary>
    /// <param name="request">查询参数</param>
    [ApiDescriptionSettings(Name = "page"), HttpPost, DisplayName("获取采购订单明细分页列表")]
    public virtual async Task<IPagedList<PurchaseOrderDetailItemResponse>> PageAsync(PagePurchaseOrderDetailRequest request, CancellationToken cancellationToken = default)
    {
        // Ordering and paging both come from the request, and each entity is mapped to the item
        // response as part of the paged query.
        return await _repository.AsQueryable().OrderBuilder(request).ToPagedListAsync<PurchaseOrderDetail, PurchaseOrderDetailItemResponse>(request, cancellationToken);
    }

    /// <summary>
    /// 获取采购订单明细列表
    /// </summary>
    /// <param name="request">查询参数</param>
    /// <returns>数据集合</returns>
    [ApiDescriptionSettings(Name = "list"), HttpPost, DisplayName("获取采购订单明细列表")]
    public virtual async Task<IEnumerable<PurchaseOrderDetailItemResponse>> GetListAsync(ListPurchaseOrderDetailRequest request, CancellationToken cancellationToken = default)
    {
        // Returns every detail row with the newest CreateTime first, projected to the item
        // response.
        return await _repository.AsQueryable()
                               .OrderByDescending(x => x.CreateTime)
                               .Select<PurchaseOrderDetailItemResponse>()
                               .ToListAsync(cancellationToken);
    }

    /// <summary>
    /// 获取物料价格历史分析列表
    /// </summary>
    [ApiDescriptionSettings(Name = "GetPriceHistory"), HttpGet, DisplayName("获取物料价格历史分析列表")]
    public async Task<IPagedList<MaterialUnitPriceItemResponse>> GetHistoryUnitPriceListAsync([FromQuery] long id, [FromQuery] long? typeId = null, [FromQuery] string? keyword = null, [FromQuery] TimeFilter time = default, [FromQuery] int page = 1, [FromQuery] int size = 20, CancellationToken cancellationToken = default)
    {
        // At least one of a positive id or a non-blank keyword is required; with neither, the call
        // fails with d1000.
        if (id <= 0 && string.IsNullOrWhiteSpace(keyword))
            throw Oops.Oh(ErrorCode.d1000);

        if (id <= 0 && keyword.HasVal())
        {
            // GetMaterialIdAsync yields 0 when no material matches, so an unknown keyword returns
            // an empty page that still echoes the requested page and size.
            id = await GetMaterialIdAsync(typeId, keyword, cancellationToken).ConfigureAwait(false);
            if (id <= 0) return new PagedList<MaterialUnitPriceItemResponse>([], 0, page, size);
        }

        // A null range means no date filter. Otherwise both bounds are inclusive and are compared
        // with the detail's CreateTime, while the projected CreateTime is taken from the order.
        var range = time.GetDateRange();
        // The left joins keep a detail row even when its order or provider row is missing.
        return await _repository.AsQueryable()
                                .LeftJoin<PurchaseOrder>((p, o) => o.Id == p.OrderId)
                                .LeftJoin<Provider>((p, o, v) => v.Id == o.ProviderId)
                                .WhereIF(id > 0, (p, o, v) => p.MaterialId == id)
                                .WhereIF(range != null, (p, o, v) => p.CreateTime >= range.Min && p.CreateTime <= range.Max)
                                .OrderByDescending((p, o, v) => p.CreateTime)
                                .Select((p, o, v) => new MaterialUnitPriceItemResponse
                                {
                                    OrderItemId = p.Id,
                                    OrderId = o.Id,
                                    OrderNo = o.OrderNo,
                                    PurchaseNum = p.PurchaseNum,
                                    PurchaseUnitPrice = p.PurchaseUnitPrice,
                                    PurchaseTotalPrice = p.PurchaseTotalPrice,
                                    ProviderId = v.Id,
                                    ProviderName = v.Name,
                                    CreateBy = o.CreateBy,
                                    CreateUserName = o.CreateUserName,
                                    CreateTime = o.CreateTime
                                })
                                .ToPagedListAsync(page, size, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// 获取物料近一年内的不同采购价格及其最近采购日期的列表
    /// </summary>
    [ApiDescriptionSettings(Name = "GetPriceOptions"), HttpGet, DisplayName("获取物料近一年内的不同采购价格及其最近采购日期的列表")]
    public Task<IEnumerable<ValueText<decimal, DateTime>>> GetRecentYearPriceHistoryAsync([FromQuery] long id, CancellationToken cancellationToken = default)
    {
        // Delegates to the overload that takes a time filter, passing TimeFilter.Recent30Days as
        // the period.
        return GetRecentYearPriceHistoryAsync(id, TimeFilter.Recent30Days, cancellationToken);
    }

    /// <summary>
    /// Attaches the matching raw purchase details to each trend row by bucket date. Each case loads
    /// all rows of baseQuery into memory and groups them there. Trend rows with no matching bucket
    /// keep their existing Details, and any TimeGroupType other than the three listed does nothing.
    /// </summary>
    private async Task LoadDetailsAsync(List<MaterialPriceTrendResponse> trendData, ISugarQueryable<PurchaseOrderDetail, PurchaseOrder, Provider> baseQuery, TimeGroupType type, CancellationToken cancellationToken = default)
    {
        // ToDictionary throws if two trend rows share a Date, so trendData must hold unique dates.
        var trendDict = trendData.ToDictionary(x => x.Date, x => x);

        switch (type)
        {
            case TimeGroupType.Daily:
                var dailyDetails = (await baseQuery.Select((p, o, v) => new MaterialPriceDetail
                {
                    OrderNo = o.OrderNo,
                    UnitPrice = p.PurchaseUnitPrice,
                    PurchaseNum = p.PurchaseNum,
                    ProviderName = v.Name,
                    CreateTime = p.CreateTime,
                }).ToListAsync(cancellationToken)).GroupBy(d => d.CreateTime.Date).ToDictionary(g => g.Key, g => g.ToList());

                foreach (var trend in trendData)
                {
                    // Both sides are truncated to midnight, so a trend Date that carries a time of
                    // day still matches. A detail created at 14:05 lands in the bucket for
                    // midnight of that same day.
                    if (dailyDetails.TryGetValue(trend.Date.Date, out var details))
                        trend.Details = details;
                }
                break;

            case TimeGroupType.Monthly:
                var monthlyDetails = (await baseQuery.Select((p, o, v) => new MaterialPriceDetail
                {
                    OrderNo = o.OrderNo,
                    UnitPrice = p.PurchaseUnitPrice,
                    PurchaseNum = p.PurchaseNum,
                    ProviderName = v.Name,
                    CreateTime = p.CreateTime,
                }).ToListAsync(cancellationToken)).GroupBy(d => new DateTime(d.CreateTime.Year, d.CreateTime.Month, 1)).ToDictionary(g => g.Key, g => g.ToList());

                foreach (var trend in trendData)
                {
                    // The key is the first of the month at midnight and is compared with
                    // trend.Date as is. A detail from the 17th at 14:05 lands under the 1st of
                    // that month at 00:00, and a trend row dated any other day of that month gets
                    // nothing.
                    if (monthlyDetails.TryGetValue(trend.Date, out var details))
                        trend.Details = details;
                }
                break;

            case TimeGroupType.Yearly:
                var yearlyDetails = (await baseQuery.Select((p, o, v) => new MaterialPriceDetail
                {
                    OrderNo = o.OrderNo,
                    UnitPrice = p.PurchaseUnitPrice,
                    PurchaseNum = p.PurchaseNum,
                    ProviderName = v.Name,
                    CreateTime = p.CreateTime,
                }).ToListAsync(cancellationToken)).GroupBy(d => new DateTime(d.CreateTime.Year, 1, 1)).ToDictionary(g => g.Key, g => g.ToList());

                foreach (var trend in trendData)
                {
                    // The key is January 1 at midnight of the detail's year, so trend rows must
                    // carry exactly that date to receive details.
                    if (yearlyDetails.TryGetValue(trend.Date, out var details))
                        trend.Details = details;
                }
                break;
        }
    }

    /// <summary>
    /// Returns the id of the first material whose Code or Name equals the trimmed keyword exactly.
    /// When typeId is given, the material's type must be that type itself or have it as ParentId or
    /// Parent1Id. With no row found, FirstAsync yields 0.
    /// </summary>
    private async Task<long> GetMaterialIdAsync(long? typeId, string? keyword, CancellationToken cancellationToken = default)
    {
        // tId is only used when typeId has a value, because the WhereIF below is skipped
        // otherwise.
        var tId = typeId.HasValue ? typeId.Value : 0;
        if (keyword.HasVal()) keyword = keyword.Trim();
        var q = _provider.GetRequiredService<ISqlSugarRepository<MaterialNameList>>().AsQueryable()
                                 .LeftJoin<MaterialType>((m, t) => m.MaterialTypeId == t.Id)
                                 .WhereIF(typeId.HasValue, (m, t) => t.Id == tId || t.ParentId == tId || t.Parent1Id == tId);

        var hasKeyword = !string.IsNullOrWhiteSpace(keyword);
        // The query sets no ordering, so when several materials match, it does not determine which
        // one's id is returned.
        return await q.WhereIF(hasKeyword, (m, t) => SqlFunc.Equals(m.Code, keyword) || SqlFunc.Equals(m.Name, keyword))
                      .Select(m => m.Id)
                      .FirstAsync(cancellationToken);
    }

    /// <summary>
    /// 获取单条采购订单明细对象实例
    /// </summary>
    /// <param name="request">主键请求参数</param>
    /// <returns>采购订单明细实体</returns>
    [ApiDescriptionSettings(Name = "Get"), HttpGet, DisplayName("获取单条采购订单明细对象实例")]
    public virtual async Task<PurchaseOrderDetailResponse> GetAsync([FromQuery] KeyPurchaseOrderDetailRequest request, CancellationToken cancellationToken = default)
    {
        // A request that is present but names an unknown id yields the default result from
        // FirstAsync instead of an error.
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.d1000);
        }
        return await _repository.AsQueryable()
                                      .Where(x => x.Id == request.Id)
                                      .Select<PurchaseOrderDetailResponse>()
                                      .FirstAsync(cancellationToken);
    }

    /// <summary>
    /// 设置采购订单明细
    /// </summary>

    [ApiDescriptionSettings(Name = "Set"), HttpPost, DisplayName("设置采购订单明细")]
    public virtual async Task<bool> SetAsync(SetPurchaseOrderDetailRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.d1000);
        }
        var operation = false;
        // An Id that is positive but not stored falls through to insert instead of failing. The
        // new id returned by AddAsync is discarded here.
        var isUpdate = request.Id > 0 && await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        if (isUpdate)
        {
            operation = await UpdateAsync(request, cancellationToken);
        }
        else
        {
            (operation, _) = await AddAsync(request, cancellationToken);
        }
        return operation;
    }

    /// <summary>
    /// 审核采购订单明细数量
    /// </summary>
    [ApiDescriptionSettings(Name = "SetAuditNum"), HttpPost, DisplayName("设置审核数量")]
    public virtual Task<bool> SetAuditNumAsync(KeyValue<long, decimal> request, CancellationToken cancellationToken = default)
    {
        // Key is the detail id and Value the audited quantity. Only AuditPurchaseNum is written,
        // there is no existence check, and an unknown id just returns false.
        return _repository.AsUpdateable()
                          .SetColumns(it => it.AuditPurchaseNum == request.Value)
                          .Where(it => it.Id == request.Key)
                          .ExecuteCommandHasChangeAsync(cancellationToken);
    }

    /// <summary>
    /// 同步采购订单明细
    /// </summary>
    [NonAction, DisplayName("同步采购订单明细")]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetPurchaseOrderDetailRequest> request, CancellationToken cancellationToken = default)
    {
        // The result starts as a failure. A delete with no positive BusinessId, or an upsert with
        // no Data, leaves it that way and returns false.
        var ret = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        if (request.IsDeleted && request.BusinessId > 0)
        {
            // A row that is already gone locally counts as deleted, so a redelivered delete succeeds.
            var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
            // The short circuit skips DeleteAsync when the row is absent, because DeleteAsync
            // would throw d1002 for a missing row instead of returning false.
            ret = !exists || await DeleteAsync(new KeyPurchaseOrderDetailRequest { Id = request.BusinessId }, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        else if (!request.IsDeleted && request.Data.HasVal())
        {
            // A positive BusinessId takes priority over the id carried in Data, so the target row
            // is whatever the sender last recorded.
            if (request.BusinessId > 0) request.Data.Id = request.BusinessId;
            var isUpdate = request.Data.Id > 0 && await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);
            if (isUpdate)
            {
                // This fills BusinessId when it arrived as 0 but Data.Id matched an existing row,
                // so the published result names that row.
                request.BusinessId = request.Data.Id;
                ret = await UpdateAsync(request.Data, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                var (b, id) = await AddAsync(request.Data, cancellationToken);
                // A successful insert records the generated id in BusinessId, so the result sent
                // back carries the local key.
                if (b) request.BusinessId = id;
                ret = b ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
        }
        // Only a successful result that has a ResultEventId is published and returns true.
        // Failures are never published, and a success without an event id still returns false.
        if (ret is not null && ret.SyncStatus == SyncStatus.Success && !string.IsNullOrWhiteSpace(request.ResultEventId))
        {
            await MessageCenter.PublishSyncResultAsync(request.ResultEventId, ret, cancellationToken);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 删除采购订单明细
    /// </summary>
    /// <param name="request">主键请求参数</param>
    [ApiDescriptionSettings(Name = "Delete"), HttpDelete, DisplayName("删除采购订单明细")]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyPurchaseOrderDetailRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.d1000);
        }
        // Unlike the sync path, a missing row here is reported as error d1002.
        var isExists = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        if (!isExists)
        {
            throw Oops.Oh(ErrorCode.d1002);
        }
        return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
    }
    #endregion

    #region Privates
    private async Task<(bool, long)> AddAsync(SetPurchaseOrderDetailRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.d1000);
        }
        // Mapster copies the request's matching properties into a new entity, including Id.
        var entity = request.Adapt<PurchaseOrderDetail>();
        var result = false;
        if (entity.HasVal())
        {
            var operation = await _repository.InsertAsync(entity, cancellationToken);
            if (operation)
            {
                // Success requires both a true insert result and a positive Id on the entity after
                // the insert. Otherwise the tuple is (false, 0).
                result = entity.Id > 0;
            }
        }
        return (result, result ? entity.Id : 0);
    }

    private async Task<bool> UpdateAsync(SetPurchaseOrderDetailRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.d1000);
        }
        var entity = request.Adapt<PurchaseOrderDetail>();
        var result = false;
        if (entity.HasVal())
        {
            // Properties that are null on the mapped entity are left out of the UPDATE, so a
            // partial request keeps those stored values. Non-nullable properties such as zeros are
            // still written. The row is chosen by the entity's primary key, and success means at
            // least one row changed.
            result = await _repository.AsUpdateable(entity)
                                      .IgnoreColumns(ignoreAllNullColumns: true)
                                      .ExecuteCommandAsync(cancellationToken) > 0;
        }
        return result;
    }
    #endregion
}
