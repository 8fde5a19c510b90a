/*
 * Serves the warehouse inbound (入库) endpoints as a Furion dynamic API controller. It pages and
 * exports inbound flow rows for one PurchaseDeepenId, lists and counts batches waiting for
 * inbound, and shows one batch or purchase order with its detail lines. It also records delivery
 * check-ins, rejects inbound, stops replenishment and soft-deletes order detail lines. Most
 * endpoints resolve their extra repositories from _provider on each call and chain private helpers
 * of the partial class: build a filter, build a query, optionally merge order rows, execute, then
 * enrich. Ambiguous ids are tried against the purchase order or order detail table first and only
 * then against the batch or deepen table.
 */
using Furion;

using Furion.DynamicApiController;
using Furion.FriendlyException;

using Mapster;

using Microsoft.AspNetCore.Mvc;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;

using NStandard;

using SqlSugar;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

using RenneVik.Abstractions;
using RenneVik.Attributes;
using RenneVik.CAP.Abstraction;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Entity;
using RenneVik.Enums;
using RenneVik.Hardcost.Abstraction.HardCost;
using RenneVik.Labor.Abstraction.DataEntity;
using RenneVik.Localization;
using RenneVik.Message.Abstraction.Message;
using RenneVik.Project.Abstraction;
using RenneVik.Project.Abstraction.DataEntity;
using RenneVik.Serialization;
using RenneVik.Services.Purchase;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Generic;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

using static System.ObjectExtensions;

using WarehouseCBP = RenneVik.Warehouse.Abstraction.CBP;
using HardCostCBP = RenneVik.Hardcost.Abstraction.CBP;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 入库服务
/// </summary>
[Description("入库记录服务类")]
[DisplayName("入库记录服务类")]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
public partial class InRecordService : BaseService, IDynamicApiController, IInRecordService
{
    /// <summary>
    /// 自动依赖注入
    /// </summary>
    private readonly IServiceProvider _provider;

    /// <summary>
    /// 入库记录仓储层
    /// </summary>
    private readonly ISqlSugarRepository<InRecord> _repository;

    /// <summary>
    /// 日志
    /// </summary>
    private readonly ILogger _logger;

