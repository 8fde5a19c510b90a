/*
 * Lists purchase batches waiting to be checked in, expands one batch into check-in rows (one per
 * purchase deepen), and marks a purchase deepen as rejected at inbound. The two read methods
 * follow the same path. They load batches, then find PurchaseDeepenOrder rows whose
 * PurchaseOrderNo matches and whose deepen is InspectionCompleted or IsFulfilled. Next they load
 * InDetail rows that have an AvailableTime for those deepen ids and group their storage locations
 * with GetLocationsByInDetailAsync. Finally they join everything in memory. RejectInbound runs its
 * steps in order (check, set status, insert a CheckinRecord, refresh statistics) and returns false
 * at the first step that fails.
 */
using Furion.DataEncryption;
using Microsoft.AspNetCore.Mvc;
using SqlSugar;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

public partial class InRecordService : BaseService, IInRecordService {

    /// <inheritdoc />
    public async Task<IPagedList<WaitingInBatchItem>> GetWaitingCheckInMaterialListAsync(
        WaitingCheckInMaterialRequest request,
        CancellationToken cancellationToken = default) {

        // Pages batches whose status is InBatch or Trading, left-joined to their provider. Each
        // optional filter applies only when its request value is present. The shipment date filter
        // needs exactly two elements and keeps both ends, so a range of [d1, d2] matches d1 <=
        // ShipmentDate <= d2. QualifiedNum is exposed as PurchaseNum. ShipmentDate is unwrapped
        // with .Value in the projection.
        var list = await Repository<PurchaseBatch>().AsQueryable()
            .LeftJoin<Provider>((pb, p) => pb.ProviderId == p.Id)
            .Where((pb, p) => pb.Status.In(
                PurchaseBatchStatus.InBatch, PurchaseBatchStatus.Trading))
            .WhereIF(request.MaterialNameListId.NotNullOrZero(), (pb, p) => pb.MaterialNameListId == request.MaterialNameListId)
            .WhereIF(!string.IsNullOrWhiteSpace(request.BatchNo), (pb, p) => pb.BatchNo.Contains(request.BatchNo!))
            .WhereIF(request.ProviderId.HasValue, (pb, p) => pb.ProviderId == request.ProviderId!.Value)
            .WhereIF(request.SeaTransportationBatchNo.NotNullOrWhiteSpace(), (pb, p) => pb.SeaTransportationBatchNo == request.SeaTransportationBatchNo!)
            .WhereIF(request.ShipmentDateRange?.Length == 2, (pb, p) => pb.ShipmentDate >= request.ShipmentDateRange![0] && pb.ShipmentDate <= request.ShipmentDateRange[1])
            .WhereIF(request.StorageLocationId.HasValue, (pb, p) => pb.DestinationId == request.StorageLocationId!.Value)
            .Select((pb, p) => (new {
                BatchId = pb.Id,
                BatchNo = pb.BatchNo,
                MaterialNameListId = pb.MaterialNameListId,
                SinglePrice = pb.SinglePrice,
                ProviderId = pb.ProviderId,
                PurchaseNum = pb.QualifiedNum,
                batchInSource = pb.InSource,
                BillNoSeed = pb.BillNoSeed,
                PurchaseOrderNo = pb.PurchaseOrderNo,
                ShipmentDate = pb.ShipmentDate!.Value,
                Attachments = pb.Attachments,
                ProviderName = p.Name
            }))
            .ToPagedListAsync(request.PageNo, request.PageSize, cancellationToken).ConfigureAwait(false);

        // Looks up material names only for the material ids on the current page, keyed by id. A
        // batch whose id has no row here later gets an empty name.
        var materialNames = await Repository<MaterialNameList>().AsQueryable()
            .Where(x => (
                list.Items.Select(x => x.MaterialNameListId).ToList()
                ).Contains(x.Id))
            .ToDictionaryAsync(x => x.Id, x => x.Name, cancellationToken).ConfigureAwait(false);

        // Gathers the page's order numbers so that a single query fetches the deepen orders for
        // every batch, instead of one query per batch.
        var purchaseOrderNos = list.Items.Select(x => x.PurchaseOrderNo!).ToList();

        // 获取采购订单详情
        var purchaseDeepenOrders = await Repository<PurchaseDeepenOrder>().AsQueryable()
            .Where(x => purchaseOrderNos.Contains(x.PurchaseOrderNo))
            .Where(x => x.PurchaseDeepen.ApplyState.In(ApplyStatus.InspectionCompleted, ApplyStatus.IsFulfilled))
            .Select(x => new {
                x.PurchaseOrderNo,
                x.PurchaseDeepen.CompanyId,
                PurchaseDeepenId = x.DeepenId
            })
            .Distinct()
            .ToListAsync(cancellationToken).ConfigureAwait(false);

        // Maps config id to description for the two config entries whose Available flag is Normal.
        // A missing or disabled entry is simply absent from the dictionary.
        var caacData = await Repository<StaticConfig>().AsQueryable()
            .Where(x => x.Id.In(ConfigIds.CAAC, ConfigIds.CHEMICALCODE10112024) && x.Available == ConstSqlState.Normal)
            .Select(x => new { x.Id, x.Description })
            .ToDictionaryAsync(x => x.Id, x => x.Description, cancellationToken).ConfigureAwait(false);

        // 获取深化id集合
        var deepenIds = purchaseDeepenOrders.Select(x => x.PurchaseDeepenId).Distinct().ToList();

        // 查询入库明细
        var inDetails = await Repository<InDetail>().AsQueryable()
            .Where(x => x.AvailableTime != null && x.PurchaseDeepenId != null &&
                        deepenIds.Contains(x.PurchaseDeepenId!.Value))
            .ToListAsync(cancellationToken).ConfigureAwait(false);

        // 查询库区信息
        var locationsByInDetail = await GetLocationsByInDetailAsync(inDetails, cancellationToken).ConfigureAwait(false);

        // 将list转换为WaitingInBatchItem的列表

        var items = new List<WaitingInBatchItem>();
        // Joins in memory per batch, by PurchaseOrderNo. A batch with no qualifying deepen orders
        // still produces an item, with an empty company list and no locations.
        foreach (var batch in list.Items) {

            // The batch's purchase deepen ids link it, via its order number, to the storage
            // locations.
            var batchDeepenIds = purchaseDeepenOrders.Where(x => x.PurchaseOrderNo == batch.PurchaseOrderNo)
                .Select(x => x.PurchaseDeepenId).ToList();

            // 获取采购订单相关的库区信息
            var locations = locationsByInDetail.Where(x => batchDeepenIds.Contains(x.Key))
                .SelectMany(x => x.Value);

            // BillNoSeed falls back to "0". Company ids come from the batch's deepen orders and
            // are de-duplicated. The config text is read under key 13 and becomes empty when
            // absent. SinglePrice is unwrapped with .Value, so a batch without a price makes this
            // throw.
            items.Add(new WaitingInBatchItem(
                batch.BatchId,
                batch.BatchNo,
                batch.MaterialNameListId,
                materialNames.GetValueOrDefault(batch.MaterialNameListId, string.Empty),
                batch.SinglePrice!.Value,
                batch.ProviderId,
                batch.ProviderName!,
                batch.PurchaseNum,
                batch.batchInSource,
                batch.BillNoSeed ?? "0",
                batch.Attachments,
                purchaseDeepenOrders
                    .Where(x => x.PurchaseOrderNo == batch.PurchaseOrderNo)
                    .Select(x => x.CompanyId).Distinct().ToList(),
                caacData.TryGetValue(13, out var value) ? value : string.Empty,
                batch.ShipmentDate,
                locations
            ));
        }

        // Keeps Total, PageSize and Numbers from the batch query. The page size and total
        // therefore count batches, and one item is built per batch on the page.
        return new PagedList<WaitingInBatchItem> {
            Items = items,
            Total = list.Total,
            PageSize = list.PageSize,
            Numbers = list.Numbers
        };

    }

