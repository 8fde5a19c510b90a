/*
 * Creates stock requisition records and moves them through review, approval or rejection, and
 * outbound issue, keeping each material's available and locked quantities in step. AddAsync
 * inserts a Pending request against the material's RealTimeSummary row, and SetSummaryAsync moves
 * the requested quantity from available to locked. AutoPassBusinessProcessAsync chains
 * AddNewAuditAsync (Pending to Reviewing), NewAuditRecordAsync (Reviewing to Passed or Rejected)
 * and AddOutRecordAsync. Each step records its change as ApplyListProcess rows. Most steps report
 * failure by logging a warning and returning false, while a wrong state or a missing warehouse
 * auditor throws.
 */
namespace RenneVik.Warehouse.Service;

/// <summary>
/// 申领记录服务类
/// </summary>
public partial class ApplyListService : BaseService, IApplyListService, IAuditSubjectService
{
    private async Task<(ApplyList, RealTimeSummary)> AddAsync(ISqlSugarRepository<RealTimeSummary> summaryRepository, AddApplyRequest request, CancellationToken cancellationToken = default)
    {
        // The material's stock summary is read first because the allocate-or-purchase decision
        // below needs its AvailableNum. No summary row for the material means the request cannot
        // be recorded.
        var _summary = await summaryRepository.AsQueryable()
            .Where(g => g.MaterialNameListId == request.MaterialNameListId)
            .FirstAsync(cancellationToken).ConfigureAwait(false);
        if (!_summary.HasVal()) throw Oops.Oh(string.Format(L.Get("Record_Does_Not_Exist", "{0}记录不存在"), "物资库存"));
        var _po = request.Adapt<ApplyList>();
        _po.CreateTime = DateTime.Now;
        _po.TakeUserId = User.UserId.ToString();
        _po.TakeUserName = User.RealName;
        _po.ProjectId = User.ProjectId;
        // Month is the creation time's year and month packed as a six-digit integer, year times
        // 100 plus month.
        _po.Month = int.Parse(_po.CreateTime.ToString("yyyyMM"));
        // Allocate is chosen only for task requests whose quantity fits the available stock or
        // that carry an OuterId. Example: available 5 and apply 8 with no OuterId gives Purchase,
        // and the same request with an OuterId gives Allocate. A request that is not a task is
        // always Purchase.
        _po.ApplyType = request.IsApplyTask && (_summary.AvailableNum >= request.ApplyNum || !request.OuterId.IsEmpty()) ? ApplyType.Allocate : ApplyType.Purchase;
        _po.ApplyState = ApplyStatus.Pending;
        // A failed insert returns (null, null), so callers must check the tuple before using
        // either value.
        return await _repository.InsertAsync(_po, cancellationToken).ConfigureAwait(false) ? (_po, _summary) : (null, null);
    }

    private async Task<bool> SetSummaryAsync(ISqlSugarRepository<RealTimeSummary> summaryRepository, RealTimeSummary summary, decimal applyNum, CancellationToken cancellationToken = default)
    {
        // Moves the requested quantity from available to locked on the caller's own summary
        // object. Example: available 20 and locked 0 with apply 5 become 15 and 5. Only these two
        // columns are written, and the object keeps the new values even if the update affects no
        // row.
        summary.AvailableNum -= applyNum;
        summary.LockNum += applyNum;
        return await summaryRepository.AsUpdateable(summary).UpdateColumns(it => new
        {
            it.AvailableNum,
            it.LockNum,
        }).ExecuteCommandAsync(cancellationToken).ConfigureAwait(false) > 0;
    }

    /// <summary>
    /// Records the reservation as an ApplyOut lock row keyed by the requisition id, the key that
    /// UnlockApplyListByOriginId uses to release it on rejection.
    /// </summary>
    private async Task<bool> AddLockRealTimeAsync(ApplyList model, CancellationToken cancellationToken = default) => await _provider.GetRequiredService<ISqlSugarRepository<LockRealtime>>().InsertAsync(new LockRealtime
    {
        EventType = SummaryDetailEventType.ApplyOut,
        OriginId = model.Id,
        MaterialNameListId = model.MaterialNameListId,
        Num = model.ApplyNum,
        CreateTime = DateTime.Now,
    }, cancellationToken).ConfigureAwait(false);

