/*
 * Exposes the purchase deepening workflow over PurchaseDeepen records as API endpoints: it lists
 * requisitions and plan items with deepening data attached, records the real price and provider on
 * records in status 已下单, withdraws that again, and builds a draft of unordered items for one
 * provider. Queries go through the SqlSugar repository and its shared Context. Other services and
 * extra repositories are resolved from the service provider at call time: requisition, plan,
 * provider material, project client. GetUnorderedProcurementDeepeningAsync runs four steps in
 * order: provider lookup, an item query with workarea enrichment, merging by material and unit
 * price, and response building. The system region holds generic paging, get, upsert and delete,
 * plus a sync handler that reports success through MessageCenter.
 */
using System;
using Furion;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RenneVik.Attributes;
using RenneVik.CAP;
using RenneVik.Client;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.IdGenerator;
using RenneVik.Request;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Generic;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <inheritdoc cref="IPurchaseDeepenService" />
[Description("申领后生成的采购深化记录服务类")]
[DisplayName("申领后生成的采购深化记录服务类")]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
public class PurchaseDeepenService : BaseService, IPurchaseDeepenService
{
    /// <summary>
    /// 服务提供器
    /// </summary>
    private readonly IServiceProvider _provider;

    /// <summary>
    /// 仓储接口
    /// </summary>
    private readonly ISqlSugarRepository<PurchaseDeepen> _repository;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="provider">服务提供器</param>
    /// <param name="repository">仓储接口</param>
    public PurchaseDeepenService(IServiceProvider provider,
        ISqlSugarRepository<PurchaseDeepen> repository) : base(provider)
    {
        // The provider is kept so that collaborating services and other repositories can be
        // resolved inside each method rather than injected up front.
        _provider = provider;
        _repository = repository;
    }

    #region 扩展服务

    /// <summary>
    /// 获取采购需求分页列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取采购需求分页列表")]
    [ApiDescriptionSettings(Name = "GetRequisitions")]
    [HttpPost]
    public async Task<IPagedList<PurchaseRequisitionItemResponse>> GetRequisitionsAsync(PurchaseRequisitionRequest request, CancellationToken cancellationToken = default)
    {
        // Querying and paging are handed to the requisition service; this method only decorates
        // the returned rows.
        var pageResult = await _provider.GetService<IPurchaseRequisitionService>()
            .GetListAsync(request, cancellationToken);
        // An empty or null page is replaced by a new empty PagedList, so callers never receive
        // null.
        if (pageResult == null || !pageResult.Any()) return new PagedList<PurchaseRequisitionItemResponse>();
        // Row numbers and deepening data are written onto the entries of this list, which is built
        // from pageResult. Numbering restarts at 1 on every page, so a second page of ten rows is
        // numbered 1 to 10 again.
        var list = pageResult.ToList();
        if (list.Any())
        {
            for (var i = 0; i < list.Count; i++)
            {
                list[i].Sequence = i + 1;
            }

            // Fills PickUser, PickTime and Status from PurchaseDeepen rows matched by ApplyId,
            // using one query for the whole page.
            await SetPickUserAsync(list, cancellationToken).ConfigureAwait(false);
        }

        return pageResult;
    }

    /// <summary>
    /// 获取采购计划项分页列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取采购计划项分页列表")]
    [ApiDescriptionSettings(Name = "GetPlanItemList")]
    [HttpPost]
    public async Task<IPagedList<PurchasePlanItemsResponse>> GetPlanItemListAsync(PurchasePlanItemsRequest request,
        CancellationToken cancellationToken = default)
    {
        // Same decoration as GetRequisitionsAsync, applied to plan item rows that come from the
        // plan service.
        var pageResult = await _provider.GetService<IPurchasePlanService>()
            .GetItemListAsync(request, cancellationToken);
        if (pageResult == null || !pageResult.Any()) return new PagedList<PurchasePlanItemsResponse>();
        var list = pageResult.ToList();
        if (list.Any())
        {
            for (var i = 0; i < list.Count; i++)
            {
                list[i].Sequence = i + 1;
            }

            await SetPickUserAsync(list, cancellationToken).ConfigureAwait(false);
        }

        return pageResult;
    }