    /// <inheritdoc />
    public async Task<IEnumerable<WaitingInBatchCheckInResponse>>
        GetBatchCheckInPurchaseDeepenListAsync(long id,
            CancellationToken cancellationToken = default) {

        // Stays empty and is returned as is when no batch has the given id.
        List<WaitingInBatchCheckInResponse> ret = [];
        // Loads the single batch with its provider join. The null check below covers an id with no
        // row.
        var batch = await Repository<PurchaseBatch>().AsQueryable()
            .LeftJoin<Provider>((pb, p) => pb.ProviderId == p.Id)
            .Where((pb, p) => pb.Id == id)
            .Select((pb, p) => new {
                BatchId = pb.Id,
                BatchNo = pb.BatchNo,
                SinglePrice = pb.SinglePrice,
                ProviderId = pb.ProviderId,
                MaterialNameListId = pb.MaterialNameListId,
                batchInSource = pb.InSource,
                BillNoSeed = pb.BillNoSeed,
                PurchaseOrderNo = pb.PurchaseOrderNo,
                PurchaseNum = pb.QualifiedNum,
                PlanType = pb.PlanType,
                PurchaseCode = pb.PurchaseCode,
                BatchMaterialState = pb.MaterialState,
                Attachments = pb.Attachments,
                BatchStatus = pb.Status
            })
            .FirstAsync(cancellationToken).ConfigureAwait(false);

        // 检查批次是否存在
        if (batch == null)
            return ret;

        // 获取采购订单详情
        var purchaseDeepenOrders = await Repository<PurchaseDeepenOrder>().AsQueryable()
            .Where(x => x.PurchaseOrderNo == batch.PurchaseOrderNo)
            .Where(x => x.PurchaseDeepen.ApplyState.In(ApplyStatus.InspectionCompleted, ApplyStatus.IsFulfilled))
            .Select(x => new {
                PurchaseDeepenId = x.DeepenId,
                x.PurchaseDeepen.Classify,
                x.PurchaseDeepen.MaterialName,
                x.PurchaseDeepen.Model,
                x.PurchaseDeepen.Unit,
                x.PurchaseDeepen.Specification,
                x.PurchaseDeepen.UnkeepType,
                x.PurchaseDeepen.CompanyId,
                x.PurchaseDeepen.RealSinglePrice,
                x.PurchaseDeepen.EstimatedSinglePrice,
                x.PurchaseDeepen.RealBeginTime,
                x.PurchaseDeepen.RealEndTime,
                PurchaseNum = (decimal?)x.PurchaseDeepen.PurchaseNum,
                x.PurchaseDeepen.DemanderId,
                MaterialNameListId = (long?)x.PurchaseDeepen.MaterialNameListId,
                x.PurchaseDeepen.MaterialStateType,
                x.PurchaseDeepen.ApplyState,
                x.PurchaseDeepen.Source,
                x.PurchaseDeepen.PurchaseInSource,
                x.PurchaseDeepen.JobId,
                x.PurchaseDeepen.Spec,
                x.PurchaseDeepen.Providers,
                x.PurchaseDeepen.ManufactureNo,
            })
            .ToListAsync(cancellationToken).ConfigureAwait(false);

        // 获取申请人信息
        var applierIds = purchaseDeepenOrders.Select(d => d.DemanderId).Distinct().ToList();
        // Resolves demander names once for the distinct demander ids of all deepen orders. Rows
        // whose demander is not found get an empty name.
        var appliers = await Repository<Owner>().AsQueryable()
            .Where(x => applierIds.Contains(x.Id))
            .Select(x => new { x.Id, x.Name })
            .ToDictionaryAsync(x => x.Id, x => x.Name, cancellationToken).ConfigureAwait(false);

        // 获取供应商信息
        var providers = await Repository<Provider>().AsQueryable()
            .Select(x => new { x.Id, x.Name })
            .ToDictionaryAsync(x => x.Id, x => x.Name, cancellationToken).ConfigureAwait(false);

        var forPro = new Dictionary<long, string>();
        // Not de-duplicated, but it is only used in a Contains filter, so repeated ids do not
        // change the result.
        var deepenIds = purchaseDeepenOrders.Select(x => x.PurchaseDeepenId).ToList();

        // Kept as a list and searched with Find for each row. A missing or disabled entry yields a
        // null description.
        var caacData = await Repository<StaticConfig>().AsQueryable()
            .Where(x => x.Id.In(ConfigIds.CAAC, ConfigIds.CHEMICALCODE10112024)
                        && x.Available == ConstSqlState.Normal)
            .Select(x => new { x.Id, x.Description })
            .ToListAsync(cancellationToken).ConfigureAwait(false);

        // Only InDetail rows with both AvailableTime and PurchaseDeepenId set count toward
        // locations, matching the rule in the paged list.
        var inDetails = await Repository<InDetail>().AsQueryable()
            .Where(x => x.AvailableTime != null && x.PurchaseDeepenId != null && deepenIds.Contains(x.PurchaseDeepenId.Value)).ToListAsync(cancellationToken: cancellationToken).ConfigureAwait(false);

        // Locations grouped by purchase deepen id, so each response row can take just its own
        // deepen's entries.
        var locationsByInDetail = await GetLocationsByInDetailAsync(inDetails, cancellationToken).ConfigureAwait(false);

        // 将purchaseDeepenOrders转换为WaitingInBatchCheckInResponse的列表
        foreach (var deepen in purchaseDeepenOrders) {

            // JobId is passed through for Standard source, or for Free source with Imported
            // in-source; every other case gets 0. For example, Free source with Temporary
            // in-source yields 0.
            long? jobId = deepen.Source == PurchaseSource.Standard ? deepen.JobId
                : deepen.Source == PurchaseSource.Free && deepen.PurchaseInSource == PurchaseInSource.Imported
                    ? deepen.JobId
                    : 0;

            // Uses the name stored for this deepen id in forPro when there is one, otherwise the
            // batch provider's name. ProviderId is unwrapped with .Value, so a batch without a
            // provider throws here.
            var providerName = forPro.TryGetValue(deepen.PurchaseDeepenId, out var value)
                ? value
                : providers.GetValueOrDefault(batch.ProviderId!.Value);

            // Each deepen row takes only the locations grouped under its own id.
            var locations = locationsByInDetail
                .Where(x => x.Key == deepen.PurchaseDeepenId!)
                .SelectMany(x => x.Value);

            // The label is chosen by checking PurchaseInSource first (Temporary, Imported, Raw)
            // and Source second (Standard, Free). So an Imported deepen with Standard source gets
            // the Imported label, and the label is empty when nothing matches.
            string sourceDesc;
            if (deepen.PurchaseInSource == PurchaseInSource.Temporary) {
                sourceDesc = "库存临购";
            }
            else if (deepen.PurchaseInSource == PurchaseInSource.Imported) {
                sourceDesc = "代储进口料";
            }
            else if (deepen.PurchaseInSource == PurchaseInSource.Raw) {
                sourceDesc = "物资系统";
            }
            else if (deepen.Source == PurchaseSource.Standard) {
                sourceDesc = "首发采购";
            }
            else if (deepen.Source == PurchaseSource.Free) {
                sourceDesc = "零星采购";
            }
            else if (deepen.Source == PurchaseSource.Free && deepen.PurchaseInSource == PurchaseInSource.Stock) {
                sourceDesc = "库存临购";
            }
            else {
                sourceDesc = string.Empty;
            }

            // Both branches build the same row. For Raw or Imported in-source, a null
            // MaterialNameListId becomes 0. Other rows unwrap it with .Value and throw when it is
            // null. Fallback order in both branches: price is real, then batch, then estimated;
            // quantity is the deepen's PurchaseNum, then the batch QualifiedNum; the code is the
            // batch PurchaseCode, then ManufactureNo; the material state is the deepen's, then the
            // batch's.
            if (deepen.PurchaseInSource is PurchaseInSource.Raw or PurchaseInSource.Imported)
                ret.Add(new WaitingInBatchCheckInResponse(
                    batch.BatchId,
                    batch.BatchNo,
                    deepen.PurchaseDeepenId,
                    batch.batchInSource,
                    deepen.MaterialNameListId ?? 0,
                    deepen.MaterialName,
                    deepen.Model,
                    deepen.Unit,
                    deepen.Specification ?? deepen.Spec,
                    deepen.UnkeepType,
                    deepen.CompanyId,
                    providerName!,
                    deepen.RealSinglePrice ?? batch.SinglePrice ?? deepen.EstimatedSinglePrice,
                    deepen.RealBeginTime,
                    deepen.RealEndTime,
                    deepen.PurchaseNum ?? batch.PurchaseNum,
                    deepen.DemanderId,
                    appliers.GetValueOrDefault(deepen.DemanderId, string.Empty),
                    batch.ProviderId,
                    batch.BillNoSeed ?? "0",
                    batch.Attachments, batch.PlanType,
                    batch.PurchaseCode ?? deepen.ManufactureNo,
                    deepen.MaterialStateType ?? batch.BatchMaterialState,
                    deepen.ApplyState,
                    sourceDesc,
                    deepen.Source,
                    deepen.PurchaseInSource,
                    jobId ?? 0,
                    deepen.Classify,
                    false,
                    caacData.Find(x => x.Id == ConfigIds.CAAC)?.Description!,
                    caacData.Find(x => x.Id == ConfigIds.CHEMICALCODE10112024)?.Description!,
                    locations
                ));
            else
                ret.Add(new WaitingInBatchCheckInResponse(
                    batch.BatchId,
                    batch.BatchNo,
                    deepen.PurchaseDeepenId,
                    batch.batchInSource,
                    deepen.MaterialNameListId!.Value,
                    deepen.MaterialName,
                    deepen.Model,
                    deepen.Unit,
                    deepen.Specification ?? deepen.Spec,
                    deepen.UnkeepType,
                    deepen.CompanyId,
                    providerName!,
                    deepen.RealSinglePrice ?? batch.SinglePrice ?? deepen.EstimatedSinglePrice,
                    deepen.RealBeginTime,
                    deepen.RealEndTime,
                    deepen.PurchaseNum ?? batch.PurchaseNum,
                    deepen.DemanderId,
                    appliers.TryGetValue(deepen.DemanderId, out var value1) ? value1 : string.Empty,
                    batch.ProviderId,
                    batch.BillNoSeed ?? "0",
                    batch.Attachments, batch.PlanType,
                    batch.PurchaseCode ?? deepen.ManufactureNo,
                    deepen.MaterialStateType ?? batch.BatchMaterialState,
                    deepen.ApplyState,
                    sourceDesc,
                    deepen.Source,
                    deepen.PurchaseInSource,
                    jobId ?? 0,
                    deepen.Classify,
                    false,
                    caacData.Find(x => x.Id == ConfigIds.CAAC)?.Description!,
                    caacData.Find(x => x.Id == ConfigIds.CHEMICALCODE10112024)?.Description!,
                    locations
                ));
        }

        // Holds one row per qualifying deepen order of the batch, in query order.
        return ret;
    }