    private async Task<bool> AutoPassBusinessProcessAsync(ISqlSugarRepository<RealTimeSummary> repository, ApplyList apply, RealTimeSummary summary, CancellationToken cancellationToken = default)
    {
        // AddNewAuditAsync must run first, because it sets ApplyState to Reviewing on this same
        // object. Without that, NewAuditRecordAsync throws.
        if (!await AddNewAuditAsync([apply], cancellationToken))//发起审核
        {
            _logger.LogWarning("创建审核记录数据失败,申领记录ID={Id}", apply.Id);
            return false;
        }
        // Auto-approval grants the full requested quantity and records the current user as the
        // warehouse auditor before the approval step reads these fields.
        apply.AuditNum = apply.ApplyNum;
        apply.AuditResult = (int)AuditResult.Agreed;
        apply.AuditReason = "系统自动审核通过";
        apply.WarehouseAuditUserId = User.UserId.ToString();
        if (!await NewAuditRecordAsync(repository, apply, summary, cancellationToken))
        {
            _logger.LogWarning("创建自动仓库审核通过数据失败,申领记录ID={Id}", apply.Id);
            return false;
        }
        if (!await AddOutRecordAsync(apply, cancellationToken))
        {
            _logger.LogWarning("新增物资出库记录数据失败,申领记录ID={Id}", apply.Id);
            return false;
        }
        return true;
    }

    private async Task<bool> AddNewAuditAsync(List<ApplyList> items, CancellationToken cancellationToken = default)
    {
        // The whole batch is refused if any item has left Pending, so a stale page cannot submit
        // an item twice.
        if (items.Any(g => g.ApplyState != ApplyStatus.Pending)) throw Oops.Oh(L.Get("ApplyListServiceImpl_Expired", "页面数据已过期，请刷新页面后重试！"));
        var _msgService = _provider.GetRequiredService<IMessageService>();
        //采购需求补足
        if (items.Any(g => g.ApplyType == ApplyType.Purchase) && !await AddPurchaseDeepenAsync(_msgService, items.Where(g => g.ApplyType == ApplyType.Purchase), cancellationToken)) return false;
        //发消息
        var _auditUserId = string.Empty;
        // The warehouse auditor is looked up and notified only when the batch has no Purchase
        // items. In a mixed batch, _auditUserId stays empty for the non-purchase items too.
        if (!items.Any(g => g.ApplyType == ApplyType.Purchase))
        {
            var _auditUser = await GetWarehouseAuditUserIdAsync(cancellationToken);
            if (!_auditUser.HasVal())
            {
                throw Oops.Oh(L.Get("ApplyListServiceImpl_NotSet", "仓库申领审核人未设置，请先在【基础维护】【流程配置】中配置【仓库申领审核人员】！"));
            }
            _auditUserId = _auditUser.PersonId;
            //发消息
            if (!await _msgService.SendMsg4TakeAuditAsync(items.Where(g => g.ApplyType != ApplyType.Purchase).ToDictionary(s => s.Id, s => 1), cancellationToken))
            {
                _logger.LogWarning("发送领取审核通知数据失败,申领记录ID={Id}", string.Join(",", items.Where(g => g.ApplyType != ApplyType.Purchase).Select(s => s.Id)));
            }
        }
        // Every item moves to Reviewing. Only non-purchase items get the warehouse auditor, so
        // purchase items keep their WarehouseAuditUserId.
        foreach (var it in items)
        {
            it.ApplyState = ApplyStatus.Reviewing;
            if (it.ApplyType != ApplyType.Purchase)
            {
                it.WarehouseAuditUserId = _auditUserId;
            }
        }
        //更新申领状态
        if (
            !await _repository.AsUpdateable(items).UpdateColumns(it => new { it.ApplyState, it.WarehouseAuditUserId }).ExecuteCommandHasChangeAsync(cancellationToken))
        {
            // Only ApplyState and WarehouseAuditUserId are written. The process rows below are
            // added after this update so their remark text matches Reviewing.
            _logger.LogWarning("更新申领记录状态数据失败,申领记录ID={Id}", string.Join(",", items.Select(s => s.Id)));
            return false;
        }
        //添加申领流程处理明细
        if (!await InsertApplyProcessAsync(items, cancellationToken))
        {
            _logger.LogWarning("添加申领流程处理明细数据失败,申领记录ID={Id}", string.Join(",", items.Select(s => s.Id)));
            return false;
        }
        return true;
    }