    /// <summary>
    /// 采购需求深化
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [UnitOfWork]
    [DisplayName("采购需求深化")]
    [ApiDescriptionSettings(Name = "Deepen")]
    [HttpPost]
    public async Task<bool> DeepenAsync(PurchaseDeepenRequest request, CancellationToken cancellationToken = default)
    {
        var result = false;

        var item = await _repository.GetByIdAsync(request.Id, cancellationToken).ConfigureAwait(false);
        // A missing record throws D5000 before the status is examined.
        if (item == null || item.Id <= 0)
            throw Oops.Oh(ErrorCode.D5000);

        // Only records already in status 已下单 may be deepened; any other status throws D1123 before
        // anything is written.
        if (item.Status == PurchaseRequisitionStatus.已下单)
        {
            item.RealSinglePrice = request.RealSinglePrice;
            item.ProviderId = request.ProviderId;

            // Without a current user, the deepener is stored as id 0 with an empty name.
            item.DeepenUserId = User?.UserId ?? 0;
            item.DeepenUserName = User?.RealName ?? string.Empty;
            item.DeepenTime = DateTime.Now;

            result = await _repository.UpdateAsync(item, cancellationToken).ConfigureAwait(false);
            // The sample image goes to the provider material only when four things hold: the
            // record update succeeded, the record has a material, the request has a provider, and
            // the request carries an image. The combined flag is false if either write fails.
            if (result && item.MaterialNameListId > 0 && request.ProviderId > 0 &&
                request.SampleImage.HasVal())
            {
                //更新样板图
                var providerMaterialService = _provider.GetService<IProviderMaterialService>();
                result &= await providerMaterialService.SetAsync(new SetProviderMaterialRequest
                {
                    MaterialId = item.MaterialNameListId,
                    ProviderId = request.ProviderId,
                    SampleImage = request.SampleImage.Trim()
                }, cancellationToken).ConfigureAwait(false);
            }
        }
        else
        {
            throw Oops.Oh(ErrorCode.D1123);
        }

        return result;
    }

    /// <summary>
    /// 采购需求批量深化
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [UnitOfWork]
    [DisplayName("采购需求批量深化")]
    [ApiDescriptionSettings(Name = "BatchDeepen")]
    [HttpPost]
    public async Task<bool> BatchDeepenAsync(IEnumerable<PurchaseDeepenRequest> request, CancellationToken cancellationToken = default)
    {
        // A null or empty batch returns false without touching the database.
        if (request == null || !request.Any()) return default;

        // Ids of zero or below are dropped, so such request entries never match a record.
        var ids = request.Where(it => it.Id > 0).Select(it => it.Id).ToList();
        var list = await _repository.Context.Queryable<PurchaseDeepen>()
            .Where(it => ids.Contains(it.Id)).ToListAsync(cancellationToken).ConfigureAwait(false);

        // One timestamp is shared by every record in the batch.
        var now = DateTime.Now;
        var providerMaterials = new List<ProviderMaterial>();
        foreach (var item in list)
        {
            // If the request repeats an id, only its first entry is applied.
            var pm = request.FirstOrDefault(pd => pd.Id == item.Id);
            if (pm == null) continue;
            // Records in other statuses keep their fields unchanged but stay in list. They are
            // still passed to UpdateRangeAsync and can still queue a sample image below.
            if (item.Status == PurchaseRequisitionStatus.已下单)
            {
                item.RealSinglePrice = pm.RealSinglePrice;
                item.ProviderId = pm.ProviderId;

                item.DeepenUserId = User?.UserId ?? 0;
                item.DeepenUserName = User?.RealName ?? string.Empty;
                item.DeepenTime = now;
            }

            // Images are queued as given, without the trimming the single-record path applies, and
            // all of them are sent in one SetRangeAsync call.
            if (pm.SampleImage.HasVal() && item.MaterialNameListId > 0 &&
                pm.ProviderId > 0)
            {
                providerMaterials.Add(new ProviderMaterial
                {
                    MaterialId = item.MaterialNameListId,
                    ProviderId = pm.ProviderId,
                    SampleImage = pm.SampleImage
                });
            }
        }

        // When no requested id matched a record, the short-circuit skips the update and the result
        // is false.
        var result = list.Any() && await _repository.UpdateRangeAsync(list, cancellationToken).ConfigureAwait(false);
        if (providerMaterials.Any())
        {
            //更新样板图
            var providerMaterialService = _provider.GetService<IProviderMaterialService>();
            result &= await providerMaterialService.SetRangeAsync(providerMaterials, cancellationToken).ConfigureAwait(false);
        }

        return result;
    }

