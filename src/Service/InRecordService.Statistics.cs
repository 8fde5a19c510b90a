/*
 * Rolls up inspection and inbound data for purchase batches and purchase orders, and turns stored
 * check-in records into view items with location paths. A check-in record's LocationDesc JSON is
 * deserialized, and each selected location is expanded into its path from a location tree loaded
 * from the database, with the selected quantity copied onto every step. The preload helper fills
 * two caller-owned dictionaries, a completeness flag with accepted total and a PurchaseDeepen
 * object, from either deepen rows or order details depending on the source. The two statistics
 * methods each load a parent row and its children, aggregate counts and states, mark the parent
 * complete when every non-disabled child is complete, and write the parent back in one update.
 */
using Furion.DynamicApiController;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using RenneVik.Authentification.Abstraction;
using RenneVik.CAP.Abstraction;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Extensions;
using RenneVik.Logging.Attributes;
using RenneVik.Message.Abstraction;
using RenneVik.Service;
using RenneVik.Warehouse.Abstraction;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Generic;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 入库记录服务类
/// </summary>
public partial class InRecordService : BaseService, IDynamicApiController, IInRecordService
{
    /// <summary>
    /// 构建位置信息项集合（支持批量查询）
    /// </summary>
    /// <param name="locations">位置信息字典</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>位置信息项集合</returns>
    private async Task<IDictionary<long, IEnumerable<LocationItem>>> BuildLocationItemsAsync(IDictionary<long, LocationItem> locations, CancellationToken cancellationToken = default)
    {
        // 批量获取所有位置ID
        var locationIds = locations.Select(it => it.Value?.Id ?? 0).Distinct().Where(id => id > 0).ToArray();
        
        // With no positive ids the method returns null rather than an empty dictionary, so callers
        // must null-check the result, as ConvertCheckinRecordAsync does.
        if (!locationIds.Any())
            return null;

        // 批量加载位置路径信息
        var locationRepository = _provider.GetRequiredService<ISqlSugarRepository<Location>>();
        // Builds the Location tree whose roots have ParentId 0, with Id as key. The selected ids
        // are boxed into object[] because that is the parameter type this overload takes.
        var treeData = await locationRepository.AsQueryable().ToTreeAsync(it => it.Children, it => it.ParentId, 0L, locationIds.Select(v => (object)v).ToArray(),
            it => it.Id).ConfigureAwait(false);
            
        // An empty tree gives null for the whole call, so none of the selected locations gets a
        // path.
        if (treeData is null || !treeData.Any())
            return null;

        // 存储各位置的路径
        var items = new Dictionary<long, IEnumerable<LocationItem>>();
        
        // 创建树查询器
        var treeFinder = new TreeCollectionFinder<Location>(treeData, 0);

        // 预构建所有位置路径
        foreach (var locationId in locationIds)
        {
            if (locationId > 0)
            {
                var item = treeFinder.FindPathFast(locationId);
                // Each path runs from the root down to the location. locationIds is already
                // distinct, so TryAdd never meets a duplicate key here. A location not in the tree
                // has no path and is left out.
                if (item != null)
                    items.TryAdd(locationId, item.Select(it => new LocationItem() { Id = it.Id, Name = it.Name }));
            }
        }

        // 构建最终结果
        return locations?.ToDictionary(it => it.Key, it =>
        {
            var p = it.Value;
            // Keys of the result are the caller's original keys. A location whose id has no path
            // maps to a null value instead of being dropped. Example: input {5: Id 5, Num 3} with
            // path 1 → 5 yields [{Id 1, Num 3}, {Id 5, Num 3}].
            if (items.TryGetValue(p.Id, out var sLocation))
            {
                // Every node along the path carries the selected location's Num, not only the
                // leaf. The Select is deferred, and ConvertCheckinRecordAsync materializes it with
                // ToList.
                return sLocation.Select(v => new LocationItem() { Id = v.Id, Num = it.Value.Num, Name = v.Name });
            }
            return null;
        });
    }