    /// <summary>
    /// Takes the first ApplyAuditor row with no filter. A null result means no warehouse auditor is
    /// configured.
    /// </summary>
    private async Task<ApplyAuditor> GetWarehouseAuditUserIdAsync(CancellationToken cancellationToken = default)
        => await _provider.GetRequiredService<ISqlSugarRepository<ApplyAuditor>>().AsQueryable().FirstAsync(cancellationToken).ConfigureAwait(false);

    private async Task<bool> AddOutRecordAsync(ApplyList apply, CancellationToken cancellationToken = default)
    {
        var _service = _provider.GetRequiredService<IOutRecordService>();
        // The outbound is done in two calls: a temporary out record is created with the
        // automatically chosen locations, then OutAsync issues it by id.
        var id = await _service.AddTempAsync(new OutRecordAddRequest
        {
            ApplyListId = apply.Id,
            MaterialNameListId = apply.MaterialNameListId,
            Num = apply.ApplyNum,
            LocationDesc = await GetAutoLocation(apply.MaterialNameListId, apply.ApplyNum, cancellationToken).ConfigureAwait(false),
            TakeUserId = apply.TakeUserId,
            TakeUserName = apply.TakeUserName,
            TakeUserTeamId = apply.TakeUserTeamId,
            TakeUserTeamName = apply.TakeUserTeamName,
            UseBy = apply.UseBy,
            OpType = (int)OpType.Manual,
            OutTo = 1
        }, cancellationToken).ConfigureAwait(false);
        if (id <= 0)
        {
            _logger.LogWarning("新增出库暂存记录数据失败,申领记录ID={Id}", apply.Id);
            return false;
        }
        // Success means OutAsync returned a non-empty result for the single temporary id.
        return !(await _service.OutAsync(new OutRequest { Ids = [id] }, cancellationToken).ConfigureAwait(false)).IsEmpty();
    }

    /// <summary>
    /// 出库时，自动获取出库仓位
    /// </summary>
    /// <param name="materialId"></param>
    /// <param name="applyNum"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<string> GetAutoLocation(long materialId, decimal applyNum, CancellationToken cancellationToken)
    {
        // A non-positive material id or quantity yields an empty location string instead of a
        // query.
        if (materialId <= 0 || applyNum <= 0) return string.Empty;
        // Locations are sorted by quantity, largest first, so the fewest locations are used.
        // Example: stock of 6, 4 and 3 with apply 8 gives 6 from the first location and 2 from the
        // second.
        var _locationRecords = await _provider.GetRequiredService<ISqlSugarRepository<RealTimeLocation>>().AsQueryable().Where(o => o.MaterialId == materialId).OrderByDescending(o => o.Num).ToListAsync(cancellationToken).ConfigureAwait(false);
        if (!_locationRecords.HasVal()) return string.Empty;
        var _locations = new List<LocationItem>();
        foreach (var o in _locationRecords)
        {
            if (o.Num >= applyNum)
            {
                _locations.Add(new LocationItem
                {
                    Id = o.LocationId,
                    Num = applyNum
                });
                break;
            }
            else
            {
                // A location that cannot cover the remainder is emptied, and the remainder is
                // reduced by its quantity. If total stock falls short, every location is listed
                // and the rest stays unassigned, for example 6 and 4 with apply 15 gives 6 and 4.
                _locations.Add(new LocationItem
                {
                    Id = o.LocationId,
                    Num = o.Num
                });
                applyNum -= o.Num;
            }
        }
        // The allocation is stored as a JSON list of location id and quantity in the out record's
        // LocationDesc.
        return JsonConvert.SerializeObject(_locations, JsonConstant.CacheSerializerSettings);
    }

