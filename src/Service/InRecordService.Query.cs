using Microsoft.Extensions.DependencyInjection;
using RenneVik.Project.Integration.Authenticate;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// The private helpers the other InRecordService pieces call and no piece defines: the waiting-in batch queries
/// (statistics, list, details, purchase-order lines by material), the stock-in flow helpers (project scope, price text,
/// batch lookup) and the order-detail stock-in step. Written from their callers.
/// </summary>
public partial class InRecordService
{
    /// <summary>Purchase-plan states whose batches wait to be received: approved, being purchased, or already received.</summary>
    private static readonly PurchasePlanStatus[] WaitingInPlanStates = [PurchasePlanStatus.Committed, PurchasePlanStatus.已采购, PurchasePlanStatus.Completed];

    /// <summary>The warehouse authenticator (the projects whose warehouse data the caller may read).</summary>
    private IWarehouseAuthenticator _warehouseAuthenticator => _provider.GetRequiredService<IWarehouseAuthenticator>();

    /// <summary>The material batches held by stock-in records.</summary>
    private ISqlSugarRepository<MaterialBatch> _batchRepository => _provider.GetRequiredService<ISqlSugarRepository<MaterialBatch>>();

    /// <summary>The platform's HasVal, callable as a plain static here (InRecordService.cs calls it so).</summary>
    private static bool HasVal<T>(T value) => value.HasVal();

    /// <summary>One row per batch (or order) for the check-in statistics.</summary>
    private sealed class WaitingInBatchStatsRow
    {
        public CheckInStatus CheckinState { get; set; }
    }

    #region 待入库批次统计

    /// <summary>The check-in state of every waiting purchase batch of the filter's batch sources (all sources when the
    /// filter names none); null when the filter names order sources only.</summary>
    private ISugarQueryable<WaitingInBatchStatsRow> BuildBatchStatsQuery(SourceFilter filter)
    {
        if (filter.ContainsOrder && filter.Sources.Count == 0)
        {
            return null;
        }
        var sources = filter.Sources;
        return _repository.Context.Queryable<PurchaseBatch>()
            .Where(pb => WaitingInPlanStates.Contains(pb.PurchaseState))
            .WhereIF(sources.Count > 0, pb => sources.Contains(pb.InSource))
            .Select(pb => new WaitingInBatchStatsRow { CheckinState = pb.CheckinState });
    }

    /// <summary>Adds the open platform orders (counted as pending, as the order rows of the waiting list are).</summary>
    private ISugarQueryable<WaitingInBatchStatsRow> MergeOrderStatsQuery(ISugarQueryable<WaitingInBatchStatsRow> query)
    {
        var orderQuery = _repository.Context.Queryable<PurchaseOrder>()
            .Where(p => (int)p.Status == (int)DataStatus.Normal || (int)p.Status == (int)DataStatus.AuditSucess)
            .Where(p => p.IsHold == (int)DataStatus.Normal && p.TransferNum == 0 && p.State != PurchaseState.CloseWarehouse)
            .Where(p => p.Num - (p.InHoldNum + p.InNum) > 0)
            .Select(p => new WaitingInBatchStatsRow { CheckinState = CheckInStatus.Pending });
        return query == null ? orderQuery : _repository.Context.UnionAll(query, orderQuery);
    }

    /// <summary>Counts the rows per check-in state.</summary>
    private static async Task<List<KeyValue<CheckInStatus, int>>> ExecuteStatsGroupingAsync(ISugarQueryable<WaitingInBatchStatsRow> query,
        CancellationToken cancellationToken = default)
    {
        if (query == null)
        {
            return [];
        }
        var rows = await query.ToListAsync(cancellationToken).ConfigureAwait(false);
        return rows.GroupBy(it => it.CheckinState)
            .Select(g => new KeyValue<CheckInStatus, int> { Key = g.Key, Value = g.Count() })
            .ToList();
    }

    #endregion

    #region 待入库批次列表