    /// <summary>
    /// 获取深化采购需求分页列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取深化采购需求分页列表")]
    [ApiDescriptionSettings(Name = "GetDeepens")]
    [HttpPost]
    public async Task<IPagedList<PurchaseDeepenListItemResponse>> GetDeepenAsync(PurchaseDeepenListItemRequest request,
        CancellationToken cancellationToken = default)
    {
        // The listing always starts from status 已下单. Each optional filter is added only for a
        // positive id, so null or 0 means no filter.
        var sqlQueryable = _repository.Context.Queryable<PurchaseDeepen>()
            .Where(it => it.Status == PurchaseRequisitionStatus.已下单);

        if (request.ProviderId.HasValue && request.ProviderId.Value > 0)
        {
            sqlQueryable = sqlQueryable.Where(it => it.ProviderId == request.ProviderId.Value);
        }

        if (request.DeepenUserId.HasValue && request.DeepenUserId.Value > 0)
        {
            sqlQueryable = sqlQueryable.Where(it => it.DeepenUserId == request.DeepenUserId.Value);
        }

        // Select<T>() maps columns onto same-named response properties before paging.
        return await sqlQueryable.Select<PurchaseDeepenListItemResponse>()
            .ToPagedListAsync(request, cancellationToken);
    }

    /// <summary>
    /// 获取当前用户的深化采购需求分页列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取当前用户的深化采购需求分页列表")]
    [ApiDescriptionSettings(Name = "MyDeepens")]
    [HttpPost]
    public async Task<IPagedList<PurchaseDeepenListItemResponse>> GetMyDeepenAsync(PurchaseDeepenListItemRequest request,
        CancellationToken cancellationToken = default)
    {
        // Any DeepenUserId the caller supplied is overwritten. With no current user it becomes 0,
        // and GetDeepenAsync then applies no user filter.
        request.DeepenUserId = User?.UserId ?? 0;
        return await GetDeepenAsync(request, cancellationToken);
    }

    /// <summary>
    /// 撤回采购需求深化
    /// </summary>
    /// <param name="id"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("撤回采购需求深化")]
    [ApiDescriptionSettings(Name = "WithdrawDeepen")]
    [HttpPost]
    public async Task<bool> WithdrawDeepenAsync(long id, CancellationToken cancellationToken = default)
    {
        var result = false;

        var item = await _repository.GetByIdAsync(id, cancellationToken).ConfigureAwait(false);
        // A missing record throws D5000.
        if (item == null || item.Id <= 0)
            throw Oops.Oh(ErrorCode.D5000);

        // Withdrawal is refused with D6024 while a purchase order exists with the same provider
        // and order number; records without a provider skip this check.
        if (item.ProviderId > 0)
        {
            if (await _repository.Context.Queryable<PurchaseOrder>().AnyAsync(it =>
                    it.ProviderId == item.ProviderId &&
                    it.OrderNo == item.OrderNo, cancellationToken).ConfigureAwait(false))
            {
                //该供应商下存在未完成的采购单
                throw Oops.Oh(ErrorCode.D6024);
            }
        }

        // Only price, provider and order number are cleared; the deepener fields and the status
        // keep their values.
        item.RealSinglePrice = 0;
        item.ProviderId = 0;
        item.OrderNo = string.Empty;

        result = await _repository.UpdateAsync(item, cancellationToken).ConfigureAwait(false);

        return result;
    }