    private async Task<bool> NewAuditRecordAsync(ISqlSugarRepository<RealTimeSummary> repository, ApplyList apply, RealTimeSummary summary, CancellationToken cancellationToken = default)
    {
        // Only Reviewing requisitions can be decided. AuditResult must already be set, because it
        // alone picks Passed or Rejected.
        if (apply.ApplyState != ApplyStatus.Reviewing) throw Oops.Oh("ApplyListServiceImpl_NotAuditState", "数据不是待审核状态，无法审核！");
        apply.ApplyState = apply.AuditResult == (int)AuditResult.Agreed ? ApplyStatus.Passed : ApplyStatus.Rejected;
        //添加申领流程处理明细
        if (!await _processRepository.InsertAsync(new ApplyListProcess
        {
            ApplyListId = apply.Id,
            Remark = apply.AuditReason,
            CreateTime = DateTime.Now,
            ApplyState = apply.ApplyState,
            Result = apply.ApplyState == ApplyStatus.Passed ? L.Get("Apply_Process_Approved", "通过(Passed)").Value : L.Get("Apply_Process_Rejected", "拒绝(Rejected)").Value
        }, cancellationToken))
        {
            _logger.LogWarning("添加申领流程明细数据失败,申领记录ID={Id}", apply.Id);
            return false;
        }
        // The whole requisition row is updated here, not selected columns, so the audit fields set
        // by the caller are saved together with the new state.
        if (await _repository.AsUpdateable(apply).ExecuteCommandAsync(cancellationToken).ConfigureAwait(false) <= 0)
        {
            _logger.LogWarning("修正物料数据失败,申领记录ID={Id}", apply.Id);
            return false;
        }
        var _msgService = _provider.GetRequiredService<IMessageService>();
        if (apply.ApplyState == ApplyStatus.Passed)
        {
            // Approval still requires a configured warehouse auditor and throws without one, even
            // though the auditor's id is not used here.
            if (!(await GetWarehouseAuditUserIdAsync(cancellationToken)).HasVal())
            {
                throw Oops.Oh(L.Get("ApplyListServiceImpl_NotSet", "仓库申领审核人未设置，请先在【基础维护】【流程配置】中配置【仓库申领审核人员】！"));
            }
            var msg = new SendTakeAuditPassedRequest
            {
                ApplyId = apply.Id,
                ProjectId = apply?.ProjectId ?? User?.ProjectId ?? 0,
                SendUserName = User?.RealName,
            };
            // A failed approval notice is only logged, and the method still succeeds.
            if (!(await _msgService.SendAsync(msg, cancellationToken).ConfigureAwait(false)))
            {
                _logger.LogWarning("项目经理出库审核完，通过，发送通知,申领记录ID={Id}", apply.Id);
            }
        }
        else
        {
            // Rejection reverses SetSummaryAsync. Example: with apply 5, available 15 and locked 5
            // return to 20 and 0.
            summary.AvailableNum += apply.ApplyNum;
            summary.LockNum -= apply.ApplyNum;
            if (await repository.AsUpdateable(summary).UpdateColumns(it => new
            {
                it.AvailableNum,
                it.LockNum
            }).ExecuteCommandAsync(cancellationToken).ConfigureAwait(false) <= 0)
            {
                _logger.LogWarning("审批不通过：增加可用数量，释放锁定数量,申领记录ID={Id}", apply.Id);
                return false;
            }
            // A failed removal of the lock row is logged but not treated as failure, since the
            // summary quantities are already restored.
            if (!await UnlockApplyListByOriginId(apply.Id, cancellationToken))
            {
                _logger.LogWarning("删除实时锁定数据失败，申领ID={Id}", apply.Id);
            }
            if (!await _msgService.SendMsg4TakeAuditRejectedAsync(new SendRejectedMessageRequest
            {
                Ids = [apply.Id],
                ProjectId = apply.ProjectId,
                AuditId = User?.UserId ?? 0,
                AuditName = User?.RealName ?? string.Empty,
                Reason = apply.AuditReason
            }, cancellationToken).ConfigureAwait(false))
            {
                _logger.LogWarning("出库记录ID={Id}发送项目经理出库审核完，拒绝，发送通知消息失败", apply.Id);
            }
        }
        //更新采购计划
        if (!apply.OuterId.IsEmpty() && !"0".Equals(apply.OuterId))
        {
            await _provider.GetRequiredService<IRawMaterialRrequisitionClient>().ChangeStatusAsync(new ChangeStatusRequest
            {
                ProjectId = apply.ProjectId,
                productionBatchId = apply.OuterId.ToLong(),
                ApplicationStatus = apply.ApplyState == ApplyStatus.Passed ? 1 : 2
            }, cancellationToken);
        }
        return true;
    }