    /// <summary>
    /// Attaches the newest check-in record, by CreateTime descending, whose PurchaseDeepenId equals
    /// the item's Id. When none exists, PreviewCheckinRecord is left as it was.
    /// </summary>
    private async Task SetPreviewCheckInRecordAsync(WaitingInBatchItem detail, CancellationToken cancellationToken = default)
    {
        var deepId = detail.Id;
        var checkRepository = _provider.GetRequiredService<ISqlSugarRepository<CheckinRecord>>();
        var checkin = await checkRepository.AsQueryable().Where(it => it.PurchaseDeepenId == deepId).OrderByDescending(it => it.CreateTime).FirstAsync(cancellationToken).ConfigureAwait(false);
        if (checkin != null)
        {
            detail.PreviewCheckinRecord = await ConvertCheckinRecordAsync(checkin, cancellationToken);
        }
    }

    private async Task<CheckinRecordItem> ConvertCheckinRecordAsync(CheckinRecord checkinRecord, CancellationToken cancellationToken = default)
    {
        // Mapster copies the matching fields first. LocationList is then rebuilt from
        // LocationDesc, and only when that string is non-blank.
        var result = checkinRecord.Adapt<CheckinRecordItem>();
        var desc = checkinRecord.LocationDesc;
        if (!string.IsNullOrWhiteSpace(desc))
        {
            var selectedLocations = JsonConvert.DeserializeObject<List<LocationItem>>(desc, JsonConstant.CacheSerializerSettings);
            // Duplicate Ids in the stored JSON make ToDictionary throw, because each location id
            // must appear once.
            var selectedLocationDictionary = selectedLocations.ToDictionary(loc => loc.Id, loc => loc);
            var locations = await BuildLocationItemsAsync(selectedLocationDictionary, cancellationToken).ConfigureAwait(false);
            // One path list per selected location, in dictionary order. A location with no path
            // becomes an empty list. If the builder returns null, LocationList keeps whatever
            // Mapster mapped.
            if (locations is not null)
                result.LocationList = locations.Select(it => it.Value?.ToList() ?? new List<LocationItem>()).ToList();
        }
        return result;
    }

    #region 批量查询优化方法

    /// <summary>
    /// 预加载采购深化单信息（优化核心方法）
    /// </summary>
    /// <param name="purchaseDeepenIds">采购深化单ID列表</param>
    /// <param name="inSource">入库来源</param>
    /// <param name="deepenRepository">采购深化仓储</param>
    /// <param name="orderDetailRepository">采购单详情仓储</param>
    /// <param name="purchaseDeepenCache">缓存字典</param>
    /// <param name="purchaseDeepenObjects">采购深化单对象缓存</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns></returns>
    private async Task PreloadPurchaseDeepenInfoAsync(
        List<long> purchaseDeepenIds,
        GoodsSource inSource,
        ISqlSugarRepository<PurchaseDeepen> deepenRepository,
        ISqlSugarRepository<PurchaseOrderDetail> orderDetailRepository,
        Dictionary<long, (bool HasSufficientRecords, decimal TotalAccepted)> purchaseDeepenCache,
        Dictionary<long, PurchaseDeepen> purchaseDeepenObjects,
        CancellationToken cancellationToken = default)
    {
        // An empty id list leaves both caches untouched and runs no query.
        if (!purchaseDeepenIds.Any())
            return;

        // Only PurchaseDeepen and PurchaseOrder sources are handled. Any other source leaves the
        // caches unchanged. Ids missing from the table get no entry, and existing entries for
        // found ids are overwritten.
        if (inSource == GoodsSource.PurchaseDeepen)
        {
            // 批量查询采购深化单
            var deepens = await deepenRepository.AsQueryable()
                .Where(it => purchaseDeepenIds.Contains(it.Id))
                .ToListAsync(cancellationToken);

            foreach (var deepen in deepens)
            {
                // Sufficient means replenishment is off (CanReplenish 0), or it is on and the
                // already-in total has reached the real quantity. Example: CanReplenish 1,
                // RealPurchaseNum 100, AlreadyInTotalNum 80 gives false, and 100 gives true.
                // RealPurchaseNum is nullable; when it is null the lifted comparison is false, so
                // such a replenishable row is not sufficient.
                purchaseDeepenCache[deepen.Id] = (
                    HasSufficientRecords: deepen.CanReplenish == 0 || 
                        (deepen.CanReplenish == 1 && deepen.RealPurchaseNum <= deepen.AlreadyInTotalNum), 
                    TotalAccepted: deepen.AlreadyInTotalNum
                );
                purchaseDeepenObjects[deepen.Id] = deepen;
            }
        }
        else if (inSource == GoodsSource.PurchaseOrder)
        {
            // 批量查询采购单详情
            var orderDetails = await orderDetailRepository.AsQueryable()
                .Where(it => purchaseDeepenIds.Contains(it.Id))
                .ToListAsync(cancellationToken);

            foreach (var detail in orderDetails)
            {
                // Same rule as for deepen rows, but CanReplenish is a bool here and the target is
                // PurchaseNum.
                purchaseDeepenCache[detail.Id] = (
                    HasSufficientRecords: !detail.CanReplenish || 
                        (detail.CanReplenish && detail.PurchaseNum <= detail.AlreadyInTotalNum), 
                    TotalAccepted: detail.AlreadyInTotalNum
                );
                // The detail is mapped into a PurchaseDeepen so that callers read one type
                // whatever the source. Mapster only fills properties whose names match.
                purchaseDeepenObjects[detail.Id] = detail.Adapt<PurchaseDeepen>();
            }
        }
    }