    /// <summary>
    /// 入库流水
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    [DisplayName("入库流水")]
    [ApiDescriptionSettings(Name = "Flows")]
    [HttpPost]
    public async Task<IPagedList<InRecordFlowsResponse>> GetFlowsAsync(InRecordFlowsRequest request, CancellationToken cancellationToken = default)
    {
        // The existence check runs as its own query before paging, so an unknown PurchaseDeepenId
        // raises an error instead of returning an empty page.
        if (!_repository.IsAny(it => it.PurchaseDeepenId == request.PurchaseDeepenId))
        {
            throw Oops.Oh("记录不存在");
        }

        // Select<InRecordFlowsResponse>() lets SqlSugar map InRecord columns onto response
        // properties by matching names; ToPagedListAsync then applies the Page and PageSize
        // carried by the request.
        return await _repository.AsQueryable()
                  .Where(it => it.PurchaseDeepenId == request.PurchaseDeepenId)
                  .Select<InRecordFlowsResponse>()
                  .ToPagedListAsync(request, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// 导出入库流水
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("导出入库流水记录")]
    [ApiDescriptionSettings(Name = "Export")]
    [HttpPost]
    public async Task<FileResult> ExportFlowsAsync(InRecordFlowsRequest request, CancellationToken cancellationToken = default)
    {
        // Reads the first page at the page size ushort.MaxValue (65535) so the export reuses the
        // paged query and gets every flow row in one page, whatever page was asked; rows beyond
        // 65535 for one PurchaseDeepenId are left out of the file.
        request.Page = 1;
        request.PageSize = ushort.MaxValue;
        var datas = await GetFlowsAsync(request, cancellationToken);
        // Only the items of the single page fetched above go into the workbook.
        var ms = datas.ToExcelMemoryStream();
        // The memory stream is handed to FileStreamResult, which writes it to the response and
        // disposes it; it must not be disposed here.
        return new FileStreamResult(ms, MimeTypes.Excel.Normal);
    }

    /// <summary>
    /// 获取入库
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取入库列表")]
    [ApiDescriptionSettings(Name = "getInRecordHold")]
    [HttpGet]
    public async Task<IEnumerable<InRecordVoResponse>> GetInRecordHoldAsync(CancellationToken cancellationToken = default)
    {
        // Reads every InRecord row with no filter and no paging, mapped by property name onto
        // InRecordVoResponse.
        return await _repository.AsQueryable()
            .Select<InRecordVoResponse>().ToListAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// 获取待入库批次统计信息
    /// </summary>
    /// <param name="request">查询请求参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>待入库批次统计信息</returns>
    [DisplayName("获取待入库批次统计信息")]
    [ApiDescriptionSettings(Name = "WaitingInBatchListCountInfo")]
    [HttpPost]
    public async Task<WaitingInBatchStatsResponse> WaitingInBatchStatsAsync(WaitingInBatchStatsRequest request, CancellationToken cancellationToken = default)
    {
        // The same source filter decides below whether purchase order rows join the batch rows
        // before grouping.
        var filter = BuildSourceFilter(request);
        var query = BuildBatchStatsQuery(filter);

        if (filter.ContainsOrder)
        {
            // Order statistics are merged into the query only when the filter's sources include
            // purchase orders, so batch-only requests group batch rows alone.
            query = MergeOrderStatsQuery(query);
        }

        // Grouping runs on the combined query, so batch and order counts land in the same groups
        // before being mapped to the response.
        var groupResult = await ExecuteStatsGroupingAsync(query, cancellationToken).ConfigureAwait(false);

        return MapToStatsResponse(groupResult);
    }

    /// <summary>
    /// 获取待入库批次分页列表
    /// </summary>
    /// <param name="request">请求参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>待入库批次分页列表</returns>
    [DisplayName("获取待入库批次分页列表")]
    [ApiDescriptionSettings(Name = "WaitingInBatchList")]
    [HttpPost]
    public async Task<IPagedList<WaitingInBatchItemResponse>> WaitingInBatchListAsync(WaitingInBatchRequest request, CancellationToken cancellationToken = default)
    {
        // The list filter controls both the base query and whether order rows are merged in.
        var filter = BuildListFilter(request);
        var query = BuildBaseListQuery(filter, request);
        if (filter.ContainsOrder)
        {
            // Merging happens before paging, so batches and orders share one page sequence and one
            // total count.
            query = await MergeOrderListQueryAsync(query, filter, request, cancellationToken).ConfigureAwait(false);
        }
        // Paging is applied once, on the merged query.
        var pagedResult = await ExecutePagedQueryAsync(query, request, cancellationToken).ConfigureAwait(false);
        // Detail lines are loaded only for the rows of the returned page, which keeps the
        // enrichment bounded by the page size.
        await LoadBatchDetailsAsync(pagedResult, filter, cancellationToken).ConfigureAwait(false);

        return pagedResult;
    }

    /// <summary>
    /// 根据ID获取批次详情
    /// </summary>
    /// <param name="id">批次ID</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>批次详情</returns>
    [DisplayName("待入库批次列表元素详情")]
    [ApiDescriptionSettings(Name = "WaitingInBatchDetailById")]
    [HttpGet]
    public async Task<WaitingInBatchItemResponse> WaitingInBatchDetailById([FromQuery] long id, CancellationToken cancellationToken = default)
    {
        // Stays null when the id matches neither a purchase order nor a purchase batch, and null
        // is then what the endpoint returns.
        WaitingInBatchItemResponse response = null;

        // Resolved per call from the service provider rather than held as fields.
        var _purchaseBatchRepository = _provider.GetRequiredService<ISqlSugarRepository<PurchaseBatch>>();
        var _purchaseOrderRepository = _provider.GetRequiredService<ISqlSugarRepository<PurchaseOrder>>();

        // 先检查是否为物料订单
        if (await _purchaseOrderRepository.IsAnyAsync(it => it.Id == id, cancellationToken))
        {
            // A purchase order is projected into the batch-shaped response. PurchaseBatchId
            // carries the order Id and BatchNo the OrderNo. InSource is fixed to
            // GoodsSource.PurchaseOrder because the order row has no source column of its own.
            response = await _purchaseOrderRepository.AsQueryable()
                .Where(o => o.Id == id)
                .Select(o => new WaitingInBatchItemResponse
                {
                    PurchaseBatchId = o.Id,
                    BatchNo = o.OrderNo,
                    AllPassNum = o.AllPassNum,
                    CheckinTotalNum = o.CheckInTotalNum,
                    CheckinState = o.CheckInStatus,
                    InSource = GoodsSource.PurchaseOrder,
                    InState = o.InStatus,
                    InTotalNum = o.InTotalNum,
                    MaterialTotalNum = o.MaterialItemNum,
                    PartPassNum = o.PartPassNum,
                    RefundNum = o.RefundNum,
                    RejectedNum = o.RejectedNum,
                    ReplenishNum = o.ReplenishNum,
                    ShowState = o.ShowStatus,
                    TotalNum = o.TotalNum,
                    CreateTime = o.CreateTime
                })
                .FirstAsync(cancellationToken)
                .ConfigureAwait(false);

            // The bulk loader is reused with a one-element id array, so a single order goes
            // through the same path as a page of orders.
            var orderDetails = await LoadPurchaseOrderDetailsAsync(
                new long[] { id }, cancellationToken)
                .ConfigureAwait(false);

            // The lookup is keyed by MaterialNameListId, and the loop below matches each detail
            // line to it.
            var orderLocationItemsLookup = await LoadLocationItemsAsync(orderDetails, cancellationToken).ConfigureAwait(false);
            // Guards the loop so that a null or empty detail set skips enrichment; the set is
            // still assigned to the response afterwards.
            if (HasVal(orderDetails))
            {
                foreach (var detail in orderDetails)
                {
                    // Lines with no entry in the lookup, or a null lookup, keep their
                    // RecommendInLocationList as loaded.
                    if (orderLocationItemsLookup != null &&
                                       orderLocationItemsLookup.TryGetValue(detail.MaterialNameListId, out var countOrderInfo))
                    {
                        detail.RecommendInLocationList = countOrderInfo;
                    }

                    // Awaited one line at a time, so each detail line costs its own round trip.
                    await SetPreviewCheckInRecordAsync(detail, cancellationToken).ConfigureAwait(false);
                }
            }

            // Assigned even when no detail lines were found.
            response.Detail = orderDetails;
        }
        // 检查是否为采购批次
        else if (await _purchaseBatchRepository.IsAnyAsync(it => it.Id == id, cancellationToken))
        {
            // Batch rows already have their own InSource, so it is copied rather than fixed.
            response = await _purchaseBatchRepository.AsQueryable()
                .Where(pb => pb.Id == id)
                .Select(pb => new WaitingInBatchItemResponse
                {
                    PurchaseBatchId = pb.Id,
                    BatchNo = pb.BatchNo,
                    AllPassNum = pb.AllPassNum,
                    CheckinTotalNum = pb.CheckinTotalNum,
                    CheckinState = pb.CheckinState,
                    InSource = pb.InSource,
                    InState = pb.InState,
                    InTotalNum = pb.InTotalNum,
                    MaterialTotalNum = pb.MaterialTotalNum,
                    PartPassNum = pb.PartPassNum,
                    RefundNum = pb.RefundNum,
                    RejectedNum = pb.RejectedNum,
                    ReplenishNum = pb.ReplenishNum,
                    ShowState = pb.ShowState,
                    TotalNum = pb.TotalNum,
                    CreateTime = pb.CreateTime
                })
                .FirstAsync(cancellationToken)
                .ConfigureAwait(false);

            // Same single-id reuse of the bulk loader as in the order branch.
            var purchaseBatchDetails = await LoadPurchaseBatchDetailsAsync(
                new long[] { id }, cancellationToken)
                .ConfigureAwait(false);

            // Recommended locations are matched to batch detail lines by MaterialNameListId.
            var batchLocationItemsLookup = await LoadLocationItemsAsync(purchaseBatchDetails, cancellationToken).ConfigureAwait(false);
            if (HasVal(purchaseBatchDetails))
            {
                foreach (var detail in purchaseBatchDetails)
                {
                    // Lines without a lookup entry keep their current recommended locations.
                    if (batchLocationItemsLookup != null &&
                                       batchLocationItemsLookup.TryGetValue(detail.MaterialNameListId, out var locationItems))
                    {
                        detail.RecommendInLocationList = locationItems;
                    }
                    // The preview check-in record is set per line after the location list, one
                    // awaited call per line.
                    await SetPreviewCheckInRecordAsync(detail, cancellationToken).ConfigureAwait(false);
                }
            }

            // Batch detail lines replace the Detail of the projected response.
            response.Detail = purchaseBatchDetails;
        }

        // 返回结果
        return response;
    }

    #region Section

    /// <summary>
    /// 根据物料ID获取含当前物料的待验收的采购订单列表
    /// </summary>
    /// <param name="request">包含物料ID的请求参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>采购订单列表</returns>
    [DisplayName("根据物料ID获取含当前物料的待验收的采购订单列表")]
    [ApiDescriptionSettings(Name = "WaitingCheckInByMaterial")]
    [HttpPost]
    public async Task<IPagedList<WaitingInBatchItem>> WaitingCheckInByMaterialAsync(WaitingCheckInMaterialRequest request, CancellationToken cancellationToken = default)
    {
        // Reuses the same source-filter builder as the stats endpoint, here fed with a
        // material-based request.
        var filter = BuildSourceFilter(request);
        var query = BuildPurchaseOrderItemListQuery(filter, request);
        // Paged with the shared executor, so Page and PageSize come from the request.
        return await ExecutePagedQueryAsync(query, request, cancellationToken);
    }

    #endregion Section

    /// <summary>
    /// 获取待入库批次-验收明细列表
    /// </summary>
    /// <param name="id">批次ID</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>待入库批次-验收明细列表</returns>
    [DisplayName("获取待入库批次-验收明细列表")]
    [ApiDescriptionSettings(Name = "WaitingInBatchCheckInDetailById")]
    [HttpGet]
    public async Task<IEnumerable<WaitingInBatchCheckInResponse>> WaitingInBatchCheckInDetailByIdAsync([FromQuery] long id, CancellationToken cancellationToken = default)
    {
        // 获取验收明细列表
        return await _repository.AsQueryable()
            .Where(f => f.PurchaseBatchId == id)
            .Select<WaitingInBatchCheckInResponse>()
            .ToListAsync(cancellationToken)
            .ConfigureAwait(false);
    }


    /// <summary>
    /// 配送-验收
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [UnitOfWork]
    [DisplayName("批量新增入库验收记录")]
    [ApiDescriptionSettings(Name = "WaitingCheckAndAcceptNum")]
    [HttpPost]
    public async Task<bool> WaitingCheckAndAcceptNumAsync(CheckinRecordAddBatchRequest request, CancellationToken cancellationToken = default)
    {
        // A null request fails here before any validation or repository access.
        ArgumentNullException.ThrowIfNull(request, nameof(request));

        // 批次验证
        if (request.Items == null || !request.Items.Any())
        {
            // Every check below runs over the whole item list before any repository is touched, so
            // a request with one bad item writes nothing.
            throw Oops.Oh(ErrorCode.错误的请求);
        }

        // 物料验证 - 所有项目都需要验证物料
        if (request.Items.Any(f => f.MaterialNameListId <= 0))
        {
            // Each item must name a material; a MaterialNameListId of zero or below rejects the
            // whole request.
            throw Oops.Oh(L.Get("Material_Required", "物料信息必填"));
        }

        // 数量验证
        if (request.Items.Count(it => it.DeliveryNum <= 0) > 0)
        {
            // DeliveryNum must be positive. For example, an item with DeliveryNum 0 is rejected.
            throw Oops.Oh(L.Get("Required_DeliveryNum", "配送数量必须大于零"));
        }
        if (request.Items.Count(it => it.PassNum < 0) > 0)
        {
            // PassNum may be zero, for a delivery where nothing passed, but not negative.
            throw Oops.Oh(L.Get("Required_PassNum", "合格数量必须大于或等于零"));
        }

        // 仓库位置验证
        if (request.Items.Where(it => !Constant.IsValidLocationDesc(it.LocationDesc)).Count() > 0)
        {
            // Every LocationDesc must pass Constant.IsValidLocationDesc; one invalid entry rejects
            // the request.
            throw Oops.Oh(L.Get("LocationDesc_Error", "存在不合格的存放地数据"));
        }

        // These repositories are passed down to each helper so that every item uses the same
        // instances.
        var checkinRecordRepository = _provider.GetRequiredService<ISqlSugarRepository<CheckinRecord>>();
        var deepenRepository = _provider.GetRequiredService<ISqlSugarRepository<PurchaseDeepen>>();
        var orderDetailRepository = _provider.GetRequiredService<ISqlSugarRepository<PurchaseOrderDetail>>();
        var purchaseBatchRepository = _provider.GetRequiredService<ISqlSugarRepository<PurchaseBatch>>();
        // Caches keyed by PurchaseDeepenId hold a flag and a numeric value per deepen, plus the
        // loaded PurchaseDeepen objects. They are shared across all items, so two items with the
        // same deepen id see the same cached state.
        var purchaseDeepenCache = new Dictionary<long, (bool IsDta, decimal NumericValue)>();
        var purchaseDeepenObjects = new Dictionary<long, PurchaseDeepen>();
        var purchaseBatchCache = new Dictionary<long, PurchaseBatch>();

        // Null and non-positive ids are dropped and duplicates removed, so each deepen is
        // preloaded once. For example, items with ids 5, 5, null and 7 preload ids 5 and 7.
        var uniqueDeepenIds = request.Items
            .Where(x => x.PurchaseDeepenId.HasValue && x.PurchaseDeepenId.Value > 0)
            .Select(x => x.PurchaseDeepenId!.Value)
            .Distinct()
            .ToList();

        // Fills both deepen dictionaries before the item loop, which then reads them instead of
        // querying per item.
        await PreloadPurchaseDeepenCacheAsync(uniqueDeepenIds, request.InSource, orderDetailRepository,
            deepenRepository, purchaseDeepenCache, purchaseDeepenObjects, cancellationToken)
            .ConfigureAwait(false);

        // 处理每个验收项目
        foreach (var item in request.Items)
        {
            // Each item is wrapped on its own, so an exception is logged and turned into a false
            // result that also stops the remaining items.
            try
            {
                // 构造入库记录
                var checkinRecord = CreateCheckinRecord(request, item);

                // GetValueOrDefault yields 0 when the item or the request carries no id; the isDta
                // branch below may replace that 0.
                long purchaseDeepenId = item.PurchaseDeepenId.GetValueOrDefault();
                long purchaseBatchId = request.PurchaseBatchId.GetValueOrDefault();

                // 验证和保存 - 区分物料流程和工装流程
                var (success, isDta, purchaseBatch, purchaseDeepen) = await ProcessCheckinLogicAsync(
                     checkinRecord, purchaseDeepenId, purchaseBatchId, request.InSource,
                     checkinRecordRepository, deepenRepository, orderDetailRepository, purchaseBatchRepository,
                     purchaseDeepenCache, purchaseDeepenObjects, purchaseBatchCache, cancellationToken)
                    .ConfigureAwait(false);

                // Processing stops at the first failing item, and items handled earlier in the
                // loop have already been written.
                if (!success) return false;

                // In the isDta flow a result with neither a batch nor a deepen cannot be recorded,
                // so the request fails.
                if (isDta && purchaseBatch == null && purchaseDeepen == null)
                    return false;

                // Ids missing from the request (0 or below) are taken from the entities that the
                // check-in logic found or created; ids that were supplied are kept.
                if (isDta)
                {
                    if (purchaseBatchId <= 0 && purchaseBatch != null)
                        purchaseBatchId = purchaseBatch.Id;

                    if (purchaseDeepenId <= 0 && purchaseDeepen != null)
                        purchaseDeepenId = purchaseDeepen.Id;
                }

                // 新增入库记录
                if (!await AddInRecordAsync(request, item, purchaseDeepenId, purchaseBatchId, isDta,
                    purchaseBatch, purchaseDeepen, deepenRepository, orderDetailRepository,
                        cancellationToken).ConfigureAwait(false))
                    return false;

                // 更新统计信息 - 传入补货数和退货数
                if (!await UpdatePurchaseDeepenStaticsAsync(request.InSource, purchaseDeepenId,
                    checkinRecord.CanRefund, checkinRecord.CanReplenish, cancellationToken).ConfigureAwait(false))
                    return false;
            }
            catch (Exception ex)
            {
                // Logs the deepen id as sent in the request, not any id filled in by the isDta
                // branch.
                _logger.LogError(ex, "处理入库验收项目失败，PurchaseDeepenId: {PurchaseDeepenId}", item.PurchaseDeepenId);
                return false;
            }
        }

        // Reached only when every item was checked in, recorded and counted without a false
        // result.
        return true;
    }

    /// <summary>
    /// 拒绝入库
    /// </summary>
    /// <param name="id">物料订单详情明细ID或工装计划线ID</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>是否成功</returns>
    [UnitOfWork]
    [DisplayName("拒绝入库")]
    [ApiDescriptionSettings(Name = "RejectIn")]
    [HttpGet]
    public async Task<bool> RejectInAsync([FromQuery] long id, CancellationToken cancellationToken = default)
    {
        // 参数验证
        if (id <= 0)
        {
            // Non-positive ids are rejected before any table lookup.
            throw Oops.Oh(ErrorCode.ID参数验证失败);
        }

        // Resolved per call; the check-in repository is passed to both reject paths.
        var orderDetailRepository = _provider.GetRequiredService<ISqlSugarRepository<PurchaseOrderDetail>>();
        var deepenRepository = _provider.GetRequiredService<ISqlSugarRepository<PurchaseDeepen>>();
        var purchaseBatchRepository = _provider.GetRequiredService<ISqlSugarRepository<PurchaseBatch>>();
        var checkinRepository = _provider.GetRequiredService<ISqlSugarRepository<CheckinRecord>>();

        // 检查是否为物料订单详情
        if (await orderDetailRepository.IsAnyAsync(it => it.Id == id, cancellationToken).ConfigureAwait(false))
        {
            // Order detail is tried first, so an id present in both tables is handled as an order
            // detail line.
            return await RejectInboundAsync(id, orderDetailRepository, checkinRepository,
                cancellationToken).ConfigureAwait(false);
        }

        // 检查是否为工装计划线
        if (await deepenRepository.IsAnyAsync(it => it.Id == id, cancellationToken).ConfigureAwait(false))
        {
            // The tooling plan-line (deepen) path uses RejectInbound, a different helper from the
            // order detail path above.
            return await RejectInbound(id, deepenRepository, checkinRepository,
                 cancellationToken).ConfigureAwait(false);
        }

        // 如果都找不到
        _logger.LogWarning("拒绝入库操作失败，未找到ID为 {Id} 的记录", id);
        // Reached only when the id is in neither table; the warning is logged before the error is
        // raised.
        throw Oops.Oh(ErrorCode.资源不存在);
    }

    /// <summary>
    /// 终止补货
    /// </summary>
    /// <param name="id">ID</param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [UnitOfWork]
    [DisplayName("终止补货")]
    [ApiDescriptionSettings(Name = "StopReplenish")]
    [HttpGet]
    public async Task<bool> StopReplenishAsync([FromQuery] long id, CancellationToken cancellationToken = default)
    {
        // 参数验证
        if (id <= 0)
        {
            // Same id guard as RejectInAsync.
            throw Oops.Oh(ErrorCode.ID参数验证失败);
        }

        // Only two tables are consulted; batches are not part of stopping replenishment.
        var orderDetailRepository = _provider.GetRequiredService<ISqlSugarRepository<PurchaseOrderDetail>>();
        var deepenRepository = _provider.GetRequiredService<ISqlSugarRepository<PurchaseDeepen>>();

        // 检查是否为物料订单详情
        if (await orderDetailRepository.IsAnyAsync(it => it.Id == id, cancellationToken).ConfigureAwait(false))
        {
            // Order detail takes precedence when the id exists in both tables.
            return await StopReplenishOrderDetailAsync(id, orderDetailRepository, cancellationToken)
                .ConfigureAwait(false);
        }

        // 检查是否为工装计划线
        if (await deepenRepository.IsAnyAsync(it => it.Id == id, cancellationToken).ConfigureAwait(false))
        {
            // Falls back to the deepen line when no order detail has this id.
            return await StopReplenishPurchaseDeepenAsync(id, deepenRepository, cancellationToken)
                .ConfigureAwait(false);
        }

        // 如果都找不到
        _logger.LogWarning("终止补货操作失败，未找到ID为 {Id} 的记录", id);
        // An unmatched id raises an error instead of returning false.
        throw Oops.Oh(ErrorCode.资源不存在);
    }

    /// <summary>
    /// 根据待入验收批次ID删除
    /// </summary>
    /// <param name="id">数据id</param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("待入库批次明细-删除")]
    [ApiDescriptionSettings(Name = "DeleteBatchDetailById")]
    [HttpGet]
    [UnitOfWork]
    public async Task<bool> DeleteBatchDetailByIdAsync([FromQuery] long id, CancellationToken cancellationToken = default)
    {
        // Only the order detail table is searched; the variable named purchaseDeepen holds a
        // PurchaseOrderDetail.
        var purchaseOrderDetailRepository = _provider.GetRequiredService<ISqlSugarRepository<PurchaseOrderDetail>>();
        // 先尝试从采购订单详情中获取
        var purchaseDeepen = await purchaseOrderDetailRepository.GetFirstAsync(t => t.Id == id, cancellationToken).ConfigureAwait(false);

        if (purchaseDeepen != null)
        {
            // 如果采购订单详情存在，则将删除状态设置为已删除
            purchaseDeepen.SoftDeleteStatus = PurchaseSoftDeleteStatus.Deleted;
            // Deletion is a soft delete: the row stays and only SoftDeleteStatus changes. The
            // result of the update is returned.
            return await purchaseOrderDetailRepository.UpdateAsync(purchaseDeepen, cancellationToken)
                .ConfigureAwait(false);
        }

        // An id with no order detail returns false rather than raising an error, unlike
        // RejectInAsync and StopReplenishAsync.
        return false;
    }
}