    /// <summary>
    /// Single-item form of the batch method below.
    /// </summary>
    private async Task<bool> InsertApplyProcessAsync(ApplyList apply, CancellationToken cancellationToken = default) => await InsertApplyProcessAsync([apply], cancellationToken);

    /// <summary>
    /// Writes one process row per requisition. Remark and Result come from each item's current
    /// ApplyState, so callers must set the state before calling.
    /// </summary>
    private async Task<bool> InsertApplyProcessAsync(IEnumerable<ApplyList> items, CancellationToken cancellationToken = default) => await _processRepository.InsertRangeAsync(items.Select(apply => new ApplyListProcess
    {
        ApplyListId = apply.Id,
        ApplyState = apply.ApplyState,
        CreateTime = DateTime.Now,
        Remark = apply.ApplyState switch
        {
            ApplyStatus.Pending => L.Get("Apply_Process_Pending", "发起申领(Begin Apply)").Value,
            ApplyStatus.Reviewing => L.Get("Apply_Process_Reviewing", "发起审核").Value,
            ApplyStatus.Rejected or ApplyStatus.Passed => apply.AuditReason,
            ApplyStatus.Consumed => L.Get("Apply_Process_Outbound", "已出库").Value,
            ApplyStatus.Confirmed => L.Get("Apply_Process_ConfirmedReceived", "已确认领取").Value,
            _ => string.Empty
        },
        Result = apply.ApplyState switch
        {
            ApplyStatus.Passed => L.Get("Apply_Process_Approved", "通过(Passed)").Value,
            ApplyStatus.Rejected => L.Get("Apply_Process_Rejected", "拒绝(Rejected)").Value,
            _ => string.Empty
        }
    }).ToList(), cancellationToken).ConfigureAwait(false);

    private async Task<bool> SetRealTimeSummaryAsync(long materialId, decimal applyNum, CancellationToken cancellationToken = default)
    {
        var _realSumRepository = _provider.GetRequiredService<ISqlSugarRepository<RealTimeSummary>>();
        var record = await _realSumRepository.AsQueryable().Where(g => g.MaterialNameListId == materialId).FirstAsync(cancellationToken).ConfigureAwait(false);
        // A material with no summary row is treated as nothing to release and reports success.
        if (!record.HasVal()) return true;
        record.LockNum -= applyNum;
        // Releases the whole reservation to available stock; the outbound has already taken the
        // issued part from it, so locking 10 and issuing 7 gives LockNum -10 and AvailableNum +10 here.
        record.AvailableNum += applyNum;
        return await _realSumRepository.AsUpdateable(record).UpdateColumns(it => new { it.AvailableNum, it.LockNum }).ExecuteCommandAsync(cancellationToken).ConfigureAwait(false) > 0;
    }
}