    /// <summary>
    /// 优化的CheckinRecord创建方法
    /// </summary>
    /// <param name="request">请求参数</param>
    /// <param name="item">材料项</param>
    /// <returns>检查记录实体</returns>
    private CheckinRecord CreateCheckinRecord(CheckinRecordAddBatchRequest request, WaitingCheckAndAcceptNumItem item)
    {
        // Request-level fields apply to every item, and per-item fields come from the item. Bool
        // flags are stored as 1 or 0. CheckinResult is AllPass when PassNum reaches
        // RealPurchaseNum. Example: 10 of 10 gives AllPass, while 8 of 10, or 0 of 10, gives
        // PartPass.
        return new CheckinRecord
        {
            PurchaseDeepenId = item.PurchaseDeepenId,
            InSource = request.InSource,
            PurchaseBatchNo = request.PurchaseBatchNo,
            MaterialNameListId = item.MaterialNameListId,
            SinglePrice = item.SinglePrice,
            ProviderId = request.ProviderId,
            PlateNo = request.PlateNo,
            No = request.No,
            SeaTransportationBatchNo = request.SeaTransportationBatchNo,
            PurchaseCode = request.PurchaseCode,
            RealPurchaseNum = item.RealPurchaseNum,
            DeliveryNum = item.DeliveryNum,
            PassNum = item.PassNum,
            CanRefund = request.CanRefund ? 1 : 0,
            CanReplenish = item.CanReplenish ? 1 : 0,
            SizeMatch = request.SizeMatch ? 1 : 0,
            LocationDesc = item.LocationDesc,
            AppearanceDesc = request.AppearanceDesc,
            MaterialPhotoUrl = request.MaterialPhotoUrl,
            NoPhotoUrl = request.NoPhotoUrl,
            CheckinPhotoUrl = request.CheckinPhotoUrl,
            OtherPhotoUrl = request.OtherPhotoUrl,
            CheckinResult = item.PassNum >= item.RealPurchaseNum ? CheckInResult.AllPass : CheckInResult.PartPass
        };
    }

    #endregion

    #region 统计更新方法