    /// <summary>The waiting purchase batches of the filter (sources, check-in state, batch number); null when the filter
    /// names order sources only.</summary>
    private ISugarQueryable<WaitingInBatchItemResponse> BuildBaseListQuery(ListFilter filter, WaitingInBatchRequest request)
    {
        if (filter.ContainsOrder && filter.Sources.Count == 0)
        {
            return null;
        }
        var sources = filter.Sources;
        var checkInStatus = filter.CheckInStatus;
        var batchNo = filter.BatchNo;
        return _repository.Context.Queryable<PurchaseBatch>()
            .Where(pb => WaitingInPlanStates.Contains(pb.PurchaseState))
            .WhereIF(sources.Count > 0, pb => sources.Contains(pb.InSource))
            .WhereIF(filter.HasStatus, pb => pb.CheckinState == checkInStatus)
            .WhereIF(!string.IsNullOrEmpty(batchNo), pb => pb.BatchNo.Contains(batchNo))
            .Select(pb => new WaitingInBatchItemResponse
            {
                PurchaseBatchId = pb.Id,
                BatchNo = pb.BatchNo,
                No = pb.No,
                InSource = pb.InSource,
                RoleBatchType = RoleBatchType.Normal,
                AllPassNum = pb.AllPassNum,
                PartPassNum = pb.PartPassNum,
                TotalNum = pb.TotalNum,
                RejectedNum = pb.RejectedNum,
                CheckinTotalNum = pb.CheckinTotalNum,
                InTotalNum = pb.InTotalNum,
                RefundNum = pb.RefundNum,
                ReplenishNum = pb.ReplenishNum,
                MaterialTotalNum = pb.MaterialTotalNum,
                CheckinState = pb.CheckinState,
                InState = pb.InState,
                ShowState = pb.ShowState,
                CreateUserId = pb.CreateUserId,
                CreatorName = pb.CreateUserName,
                CreateTime = pb.CreateTime
            });
    }

    /// <summary>The purchase lines (deepen records) of the given batches, disabled lines left out, with material,
    /// type and provider.</summary>
    private async Task<List<WaitingInBatchItem>> LoadPurchaseBatchDetailsAsync(long[] batchIds, CancellationToken cancellationToken = default)
    {
        if (batchIds == null || batchIds.Length == 0)
        {
            return [];
        }
        var ids = batchIds.Cast<long?>().ToList();
        return await _repository.Context.Queryable<PurchaseDeepen>()
            .InnerJoin<PurchaseBatch>((d, b) => b.Id == d.PurchaseBatchId)
            .LeftJoin<MaterialNameList>((d, b, m) => m.Id == d.MaterialNameListId)
            .LeftJoin<MaterialType>((d, b, m, t) => t.Id == m.MaterialTypeId)
            .LeftJoin<Provider>((d, b, m, t, p) => p.Id == d.ProviderId)
            .Where((d, b) => ids.Contains(d.PurchaseBatchId) && d.ApplyState != ApplyStatus.Disabled)
            .OrderBy((d, b) => d.Id)
            .Select((d, b, m, t, p) => new WaitingInBatchItem
            {
                Id = d.Id,
                BatchId = b.Id,
                PurchaseBatchId = b.Id,
                BatchNo = b.BatchNo,
                No = b.No,
                MaterialNameListId = d.MaterialNameListId,
                MaterialId = d.MaterialNameListId,
                Materiallistname = m.Name,
                MaterialTypeId = m.MaterialTypeId,
                Materiallisttypeseconde = t.Name,
                Materiallistguige = m.MSize,
                Materiallistunittxt = m.UnitName,
                MaterialTypeName = t.Name,
                SpecModel = m.MSize,
                UnInNum = (d.RealPurchaseNum ?? d.PurchaseNum) - d.InTotalNum,
                AllPycNum = d.PurchaseNum,
                PurchaseNum = d.RealPurchaseNum ?? d.PurchaseNum,
                SinglePrice = d.RealSinglePrice ?? d.EstimatedSinglePrice,
                InSource = b.InSource,
                RoleBatchType = RoleBatchType.Normal,
                ProviderId = d.ProviderId,
                ProviderName = p.Name,
                PlanDate = d.PlanArrive,
                Desc = d.Usage,
                CreateUserId = d.CreateUserId,
                CreatorName = d.CreateUserName,
                CreateTime = d.CreateTime
            })
            .ToListAsync(cancellationToken).ConfigureAwait(false);
    }