    /// <inheritdoc />
    [DisplayName("获取未下单采购需求详情")]
    [ApiDescriptionSettings(Name = "GetUnordered")]
    [HttpGet]
    public async Task<UnorderedProcurementDeepeningResponse> GetUnorderedProcurementDeepeningAsync([FromQuery] long providerId = 0,
        CancellationToken cancellationToken = default)
    {
        // The draft is dated today, expected tomorrow and expires two months on. AddMonths clamps
        // to the month end, so the 31st lands on the 30th when the target month has 30 days.
        var today = DateTime.Today;
        var tomorrow = today.AddDays(1);
        var twoMonthsLater = today.AddMonths(2);

        var purchaseOrderRepository = _provider.GetRequiredService<ISqlSugarRepository<PurchaseOrder>>();
        // The provider must exist under the exact id and must have at least one unordered item;
        // missing either one throws D5000.
        var provider = await GetFirstUnorderedProviderAsync(providerId, cancellationToken).ConfigureAwait(false);
        if (provider == null)
        {
            throw Oops.Oh(ErrorCode.D5000);
        }

        var unorderedItems = await GetUnorderedItemsByProviderAsync(provider.Id, cancellationToken)
            .ConfigureAwait(false);
        if (unorderedItems == null || !unorderedItems.Any())
        {
            throw Oops.Oh(ErrorCode.D5000);
        }

        var mergeItems = MergePurchaseItems(unorderedItems);
        // latestOrder is the most recently created purchase order of any provider, not filtered to
        // this one. It supplies order number, client, address and project data; if the query
        // yields null, BuildResponseAsync falls back to empty values.
        var latestOrder = await purchaseOrderRepository
            .AsQueryable()
            .OrderByDescending(o => o.CreateTime)
            .FirstAsync(cancellationToken).ConfigureAwait(false);

        return await BuildResponseAsync(provider, mergeItems, latestOrder
            , today, tomorrow, twoMonthsLater, cancellationToken).ConfigureAwait(false);
    }

    #region 其他

    /// <inheritdoc />
    [DisplayName("重新发起后修改物料的信息")]
    [ApiDescriptionSettings(Name = "SetReDeepen")]
    [HttpPost]
    public async Task<bool> SetReDeepenAsync(ReDeepenUpdateItemRequest request, CancellationToken cancellationToken = default)
    {
        // The request must be present and have a positive id, otherwise D1000; a missing record
        // gives D5000.
        if (!request.HasVal() || request.Id <= 0)
            throw Oops.Oh(ErrorCode.D1000);
        var model = await _repository.GetByIdAsync(request.Id, cancellationToken)
            .ConfigureAwait(false);
        if (!model.HasVal())
        {
            throw Oops.Oh(ErrorCode.D5000);
        }

        // Each nullable request field left null keeps the stored value, and an empty OrderNo keeps
        // the stored number.
        model.RealPurchaseNum = request.RealPurchaseNum ?? model.RealPurchaseNum;
        model.AuditPurchaseNum = request.AuditPurchaseNum ?? model.AuditPurchaseNum;
        // The estimated total is recomputed only when a new single price arrives, and it uses
        // RealPurchaseNum after the assignment above: quantity 4 and price 2.5 give 10. Changing
        // only the quantity leaves the old total.
        if (request.EstimatedSinglePrice.HasValue)
        {
            model.EstimatedSinglePrice = request.EstimatedSinglePrice.Value;
            model.EstimatedTotalPrice =
                model.RealPurchaseNum * request.EstimatedSinglePrice.Value;
        }

        model.PlanArrive = request.PlanArrive ?? model.PlanArrive;
        model.RealSinglePrice = request.RealSinglePrice ?? model.RealSinglePrice;
        model.ProviderId = request.ProviderId ?? model.ProviderId;
        model.OrderNo = request.OrderNo.IsEmpty() ? model.OrderNo : request.OrderNo;

        // Only the eight listed columns are written, so other fields of the loaded model are not
        // sent. Success means at least one row changed.
        var result = await _repository.AsUpdateable(model)
            .UpdateColumns(it => new
            {
                it.RealPurchaseNum,
                it.AuditPurchaseNum,
                it.EstimatedSinglePrice,
                it.EstimatedTotalPrice,

                it.PlanArrive,
                it.RealSinglePrice,
                it.ProviderId,
                it.OrderNo
            }).ExecuteCommandAsync(cancellationToken).ConfigureAwait(false);

        return result > 0;
    }
    #endregion