    /// <summary>
    /// 入库单统计
    /// </summary>
    /// <param name="purchaseBatchId">采购批次Id</param>
    public async Task<bool> UpdatePurchaseBatchStaticsAsync(long purchaseBatchId, CancellationToken cancellationToken = default)
    {
        var purchaseBatchRepository = _provider.GetRequiredService<ISqlSugarRepository<PurchaseBatch>>();
        var purchaseDeepenRepository = _provider.GetRequiredService<ISqlSugarRepository<PurchaseDeepen>>();
        
        // A missing batch returns false and nothing is written.
        var purchaseBatch = await purchaseBatchRepository.GetByIdAsync(purchaseBatchId, cancellationToken);
        if (purchaseBatch == null)
            return false;

        // Loads every deepen row of the batch, disabled ones included. They are separated in the
        // loop.
        var deepens = await purchaseDeepenRepository.AsQueryable().Where(it => it.PurchaseBatchId == purchaseBatch.Id).ToListAsync(cancellationToken);
        
        // 初始化统计变量
        decimal allPassNum = 0, partPassNum = 0, purchaseTotalNum = 0, rejectedTotalNum = 0;
        decimal refundTotalNum = 0, replenishTotalNum = 0;
        var materialIds = new HashSet<long>();
        var checkinMaterialIds = new HashSet<long>();
        var inMaterialIds = new HashSet<long>();
        var checkinStates = new List<CheckInStatus>();
        var inStates = new List<InStatus>();
        var isBatchCompleteStateCollection = new List<int>();
        
        // Every row adds to TotalNum and to the distinct material set. A Disabled row only adds 1
        // to RejectedNum, a row count rather than a quantity, and is left out of the states, the
        // counts and completion.
        foreach (var deepen in deepens)
        {
            if (deepen.RealPurchaseNum != null)
                purchaseTotalNum += deepen.RealPurchaseNum.Value;
            materialIds.Add(deepen.MaterialNameListId);
            
            switch (deepen.ApplyState)
            {
                case ApplyStatus.Disabled:
                    rejectedTotalNum += 1;
                    break;
                default:
                {
                    // These are sets of material ids. Two rows for the same material that have
                    // both left Init count once in CheckinTotalNum or InTotalNum.
                    if (deepen.CheckinState != CheckInStatus.Init)
                        checkinMaterialIds.Add(deepen.MaterialNameListId);
                    if (deepen.InState != InStatus.Init)
                        inMaterialIds.Add(deepen.MaterialNameListId);

                    refundTotalNum += deepen.RefundTotalNum;
                    replenishTotalNum += deepen.ReplenishTotalNum;

                    // Results other than AllPass and PartPass are counted in neither total.
                    switch (deepen.CheckinResult)
                    {
                        case CheckInResult.AllPass:
                            allPassNum += 1;
                            break;
                        case CheckInResult.PartPass:
                            partPassNum += 1;
                            break;
                    }

                    // 状态计算
                    checkinStates.Add(deepen.CheckinState);
                    inStates.Add(deepen.InState);

                    // 采购计划状态
                    isBatchCompleteStateCollection.Add(deepen.AlreadyIn == 1 && 
                        (deepen.CanReplenish == 0 || (deepen.CanReplenish == 1 && deepen.RealPurchaseNum <= deepen.AlreadyInTotalNum)) ? 1 : 0);

                    break;
                }
            }
        }

        // 更新统计信息
        purchaseBatch.MaterialTotalNum = materialIds.Count;
        purchaseBatch.AllPassNum = allPassNum;
        purchaseBatch.PartPassNum = partPassNum;
        purchaseBatch.RejectedNum = rejectedTotalNum;
        purchaseBatch.TotalNum = purchaseTotalNum;
        purchaseBatch.RefundNum = refundTotalNum;
        purchaseBatch.ReplenishNum = replenishTotalNum;
        purchaseBatch.CheckinTotalNum = checkinMaterialIds.Count;
        purchaseBatch.InTotalNum = inMaterialIds.Count;

        // 批量计算状态
        if (checkinStates.Count == 0)
        {
            purchaseBatch.CheckinState = CheckInStatus.Init;
            purchaseBatch.InState = InStatus.Init;
            purchaseBatch.ShowState = ShowStatus.Init;
        }
        else if (checkinStates.All(x => x == CheckInStatus.Init))
        {
            purchaseBatch.CheckinState = CheckInStatus.Init;
            purchaseBatch.InState = InStatus.Init;
            purchaseBatch.ShowState = ShowStatus.Init;
        }
        else if (checkinStates.All(x => x != CheckInStatus.Init))
        {
            // Every row has left Init here, and the batch CheckinState is set to Part. The
            // in-state checks below then pick Init with CheckedUnIn, Allow with CheckedAllowIn, or
            // Part with CheckedPartIn for any mix. Example: in-states [Allow, Init] give Part.
            purchaseBatch.CheckinState = CheckInStatus.Part;
            if (inStates.All(x => x == InStatus.Init))
            {
                purchaseBatch.InState = InStatus.Init;
                purchaseBatch.ShowState = ShowStatus.CheckedUnIn;
            }
            else if (inStates.All(x => x == InStatus.Allow))
            {
                purchaseBatch.InState = InStatus.Allow;
                purchaseBatch.ShowState = ShowStatus.CheckedAllowIn;
            }
            else
            {
                purchaseBatch.InState = InStatus.Part;
                purchaseBatch.ShowState = ShowStatus.CheckedPartIn;
            }
        }
        else
        {
            // A mix such as [Init, non-Init] lands here: CheckinState is Checked, ShowState is
            // Checking, and InState is Init only when no row has left Init.
            purchaseBatch.CheckinState = CheckInStatus.Checked;
            if (inStates.All(x => x == InStatus.Init))
                purchaseBatch.InState = InStatus.Init;
            else
                purchaseBatch.InState = InStatus.Part;
            purchaseBatch.ShowState = ShowStatus.Checking;
        }

        // 状态更新为【已完成】
        if (isBatchCompleteStateCollection.Count > 0)
        {
            // Completed is set only when at least one non-disabled row exists and every such row
            // is complete. Otherwise PurchaseState keeps its stored value.
            if (isBatchCompleteStateCollection.All(x => x == 1))
                purchaseBatch.PurchaseState = PurchasePlanStatus.Completed;
        }

        // All recomputed fields are persisted in a single update, and the repository's result is
        // returned.
        return await purchaseBatchRepository.UpdateAsync(purchaseBatch, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// 采购单统计
    /// </summary>
    /// <param name="purchaseBatchId">采购批次Id</param>
    public async Task<bool> UpdatePurchaseOrderStaticsAsync(long purchaseBatchId, CancellationToken cancellationToken = default)
    {
        var orderRepository = _provider.GetRequiredService<ISqlSugarRepository<PurchaseOrder>>();
        var orderDetailRepository = _provider.GetRequiredService<ISqlSugarRepository<PurchaseOrderDetail>>();
        
        // Despite the parameter name, the id is looked up as a PurchaseOrder. Its details are then
        // found by OrderId. A missing order returns false.
        var purchaseBatch = await orderRepository.GetByIdAsync(purchaseBatchId, cancellationToken);
        if (purchaseBatch == null)
            return false;

        var deepens = await orderDetailRepository.AsQueryable().Where(it => it.OrderId == purchaseBatch.Id).ToListAsync(cancellationToken);
        
        // 初始化统计变量
        decimal allPassNum = 0, partPassNum = 0, purchaseTotalNum = 0, rejectedTotalNum = 0;
        decimal refundTotalNum = 0, replenishTotalNum = 0;
        var materialIds = new HashSet<long>();
        var checkinMaterialIds = new HashSet<long>();
        var inMaterialIds = new HashSet<long>();
        var checkinStates = new List<CheckInStatus>();
        var inStates = new List<InStatus>();
        var isBatchCompleteStateCollection = new List<bool>();
        
        foreach (var deepen in deepens)
        {
            // PurchaseNum is added directly with no null check, unlike the batch version. Disabled
            // details still count here and in the material set.
            purchaseTotalNum += deepen.PurchaseNum;
            materialIds.Add(deepen.MaterialId);
            
            switch (deepen.Status)
            {
                case ApplyStatus.Disabled:
                    rejectedTotalNum += 1;
                    break;
                default:
                {
                    if (deepen.CheckInStatus != CheckInStatus.Init)
                        checkinMaterialIds.Add(deepen.MaterialId);
                    if (deepen.InStatus != InStatus.Init)
                        inMaterialIds.Add(deepen.MaterialId);

                    // The rest of this loop mirrors the batch version: distinct material sets for
                    // check-in and in counts, refund and replenish sums, and AllPass/PartPass
                    // tallies.
                    refundTotalNum += deepen.RefundTotalNum;
                    replenishTotalNum += deepen.ReplenishTotalNum;

                    switch (deepen.CheckInResult)
                    {
                        case CheckInResult.AllPass:
                            allPassNum += 1;
                            break;
                        case CheckInResult.PartPass:
                            partPassNum += 1;
                            break;
                    }

                    // 状态计算
                    checkinStates.Add(deepen.CheckInStatus);
                    inStates.Add(deepen.InStatus);

                    // 采购计划状态
                    isBatchCompleteStateCollection.Add((deepen.AlreadyIn) && 
                        (!deepen.CanReplenish || (deepen.CanReplenish && deepen.PurchaseNum <= deepen.AlreadyInTotalNum)));

                    break;
                }
            }
        }

        // 更新统计信息
        purchaseBatch.MaterialItemNum = materialIds.Count;
        purchaseBatch.AllPassNum = allPassNum;
        purchaseBatch.PartPassNum = partPassNum;
        purchaseBatch.RejectedNum = rejectedTotalNum;
        purchaseBatch.TotalNum = purchaseTotalNum;
        purchaseBatch.RefundNum = refundTotalNum;
        purchaseBatch.ReplenishNum = replenishTotalNum;
        purchaseBatch.CheckInTotalNum = checkinMaterialIds.Count;
        purchaseBatch.InTotalNum = inMaterialIds.Count;

        // 批量计算状态
        if (checkinStates.Count == 0)
        {
            purchaseBatch.CheckInStatus = CheckInStatus.Init;
            purchaseBatch.InStatus = InStatus.Init;
            purchaseBatch.ShowStatus = ShowStatus.Init;
        }
        else if (checkinStates.All(x => x == CheckInStatus.Init))
        {
            purchaseBatch.CheckInStatus = CheckInStatus.Init;
            purchaseBatch.InStatus = InStatus.Init;
            purchaseBatch.ShowStatus = ShowStatus.Init;
        }
        else if (checkinStates.All(x => x != CheckInStatus.Init))
        {
            purchaseBatch.CheckInStatus = CheckInStatus.Part;
            if (inStates.All(x => x == InStatus.Init))
            {
                purchaseBatch.InStatus = InStatus.Init;
                purchaseBatch.ShowStatus = ShowStatus.CheckedUnIn;
            }
            else if (inStates.All(x => x == InStatus.Allow))
            {
                purchaseBatch.InStatus = InStatus.Allow;
                purchaseBatch.ShowStatus = ShowStatus.CheckedAllowIn;
            }
            else
            {
                purchaseBatch.InStatus = InStatus.Part;
                purchaseBatch.ShowStatus = ShowStatus.CheckedPartIn;
            }
        }
        else
        {
            purchaseBatch.CheckInStatus = CheckInStatus.Checked;
            if (inStates.All(x => x == InStatus.Init))
                purchaseBatch.InStatus = InStatus.Init;
            else
                purchaseBatch.InStatus = InStatus.Part;
            purchaseBatch.ShowStatus = ShowStatus.Checking;
        }

        // 状态更新为【已完成】
        if (isBatchCompleteStateCollection.Count > 0)
        {
            // Finished is set only when at least one non-disabled detail exists and all are
            // complete. Otherwise Status keeps its stored value.
            if (isBatchCompleteStateCollection.All(x => x))
                purchaseBatch.Status = PurchaseOrderStatus.Finished;
        }

        // Writes the order with all recomputed totals and states, and returns the repository's
        // result.
        return await orderRepository.UpdateAsync(purchaseBatch, cancellationToken).ConfigureAwait(false);
    }
    #endregion
}