    #endregion

    #region 按物料查待验收采购订单

    /// <summary>The purchase-order lines awaiting acceptance (not fully accepted, not rejected or disabled, not deleted) of
    /// approved orders, filtered by material, order number and provider; null when the filter names batch sources only.</summary>
    private ISugarQueryable<WaitingInBatchItem> BuildPurchaseOrderItemListQuery(SourceFilter filter, WaitingCheckInMaterialRequest request)
    {
        if (filter.Sources.Count > 0 && !filter.ContainsOrder)
        {
            return null;
        }
        var materialId = request.MaterialNameListId.GetValueOrDefault();
        var providerId = request.ProviderId.GetValueOrDefault();
        var orderNo = request.BatchNo?.Trim();
        var checkInStatus = request.CheckinState;
        return _repository.Context.Queryable<PurchaseOrderDetail>()
            .InnerJoin<PurchaseOrder>((d, o) => o.Id == d.OrderId)
            .LeftJoin<MaterialNameList>((d, o, m) => m.Id == d.MaterialId)
            .LeftJoin<MaterialType>((d, o, m, t) => t.Id == m.MaterialTypeId)
            .LeftJoin<Provider>((d, o, m, t, p) => p.Id == o.ProviderId)
            .Where((d, o) => o.Status == PurchaseOrderStatus.已完成)
            .Where((d, o) => d.Status != ApplyStatus.Rejected && d.Status != ApplyStatus.Disabled && d.SoftDeleteStatus != PurchaseSoftDeleteStatus.Deleted)
            .WhereIF(checkInStatus.HasValue, (d, o) => d.CheckInStatus == checkInStatus)
            .WhereIF(!checkInStatus.HasValue, (d, o) => d.CheckInStatus != CheckInStatus.Finish)
            .WhereIF(materialId > 0, (d, o) => d.MaterialId == materialId)
            .WhereIF(providerId > 0, (d, o) => o.ProviderId == providerId)
            .WhereIF(!string.IsNullOrEmpty(orderNo), (d, o) => o.OrderNo.Contains(orderNo))
            .Select((d, o, m, t, p) => new WaitingInBatchItem
            {
                Id = d.Id,
                BatchId = o.Id,
                PurchaseBatchId = o.Id,
                BatchNo = o.OrderNo,
                No = o.OrderNo,
                MaterialNameListId = d.MaterialId,
                MaterialId = d.MaterialId,
                Materiallistname = m.Name,
                MaterialTypeId = m.MaterialTypeId,
                Materiallisttypeseconde = t.Name,
                Materiallistguige = m.MSize,
                Materiallistunittxt = m.UnitName,
                MaterialTypeName = t.Name,
                SpecModel = m.MSize,
                UnInNum = d.PurchaseNum - d.InTotalNum,
                AllPycNum = d.PurchaseNum,
                PurchaseNum = d.PurchaseNum,
                SinglePrice = d.PurchaseUnitPrice,
                InSource = GoodsSource.PurchaseOrder,
                RoleBatchType = RoleBatchType.Normal,
                ProviderId = o.ProviderId,
                ProviderName = p.Name,
                PlanDate = o.ExpectedDate,
                Desc = d.Remark,
                CreatorName = d.CreateUserName,
                CreateTime = d.CreateTime
            });
    }

    /// <summary>One page of the lines, newest first; an empty page for a null query.</summary>
    private static async Task<IPagedList<WaitingInBatchItem>> ExecutePagedQueryAsync(ISugarQueryable<WaitingInBatchItem> query,
        WaitingInBatchRequest request, CancellationToken cancellationToken = default)
    {
        if (query == null)
        {
            return new PagedList<WaitingInBatchItem>([], 0, request.Page, request.Size);
        }
        return await query.OrderByDescending(it => it.CreateTime).ToPagedListAsync(request.Page, request.Size, cancellationToken).ConfigureAwait(false);
    }