    /// <summary>
    /// 获取未下单采购的供应商
    /// </summary>
    /// <param name="providerId"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<Provider?> GetFirstUnorderedProviderAsync(long providerId,
        CancellationToken cancellationToken = default)
    {
        var providerRepo = _provider.GetRequiredService<ISqlSugarRepository<Provider>>();

        // The lookup is by exact id only; the caller turns a null result into D5000.
        return await providerRepo.AsQueryable()
            .Where(it => it.Id == providerId)
            .FirstAsync(cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// 根据供应商Id获取未下单采购项集合
    /// </summary>
    /// <param name="providerId"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<List<SimplePurchaseOrderItem>> GetUnorderedItemsByProviderAsync(long providerId,
        CancellationToken cancellationToken = default)
    {
        // A second repository is resolved only to supply GetExpressionOr, which is then applied to
        // the joined query.
        var purchaseDeepenRepository = _provider.GetRequiredService<ISqlSugarRepository<PurchaseDeepen>>();

        // An inner join pairs each deepen record with order items of the same DeepId and material.
        // Both sides must belong to the requested provider and the deepen record must be in status
        // 已下单. Quantities and prices come from the order item, while DeepId in the result holds
        // the deepen record's Id.
        var sqlData = _repository.Context.Queryable<PurchaseDeepen, PurchaseOrderItems>((sdl, soi) =>
                sdl.DeepId == soi.DeepId &&
                sdl.MaterialNameListId == soi.MaterialNameListId &&
                soi.ProviderId == providerId &&
                sdl.ProviderId == providerId &&
                sdl.Status == PurchaseRequisitionStatus.已下单)
            .Where(purchaseDeepenRepository.GetExpressionOr())
            .Select((sdl, soi) => new SimplePurchaseOrderItem
            {
                DeepId = sdl.Id,
                OrderDetailId = soi.Id,
                MaterialId = soi.MaterialNameListId,
                MaterialCode = soi.MaterialCoding,
                MaterialName = soi.MaterialName,
                MaterialTypeId = soi.MaterialTypeId,
                MaterialTypeName = soi.MaterialTypeName,
                UnitName = soi.Company,
                PhotoUrl = soi.SampleImage,
                Size = soi.Size,
                PurchaseNum = soi.ActualAuditPurchaseNum,
                PurchaseUnitPrice = soi.SingleUnitPrice,
                PurchaseTotalPrice = soi.ActualGrossPrice,
                CreateTime = soi.CreateTime.GetValueOrDefault()
            });

        // Rows are enriched in batches, and each item costs up to two extra queries: first
        // WorkareaMaterialApply looked up by the item's DeepId, then the workarea joined with its
        // site.
        return await sqlData
            .BatchDataBindActionAsync(async (items, context, _) =>
            {
                foreach (var item in items)
                {
                    var station = await _repository.Context.Queryable<WorkareaMaterialApply>()
                        .Where(it => it.Id == item.DeepId)
                        .FirstAsync(context).ConfigureAwait(false);
                    // Items with no matching apply record or workarea keep empty workarea and site
                    // fields.
                    if (!station.HasVal()) continue;

                    var workarea = await _repository.Context.Queryable<Workarea, Site>((w, s) => w.SiteId == s.Id)
                        .Where((w, s) => station.WorkareaId == w.Id)
                        .Select((w, s) => new
                        {
                            w.Id,
                            WorkareaName = (w.Name + "").Trim(),
                            w.SiteId,
                            SiteName = (s.Name + "").Trim()
                        }).FirstAsync(context);
                    if (workarea != null)
                    {
                        item.WorkareaId = workarea.Id;
                        item.WorkareaName = workarea.WorkareaName;
                        item.SiteId = workarea.SiteId;
                        item.SiteName = workarea.SiteName;
                    }
                }

                // The bind action returns true for every batch.
                return true;
            }, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// 合并采购需求（相同物料ID相同单价合并数量）
    /// </summary>
    /// <param name="items"></param>
    /// <returns></returns>
    private List<PurchaseOrderMergeItem> MergePurchaseItems(IEnumerable<SimplePurchaseOrderItem> items)
    {
        // Rows with the same material and the same unit price form one line; the same material at
        // another price stays separate. For example, material 7 at 2.0 with quantities 3 and 5,
        // plus material 7 at 2.5 with quantity 1, yields one line of 8 at 2.0 and one line of 1 at
        // 2.5.
        var grouped = items.GroupBy(it => new
            {
                it.MaterialId, it.PurchaseUnitPrice
            })
            .ToList();

        var result = new List<PurchaseOrderMergeItem>(grouped.Count);
        var sequence = 1;

        // Groups are ordered by their newest CreateTime, descending, so the most recently created
        // demand gets Sequence 1.
        foreach (var g in grouped.OrderByDescending(g => g.Max(i => i.CreateTime)))
        {
            // Descriptive fields are taken from the group's first row in query order.
            var first = g.First();

            // Line totals are sums of the rows' own totals, not quantity times unit price. DeepIds
            // keeps every merged deepen record id so the line can be traced back.
            result.Add(new PurchaseOrderMergeItem
            {
                Sequence = sequence++,
                MaterialId = g.Key.MaterialId,
                MaterialCode = first.MaterialCode,
                MaterialName = first.MaterialName,
                MaterialTypeId = first.MaterialTypeId,
                MaterialTypeName = first.MaterialTypeName,
                UnitName = first.UnitName,
                PhotoUrl = first.PhotoUrl,
                Size = first.Size,
                PurchaseNum = g.Sum(i => i.PurchaseNum),
                PurchaseUnitPrice = g.Key.PurchaseUnitPrice,
                PurchaseTotalPrice = g.Sum(i => i.PurchaseTotalPrice),
                DeepIds = g.Select(i => i.DeepId).ToArray()
            });
        }

        return result;
    }

    /// <summary>
    /// 构建响应对象
    /// </summary>
    /// <param name="provider"></param>
    /// <param name="mergeItems"></param>
    /// <param name="latestOrder"></param>
    /// <param name="orderDate"></param>
    /// <param name="expectedDate"></param>
    /// <param name="expiryDate"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<UnorderedProcurementDeepeningResponse> BuildResponseAsync(
        Provider provider, List<PurchaseOrderMergeItem> mergeItems, PurchaseOrder latestOrder,
        DateTime orderDate,
        DateTime expectedDate,
        DateTime expiryDate, CancellationToken cancellationToken = default)
    {
        // OrderNo is derived from the latest order's number through ToNew, or is empty when there
        // is none. The header total is the sum of merged line totals. ProjectId falls back from
        // the order to the current user and then to 0.
        return new UnorderedProcurementDeepeningResponse
        {
            OrderNo = latestOrder?.OrderNo?.ToNew() ?? string.Empty,
            TotalPrice = mergeItems.Sum(i => i.PurchaseTotalPrice),

            ProviderId = provider.Id,
            ProviderName = provider.Name?.Trim() ?? string.Empty,
            Contact = provider.ContractPersonName?.Trim() ?? string.Empty,
            Phone = provider.Phone?.Trim() ?? string.Empty,
            ProviderAddress = provider.Address?.Trim() ?? string.Empty,

            ClientName = (latestOrder?.ClientName ?? string.Empty).Trim(),
            ClientAddress = (latestOrder?.ClientAddress ?? string.Empty).Trim(),
            Department = (latestOrder?.Department ?? string.Empty).Trim(),
            Address = (latestOrder?.Address ?? string.Empty).Trim(),
            SiteContact = (latestOrder?.SiteContact ?? string.Empty).Trim(),

            OrderDate = orderDate,
            ExpectedDate = expectedDate,
            ExpiryDate = expiryDate,

            ProjectId = latestOrder?.ProjectId ?? User?.ProjectId ?? 0,
            ProjectName = await ProjectNameAsync(latestOrder, cancellationToken).ConfigureAwait(false),

            Items = mergeItems
        };
    }

    /// <summary>
    /// 工程名称
    /// </summary>
    /// <param name="order"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<string> ProjectNameAsync(PurchaseOrder? order, CancellationToken cancellationToken = default)
    {
        // 优先取采购单上的工程名称
        if (order != null && !string.IsNullOrWhiteSpace(order.ProjectName))
        {
            // The order's project name wins whenever it is not blank.
            return order.ProjectName.Trim();
        }

        // 兜底取当前用户工程名称
        if (User != null && !string.IsNullOrWhiteSpace(User.ProjectName))
        {
            return User.ProjectName.Trim();
        }

        // GetService returns null when no IProjectClient is registered, and then an empty string
        // is returned. A name from the client is returned as received, untrimmed.
        var project = _provider.GetService<IProjectClient>();
        if (project != null)
        {
            return await project.GetNameAsync(cancellationToken).ConfigureAwait(false);
        }

        // 都没有则返回空
        return string.Empty;
    }


    /// <summary>
    /// 设置深化人信息
    /// </summary>
    /// <param name="items"></param>
    /// <param name="cancellationToken"></param>
    /// <typeparam name="TItem"></typeparam>
    /// <returns></returns>
    private async Task SetPickUserAsync<TItem>(List<TItem> items,
        CancellationToken cancellationToken = default) where TItem : IPurchaseRequisitionItemResponse
    {
        // A null or empty list is left as it is.
        if (items == null || !items.Any()) return;

        // ApplyIds of zero or below are skipped and duplicates removed, so a single IN query
        // serves the whole list; items without a positive ApplyId are left untouched.
        var ids = items.Where(it => it.ApplyId > 0).Select(it => it.ApplyId).Distinct().ToList();
        if (ids.Any())
        {
            var data = await _repository.Context.Queryable<PurchaseDeepen>()
                .Where(it => ids.Contains(it.ApplyId))
                .Select(it => new
                {
                    it.ApplyId,
                    it.DeepenUserName,
                    it.DeepenTime,
                    it.Status
                })
                .ToListAsync(cancellationToken).ConfigureAwait(false);
            foreach (var item in items)
            {
                // If several deepen records share an ApplyId, the first one in the query results
                // wins.
                var pickUp = data.FirstOrDefault(it => it.ApplyId == item.ApplyId);
                if (pickUp == null) continue;

                item.PickUser = pickUp.DeepenUserName;
                // A null DeepenTime becomes DateTime.MinValue.
                item.PickTime = pickUp.DeepenTime.GetValueOrDefault();
                item.Status = pickUp.Status;
            }
        }
    }

    #endregion

    #region 系统服务

    /// <inheritdoc />
    [DisplayName("获取申领后生成的采购深化记录分页列表")]
    [ApiDescriptionSettings(Name = "page")]
    [HttpPost]
    public virtual async Task<IPagedList<PurchaseDeepenItemResponse>> PageAsync(PagePurchaseDeepenRequest request, CancellationToken cancellationToken = default)
    {
        // OrderBuilder applies ordering taken from the request before paging and mapping to the
        // response type.
        return await _repository.AsQueryable().OrderBuilder(request).ToPagedListAsync<PurchaseDeepen, PurchaseDeepenItemResponse>(request, cancellationToken);
    }

    /// <inheritdoc />
    [DisplayName("获取申领后生成的采购深化记录列表")]
    [ApiDescriptionSettings(Name = "list")]
    [HttpPost]
    public virtual async Task<IEnumerable<PurchaseDeepenItemResponse>> GetListAsync(ListPurchaseDeepenRequest? request, CancellationToken cancellationToken = default)
    {
        return await _repository.AsQueryable().Select<PurchaseDeepenItemResponse>().ToListAsync(cancellationToken);
    }

    /// <inheritdoc />
    [ApiDescriptionSettings(Name = "Get")]
    [HttpGet]
    [DisplayName("获取单条申领后生成的采购深化记录对象实例")]
    public virtual Task<PurchaseDeepenResponse> GetAsync([FromQuery] KeyPurchaseDeepenRequest request, CancellationToken cancellationToken = default)
    {
        // A null request throws D1000; an id with no record does not throw and yields whatever
        // FirstAsync returns for no row.
        if (request == null)
            throw Oops.Oh(ErrorCode.D1000);

        return _repository.AsQueryable().Where(x => x.Id == request.Id).Select<PurchaseDeepenResponse>().FirstAsync(cancellationToken);
    }

    /// <inheritdoc />
    [ApiDescriptionSettings(Name = "Set")]
    [HttpPost]
    [DisplayName("设置申领后生成的采购深化记录")]
    public virtual async Task<bool> SetAsync(SetPurchaseDeepenRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
            throw Oops.Oh(ErrorCode.D1000);

        var result = false;
        // Ids of zero or below go straight to AddAsync without an existence query, and a positive
        // id that is not found is also added rather than updated.
        var exists = request.Id > 0 && await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        if (exists)
        {
            result = await UpdateAsync(request, cancellationToken);
        }
        else
        {
            (result, _) = await AddAsync(request, cancellationToken);
        }

        return result;
    }

    /// <inheritdoc />
    [NonAction]
    [DisplayName("同步申领后生成的采购深化记录")]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetPurchaseDeepenRequest> request, CancellationToken cancellationToken = default)
    {
        // The response starts as failure and changes only in the delete branch or the add/update
        // branch. A delete without BusinessId, or an upsert without data, therefore stays failed.
        var response = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);

        //删除
        if (request.IsDeleted && request.BusinessId > 0)
        {
            var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
            // Deleting a record that no longer exists counts as success, so a repeated delete
            // settles the same way.
            response = !exists || await DeleteAsync(new KeyPurchaseDeepenRequest { Id = request.BusinessId }, cancellationToken) ?
                SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        // 新增或修改
        else if (!request.IsDeleted && request.Data.HasVal())
        {
            if (request.BusinessId > 0)
            {
                // A positive BusinessId overrides the id inside the payload, which ties the sync
                // to the local record.
                request.Data.Id = request.BusinessId;
            }

            var exists = request.Data.Id > 0 && await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);
            if (exists)
            {
                request.BusinessId = request.Data.Id;
                response = await UpdateAsync(request.Data, cancellationToken) ?
                    SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                var (res, id) = await AddAsync(request.Data, cancellationToken);
                // After an insert, the new local id is written back into BusinessId so that the
                // published result carries it.
                if (res) request.BusinessId = id;
                response = res ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
        }

        // The result is published only on success with a non-blank ResultEventId, and only that
        // case returns true; a successful sync without an event id returns false.
        if (response is { SyncStatus: SyncStatus.成功 } && !string.IsNullOrWhiteSpace(request.ResultEventId))
        {
            await MessageCenter.PublishSyncResultAsync(request.ResultEventId, response, cancellationToken);
            return true;
        }
        return false;
    }

    /// <inheritdoc />
    [ApiDescriptionSettings(Name = "Delete")]
    [HttpDelete]
    [DisplayName("删除申领后生成的采购深化记录")]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyPurchaseDeepenRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
            throw Oops.Oh(ErrorCode.D1000);

        // A missing record throws D5000 instead of returning false.
        if (!await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken))
            throw Oops.Oh(ErrorCode.D5000);

        return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);// 真删除
    }

    /// <summary>
    /// 增加
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    private async Task<(bool, long)> AddAsync(SetPurchaseDeepenRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
            throw Oops.Oh(ErrorCode.D1000);

        // Mapster copies same-named properties from the request onto a new entity.
        var model = request.Adapt<PurchaseDeepen>();

        var result = false;
        if (model.HasVal())
        {
            // Success needs both the insert to report true and model.Id to be positive afterwards;
            // on failure the tuple is (false, 0).
            if (await _repository.InsertAsync(model, cancellationToken))
                result = model.Id > 0;
        }

        return (result, result ? model.Id : 0);
    }

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<bool> UpdateAsync(SetPurchaseDeepenRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
            throw Oops.Oh(ErrorCode.D1000);

        var model = request.Adapt<PurchaseDeepen>();

        var result = false;
        if (model.HasVal())
        {
            // With ignoreAllNullColumns, null properties are left out of the UPDATE, so nullable
            // fields the request does not set keep their stored values. Non-nullable fields are
            // written as mapped. Success means at least one row changed.
            result = await _repository.AsUpdateable(model).IgnoreColumns(ignoreAllNullColumns: true).ExecuteCommandAsync(cancellationToken) > 0;
        }

        return result;
    }

    #endregion
}