    /// <inheritdoc />
    // Both this and RejectInboundAsync (InRecordService.OrderReject.cs) take the route POST reject-inbound/{id}; the route is left to RejectInboundAsync.
    [NonAction]
    public async Task<bool> RejectInbound(long id,
        [FromServices] ISqlSugarRepository<PurchaseDeepen> repository,
        [FromServices] ISqlSugarRepository<CheckinRecord> checkinRepository,
        CancellationToken cancellationToken = default) {
        // 步骤 1: 校验采购深化记录
        var purchaseDeepen = await repository.AsQueryable()
            .LeftJoin<PurchaseBatch>((it, pb) => pb.Id == it.PurchaseBatchId)
            .Where((it, pb) => it.Id == id)
            .Select((it, pb) => new {
                it.Id,
                it.ApplyState,
                it.PurchaseBatchId,
                it.MaterialNameListId,
                it.RealSinglePrice,
                it.EstimatedSinglePrice,
                it.ProviderId,
                it.PurchaseNum,
                BatchInSource = pb.InSource,  // 冗余字段需要加前缀
                BatchNo = pb.BatchNo
            })
            .FirstAsync(cancellationToken)
            .ConfigureAwait(false);

        // A missing deepen id is treated as a failure, and nothing is written.
        if (purchaseDeepen == null) {
            _logger.LogError("采购深化记录 {Id} 不存在", id);
            return false;
        }

        // 检查是否已经是拒绝入库状态
        if (purchaseDeepen.ApplyState == ApplyStatus.RejectedIn) {
            // Already rejected returns success without writing again, so repeating the call adds
            // no second CheckinRecord.
            _logger.LogInformation("采购深化记录 {Id} 已经是拒绝入库状态，无需重复操作", id);
            return true;
        }

        // 验证批次ID是否存在
        if (purchaseDeepen.PurchaseBatchId is null or <= 0) {
            // Requires a linked batch with a positive id. Null or a value of 0 or less stops here
            // before any write.
            _logger.LogError("采购深化记录 {Id} 未关联采购批次", id);
            return false;
        }

        // 步骤 2: 更新采购深化记录状态为拒绝入库
        var updateResult = await repository.AsUpdateable()
            .SetColumns(it => it.ApplyState == ApplyStatus.RejectedIn)
            .Where(it => it.Id == id)
            .ExecuteCommandAsync(cancellationToken)
            .ConfigureAwait(false);

        // Zero affected rows counts as a failure, and the steps after it are skipped.
        if (updateResult <= 0) {
            _logger.LogError("更新采购深化记录 {Id} 为拒绝入库状态失败", id);
            return false;
        }

        // From here on the deepen is already RejectedIn. A later step that returns false leaves
        // this status in place, and a repeat call then returns early as already rejected.
        _logger.LogInformation("采购深化记录 {Id} 已更新为拒绝入库状态", id);

        // 步骤 3: 插入拒收验收记录到 CheckinRecord 表
        var checkinRecord = new CheckinRecord {
            PurchaseDeepenId = purchaseDeepen.Id,
            InSource = purchaseDeepen.BatchInSource,
            PurchaseBatchNo = purchaseDeepen.BatchNo ?? string.Empty,
            MaterialNameListId = purchaseDeepen.MaterialNameListId,
            SinglePrice = purchaseDeepen.RealSinglePrice ?? purchaseDeepen.EstimatedSinglePrice ?? 0,
            ProviderId = purchaseDeepen.ProviderId,
            PlateNo = string.Empty,
            No = string.Empty,
            SeaTransportationBatchNo = string.Empty,
            PurchaseCode = purchaseDeepen.BatchNo ?? string.Empty,
            RealPurchaseNum = purchaseDeepen.PurchaseNum,
            DeliveryNum = 0,
            PassNum = 0, // 作废物资数量为0
            CanRefund = 0,
            CanReplenish = 0,
            SizeMatch = 0,
            LocationDesc = "[]", // 空存储位置
            AppearanceDesc = string.Empty,
            MaterialPhotoUrl = string.Empty,
            NoPhotoUrl = string.Empty,
            CheckinPhotoUrl = string.Empty,
            OtherPhotoUrl = string.Empty,
            CheckinResult = CheckInResult.NotChecked // 不检
        };

        // The rejection record copies the batch in-source and number. PurchaseCode reuses BatchNo.
        // The price falls back from real to estimated to 0, for example null, null gives 0.
        // Delivered, passed, refund and replenish counts are all 0, LocationDesc is an empty JSON
        // array and the result is NotChecked.
        var insertResult = await checkinRepository.InsertAsync(checkinRecord, cancellationToken)
            .ConfigureAwait(false);

        // A failed insert returns false even though the status update above has already been
        // applied.
        if (!insertResult) {
            _logger.LogError("插入采购深化记录 {Id} 的拒收验收记录失败", id);
            return false;
        }

        // 步骤 4: 更新采购深化统计信息
        var updateStaticsResult =
            await UpdatePurchaseDeepenStaticsAsync(checkinRecord.InSource, id, default, default, cancellationToken)
                .ConfigureAwait(false);

        // Statistics are refreshed with the record's in-source and this deepen id, passing default
        // for the two middle arguments. A failure here returns false and logs a warning, although
        // both the status change and the inserted record remain.
        if (!updateStaticsResult) {
            _logger.LogWarning("采购深化记录 {Id} 拒绝入库成功，但更新统计信息失败", id);
            return false;
        }

        // Reached only when validation, status update, record insert and statistics refresh have
        // all succeeded.
        return true;

    }
}