    #endregion

    #region 入库明细库位（InRecordService.BatchCheckIn）

    /// <summary>Per purchase-deepen id, the locations its received in-details went to (location id, name, received number).</summary>
    private async Task<Dictionary<long, IEnumerable<LocationItem>>> GetLocationsByInDetailAsync(List<InDetail> inDetails,
        CancellationToken cancellationToken = default)
    {
        var rows = (inDetails ?? []).Where(it => it.PurchaseDeepenId.HasValue).ToList();
        if (rows.Count == 0)
        {
            return [];
        }
        var locationIds = rows.Select(it => it.LocationId).Distinct().ToList();
        var names = await _repository.Context.Queryable<Location>()
            .Where(l => locationIds.Contains(l.Id))
            .ToDictionaryAsync(l => l.Id, l => l.Name, cancellationToken).ConfigureAwait(false);
        return rows.GroupBy(it => it.PurchaseDeepenId!.Value).ToDictionary(g => g.Key,
            g => (IEnumerable<LocationItem>)g.GroupBy(it => it.LocationId)
                .Select(l => new LocationItem { Id = l.Key, Name = names.GetValueOrDefault(l.Key, "unknown"), Num = l.Sum(it => it.Num) })
                .ToList());
    }

    #endregion

    #region 入库流水（InRecordService.Flows）

    /// <summary>The projects whose warehouse records the caller may read (the warehouse authenticator's answer).</summary>
    private async Task<List<long>> GetWarehouseProjectIds(InRecordFlowsRequest request, CancellationToken cancellationToken = default)
    {
        var projectIds = await _warehouseAuthenticator.GetAllProjectIdAsync().ConfigureAwait(false);
        return projectIds?.Distinct().ToList() ?? [];
    }

    /// <summary>Unit price text: total value over number, two decimals; empty when the number is 0.</summary>
    private static string PriceFormat(decimal totalValue, decimal num) => num == 0 ? string.Empty : (totalValue / num).ToString("0.00");

    /// <inheritdoc cref="PriceFormat(decimal, decimal)"/>
    private static string PriceFormat(double totalValue, double num) => PriceFormat((decimal)totalValue, (decimal)num);

    #endregion

    #region 采购订单明细入库（InRecordService.PurchaseLines）

    /// <summary>
    /// Marks a purchase-order line as stocked in, the requisitions linked to it (through PurchaseDeepenOrder) as in
    /// storage, and recounts the line's statistics (the order-detail twin of ProcessPurchaseDeepenInAsync).
    /// </summary>
    private async Task<bool> ProcessOrderDetailInAsync(ISqlSugarRepository<PurchaseOrderDetail> detailRepository,
        ISqlSugarRepository<ApplyList> applyRepository, long orderDetailId, CancellationToken cancellationToken)
    {
        var detailUpdated = await detailRepository.AsUpdateable()
            .SetColumns(it => it.AlreadyIn == true)
            .Where(it => it.Id == orderDetailId)
            .ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
        if (!detailUpdated)
        {
            return false;
        }

        var applyIds = await _provider.GetRequiredService<ISqlSugarRepository<PurchaseDeepenOrder>>().AsQueryable()
            .Where(it => it.OrderDetailId == orderDetailId && it.ApplyId > 0)
            .Select(it => it.ApplyId)
            .ToListAsync(cancellationToken).ConfigureAwait(false);
        if (applyIds.Count > 0)
        {
            await applyRepository.AsUpdateable()
                .SetColumns(it => it.ApplyState == ApplyState.InStorage)
                .Where(it => applyIds.Contains(it.Id))
                .ExecuteCommandAsync(cancellationToken).ConfigureAwait(false);
        }

        return await UpdatePurchaseDeepenStaticsAsync(GoodsSource.InnerPurchaseOrder, orderDetailId, null, null, cancellationToken).ConfigureAwait(false);
    }

    #endregion
}
