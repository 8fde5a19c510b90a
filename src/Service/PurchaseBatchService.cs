/*
 * Manages purchase plans (batches) that group requisition rows (PurchaseDeepen) and carry up to
 * four auditor slots. CreatePlanAsync and ReinitiateAsync link the selected requisitions to a
 * plan, reset their states, and rebuild the plan's auditor slots from the auditors stored on those
 * rows. The audit framework calls CheckAsync, then AgreeAsync or RejectAsync, and later NextAsync;
 * each moves the plan and its still-Inflowed requisitions to a new state. AgreeAsync and
 * RejectAsync also record the deciding auditor through UpdatePurchaseBatchAuditInfoAsync and send
 * a message. The list and detail queries read the same rows, mark each one for the current user,
 * and total or merge the requisition lines. The only shared state is the injected batch repository
 * and the service provider; every other repository is resolved per call.
 */
using System.ComponentModel;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using RenneVik.Attributes;
using RenneVik.CAP;
using RenneVik.Client;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.MessageAbstraction;
using RenneVik.Request;
using RenneVik.Service;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Generic;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 采购深化合并为采购批次服务类
/// </summary>
[Description("采购深化合并为采购批次服务类")]
[Audit((long)SubjectType.PurchaseBatch)]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
[DisplayName("采购深化合并为采购批次服务类")]
public partial class PurchaseBatchService : BaseService, IDynamicApiController, IPurchaseBatchService, ITransient,
    IAuditSubjectService
{
    /// <summary>
    /// Used inside each method to resolve the requisition, apply-list, process-log, message and
    /// project-client services on demand; only the batch repository is injected directly.
    /// </summary>
    private readonly IServiceProvider _provider;
    /// <summary>
    /// Repository for the batch rows themselves; every plan status change, auditor slot and header
    /// value in this service is read from or written to it.
    /// </summary>
    private readonly ISqlSugarRepository<PurchaseBatch> _repository;

    /// <summary>
    /// 编制计划
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [UnitOfWork]
    [DisplayName("编制计划")]
    [ApiDescriptionSettings(Name = "CreatePlan"), HttpPost]
    public async Task<bool> CreatePlanAsync(CreatePlanRequest request, CancellationToken cancellationToken = default)
    {
        // Zero marks a new plan; any other id skips the whole branch, and the method returns false
        // without touching the database.
        var id = request.Id;

        //新增
        if (id == 0)
        {
            // The id is generated before any row is written, so the requisitions updated below and
            // the batch inserted at the end share the same key inside the unit of work.
            id = Yitter.IdGenerator.YitIdHelper.NextId(); // the plan's id, given to its requisitions below
            //处理明细
            var ids = request.Items.Select(it => it.DeepId);
            // Loads the requisition rows named by the request's DeepId values in one query. Ids
            // with no matching row are dropped without error, so items may hold fewer entries than
            // request.Items.
            var items = await this._provider.GetRequiredService<ISqlSugarRepository<PurchaseDeepen>>()
                .AsQueryable().Where(it => ids.Contains(it.Id))
                .ToListAsync(cancellationToken).ConfigureAwait(false);
            // These assignments only change the loaded entities in memory; they reach the database
            // through the bulk update that follows the loop.
            items.ForEach(it =>
            {
                // Matches each loaded row back to its request line; if a DeepId repeats in the
                // request, the first line wins.
                var item = request.Items.FirstOrDefault(i => i.DeepId == it.Id);
                if (item.HasVal())
                {
                    it.PurchaseBatchId = id;
                    it.BatchNo = request.BatchNo;
                    it.EstimatedSinglePrice = item.EstimatedSinglePrice;
                    it.PlanArrive = item.PlanArrive;
                    // The total is the request's unit price times the row's stored PurchaseNum,
                    // e.g. 12.5 × 4 = 50; the quantity itself is never taken from the request
                    // here.
                    it.EstimatedTotalPrice = item.EstimatedSinglePrice * it.PurchaseNum;
                    // Month is the submit date as a year*100+month integer, so month 7 of year Y
                    // becomes Y*100+7; a null SubmitDate leaves Month null.
                    it.Month = request.SubmitDate?.ToString("yyyyMM")?.ToInt();
                    // Rows become Inflowed and Unplanned. AgreeAsync, RejectAsync and NextAsync
                    // later move only rows whose Status is still Inflowed.
                    it.Status = PurchaseRequisitionStatus.Inflowed;
                    it.PlanStatus = PurchasePlanStatus.Unplanned;
                }
            });
            // Writes every loaded row, including any that had no matching request line; those are
            // saved with their values unchanged.
            await this._provider.GetRequiredService<ISqlSugarRepository<PurchaseDeepen>>()
                .AsUpdateable(items)
                .ExecuteCommandAsync(cancellationToken).ConfigureAwait(false);

            // Builds the plan's auditor list from each row's four audit slots. Every auditor taken
            // from a row gets that row's Sequence, not its slot number. The fourth slot is
            // included only when it has a value, while slots one to three are taken as they are.
            var summaryItems = items.Select(it => new SimpleAuditor
            {
                Sequence = it.Sequence, Id = it.Audit1UserId, Name = it.Audit1UserName ?? "", IsApprover = false
            }).Union(items.Select(it => new SimpleAuditor
                {
                    Sequence = it.Sequence, Id = it.Audit2UserId, Name = it.Audit2UserName ?? "", IsApprover = false
                }))
                .Union(items.Select(it => new SimpleAuditor
                    {
                        Sequence = it.Sequence, Id = it.Audit3UserId, Name = it.Audit3UserName ?? "", IsApprover = false
                    }))
                .Union(items.Where(it => it.Audit4UserId.HasVal())
                    .Select(it => new SimpleAuditor
                    {
                        Sequence = it.Sequence, Id = it.Audit4UserId, Name = it.Audit4UserName ?? "",
                        IsApprover = false
                    }))
                .Select(it =>
                {
                    // Each entry is projected to Auditor<string> and then sorted by Sequence and
                    // grouped by user id. A user listed on several rows therefore appears once,
                    // with the lowest Sequence, and with the Name of the first entry in the group;
                    // grouping keeps the sorted order.
                    return new Auditor<string>
                    {
                        Id = it.Id,
                        Name = it.Name,
                        Sequence = it.Sequence,
                        IsApprover = it.IsApprover,
                        RoleId = it.RoleId,
                    };
                })
                .OrderBy(a => a.Sequence)
                .GroupBy(a => a.Id)
                .Select(g => new Auditor<string>
                {
                    Id = g.Key,
                    Name = g.First().Name,
                    Sequence = g.Min(x => x.Sequence),
                    IsApprover = g.Any(x => x.IsApprover),
                    RoleId = g.First().RoleId
                }).ToList();

            //新增批次
            var item = new PurchaseBatch
            {
                Id = id,
                BatchNo = request.BatchNo,
                No = request.No,
                Version = request.Version,
                PurchaseState = PurchasePlanStatus.Unplanned,
                PurchaseType = PurchaseType.Supplementary,
                InSource = SourceType.ManualSync,
                BelongDepartment = request.BelongDepartment,
                BelongProjectName = request.BelongProjectName,
                BelongTeam = request.BelongTeam,
                EnglishAddr = request.EnglishAddr,
                ChinaPersonName = request.ChinaPersonName,
                ChinaPersonMobile = request.ChinaPersonMobile,
                LocalWarehouseAdminName = request.LocalWarehouseAdminName,
                LocalWarehouseAdminMobile = request.LocalWarehouseAdminMobile,
                SubmitDate = request.SubmitDate,
                FinishPercent = request.FinishPercent,
                EstimatedTotalPrice = 0,
            };

            // Converts the merged auditors to SimpleAudit with numeric ids so that the slot
            // lookups below can pick auditors by Sequence.
            var summaryAuditors = summaryItems.Select(it => new SimpleAudit
            {
                Id = it.Id.AsLong(), Name = it.Name, Sequence = it.Sequence, RoleId = it.RoleId,
                IsApprover = it.IsApprover
            }).ToList();
            // With no auditors, the batch is inserted without audit slots, next-auditor data,
            // ExtData or Log, and it keeps the SubmitDate from the request.
            if (summaryAuditors.Count > 0)
            {
                // Slot N takes the first auditor whose Sequence is N-1. Example: one row with
                // Sequence 0 and auditors U1, U2 and U3 gives all three Sequence 0, so Audit1 gets
                // U1 and slots 2 to 4 find nobody. Their ids fall back to the long default 0
                // before AsString converts them, and their names and roles become null.
                item.Audit1UserId = summaryAuditors.Where(it => it.Sequence == 0).Select(it => it.Id).FirstOrDefault()
                    .AsString();
                item.Audit1UserName = summaryAuditors.Where(it => it.Sequence == 0).Select(it => it.Name)
                    .FirstOrDefault();
                item.Audit1RoleId = summaryAuditors.Where(it => it.Sequence == 0).Select(it => it.RoleId)
                    .FirstOrDefault();
                item.Audit2UserId = summaryAuditors.Where(it => it.Sequence == 1).Select(it => it.Id).FirstOrDefault()
                    .AsString();
                item.Audit2UserName = summaryAuditors.Where(it => it.Sequence == 1).Select(it => it.Name)
                    .FirstOrDefault();
                item.Audit2RoleId = summaryAuditors.Where(it => it.Sequence == 1).Select(it => it.RoleId)
                    .FirstOrDefault();
                item.Audit3UserId = summaryAuditors.Where(it => it.Sequence == 2).Select(it => it.Id).FirstOrDefault()
                    .AsString();
                item.Audit3UserName = summaryAuditors.Where(it => it.Sequence == 2).Select(it => it.Name)
                    .FirstOrDefault();
                item.Audit3RoleId = summaryAuditors.Where(it => it.Sequence == 2).Select(it => it.RoleId)
                    .FirstOrDefault();
                item.Audit4UserId = summaryAuditors.Where(it => it.Sequence == 3).Select(it => it.Id).FirstOrDefault()
                    .AsString();
                item.Audit4UserName = summaryAuditors.Where(it => it.Sequence == 3).Select(it => it.Name)
                    .FirstOrDefault();
                item.Audit4RoleId = summaryAuditors.Where(it => it.Sequence == 3).Select(it => it.RoleId)
                    .FirstOrDefault();
                // Auditing starts at sequence 0, and the next auditor is the same person placed in
                // Audit1.
                item.AuditSequence = 0;
                item.AuditDays = request.AuditDays;
                item.NextAuditSequence = 0;
                item.NextAuditUserId = summaryAuditors.Where(it => it.Sequence == 0).Select(it => it.Id)
                    .FirstOrDefault().AsString();
                item.NextAuditUserName = summaryAuditors.Where(it => it.Sequence == 0).Select(it => it.Name)
                    .FirstOrDefault();
                // ExtData holds a single entry. Its key is the smallest numeric value of
                // PurchasePlanStatus, and its value is the full auditor list serialised to JSON.
                item.ExtData = new Dictionary<long, string>
                {
                    {
                        Enum.GetValues<PurchasePlanStatus>().ToList().Min(it => (int)it)
                            .AsLong(), summaryAuditors.Select(it => new AuditorDto
                        {
                            Sequence = it.Sequence,
                            Id = it.Id.AsLong(),
                            Name = it.Name,
                            IsApprover = it.IsApprover,
                            OrgNames = it.OrgNames,
                            RoleId = it.RoleId,
                            RoleName = it.RoleName
                        }).ToJsonStr()
                    }
                };
                // The log records the Unplanned state with the current user's device and
                // department and the creation time, stored as a JSON string.
                item.Log = new PlanLog
                {
                    PurchasePlanStatus = PurchasePlanStatus.Unplanned,
                    DeviceId = App.User.DeviceId,
                    DepartmentId = App.User.DepartmentId,
                    DepartmentName = App.User.DepartmentName,
                    SubmitTime = DateTime.Now,
                }.ToJsonStr();
                // The plan starts uncommitted. The insert after this block is the only write of
                // the batch row and returns the method's result.
                item.IsCommitted = false;
                // SubmitDate is replaced by the current time here. In that case the requested date
                // survives only in the requisitions' Month values.
                item.SubmitDate = DateTime.Now;
                item.PlanSubmitTime = DateTime.Now;
                item.DataSource = "MANUAL";
            }
            // 创建计划
            return await this._repository.InsertAsync(item, cancellationToken);
        }

        return false;
    }

    /// <summary>
    /// 我的计划
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("我的计划")]
    [ApiDescriptionSettings(Name = "MyPlans"), HttpPost]
    public async Task<IPagedList<PurchasePlanItemResponse>> GetMyPlansAsync(
        MyPurchasePlanRequest request,
        CancellationToken cancellationToken = default)
    {
        // InSource must match exactly; every other filter applies only when it is given. The
        // EndDate filter keeps rows up to one day after EndDate, so a midnight end date includes
        // that whole day. BatchNo and Keyword are trimmed before the substring match, but
        // BelongDepartment is not.
        var datas = await _repository.AsQueryable().WhereIF(request.ApplyState.HasValue,
                it => it.PurchaseState == request.ApplyState)
            .WhereIF(request.Month > 0, it => it.Month == request.Month)
            .Where(it => it.InSource == request.InSource)
            .WhereIF(request.BelongDepartment.HasVal(), it => it.BelongDepartment.Contains(request.BelongDepartment))
            .WhereIF(request.StartDate.HasVal(), it => it.SubmitDate >= request.StartDate)
            .WhereIF(request.EndDate.HasVal(), it => it.SubmitDate <= request.EndDate.Value.AddDays(1))
            .WhereIF(request.BatchNo.HasVal(), it => it.BatchNo.Contains(request.BatchNo.Trim()))
            .WhereIF(request.PurchaseState.HasValue, it => request.PurchaseState.Value.Equals(it.PurchaseState))
            .WhereIF(request.Keyword.HasVal(),
                it => it.BatchNo.Contains(request.Keyword.Trim()) || it.No.Contains(request.Keyword.Trim()))
            .OrderByDescending(it => it.CreateTime)
            .Select<PurchasePlanItemResponse>().ToListAsync(cancellationToken).ConfigureAwait(false);
        // The current user's id as a string, or null when no user is attached. It is compared with
        // the auditor ids decoded below.
        var userId = this.User?.UserId.AsString();
        var itemDatas = datas
            .Select(it =>
            {
                // IsOpen defaults to false. Rows without a role list, or with RoleId 100, are
                // therefore reported as not open and keep their projected IsCurrentAudit.
                it.IsOpen = false;
                var roleListJson = it.RoleList;
                if (!string.IsNullOrWhiteSpace(roleListJson) && it.RoleId != 100)
                {
                    // RoleList is JSON for a list of Auditor. The ids are turned into strings so
                    // they can be compared with the user id.
                    var auditors = roleListJson.FromJsonStr<List<Auditor>>().Select(a =>
                    {
                        return new Auditor<string>
                        {
                            Id = a.Id.AsString(),
                            Name = a.Name,
                            Sequence = a.Sequence,
                            IsApprover = a.IsApprover,
                            RoleId = a.RoleId
                        };
                    }).ToList();
                    // IsOpen is true when the user appears anywhere in the list, compared
                    // case-insensitively.
                    it.IsOpen = auditors.Any(a => string.Equals(a.Id, userId, StringComparison.OrdinalIgnoreCase));
                    // Finds the user's Sequence with an exact string match; when the user is
                    // absent, this is the default 0.
                    var sequence = auditors.Where(a => a.Id == userId).Select(a => a.Sequence).FirstOrDefault();
                    // True when no auditor has a lower Sequence than the user. Example: with
                    // sequences 0 and 1 and the user at 1, the result is false. With the user at
                    // 0, or absent, it is true as long as no sequence is negative.
                    it.IsCurrentAudit = auditors.All(s => s.Sequence >= sequence);
                }

                return it;
            }).ToList();
        // Counts with the same filters as the list query. A filter changed in one query must also
        // be changed in the other, or Total will not match the rows.
        var total = await this._repository.AsQueryable()
            .WhereIF(request.ApplyState.HasValue, it => it.PurchaseState == request.ApplyState)
            .WhereIF(request.Month > 0, it => it.Month == request.Month)
            .Where(it => it.InSource == request.InSource)
            .WhereIF(request.BelongDepartment.HasVal(), it => it.BelongDepartment.Contains(request.BelongDepartment))
            .WhereIF(request.PurchaseState.HasValue, it => request.PurchaseState.Value.Equals(it.PurchaseState))
            .WhereIF(request.BatchNo.HasVal(), it => it.BatchNo.Contains(request.BatchNo.Trim()))
            .WhereIF(request.StartDate.HasVal(), it => it.SubmitDate >= request.StartDate)
            .WhereIF(request.EndDate.HasVal(), it => it.SubmitDate <= request.EndDate.Value.AddDays(1))
            .WhereIF(request.Keyword.HasVal(),
                it => it.BatchNo.Contains(request.Keyword.Trim()) || it.No.Contains(request.Keyword.Trim()))
            .OrderByDescending(it => it.CreateTime)
            .Select<PurchasePlanItemResponse>().CountAsync(cancellationToken).ConfigureAwait(false);
        return new PagedList<PurchasePlanItemResponse>
        {
            Items = itemDatas,
            Page = request.Page,
            PageSize = request.Size,
            Total = total
        };
    }

    /// <summary>
    /// 采购计划审核列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("采购计划审核列表")]
    [ApiDescriptionSettings(Name = "GetPlans"), HttpPost]
    public async Task<IPagedList<PurchasePlanItemResponse>> GetPlansAsync(PurchasePlanRequest request,
        CancellationToken cancellationToken = default)
    {
        // Uses ToString on the user id, which gives null when no user is attached. The
        // auditor-slot filters below compare against this value.
        var userId = this.User?.UserId.ToString();
        // AuditType 0 keeps plans where the user holds any of the four slots. Values 1 to 4 keep
        // plans where the user holds that slot and its Result is still 0. Other values add no
        // auditor filter. Unplanned plans are excluded, and InSource must match.
        var datas = await _repository.AsQueryable().WhereIF(request.ApplyState.HasValue,
                it => it.PurchaseState == request.ApplyState)
            .WhereIF(request.Month > 0, it => it.Month == request.Month)
            .WhereIF(request.BelongDepartment.HasVal(), it => it.BelongDepartment.Contains(request.BelongDepartment))
            .WhereIF(request.PurchaseState.HasValue, it => request.PurchaseState.Value.Equals(it.PurchaseState))
            .WhereIF(request.BatchNo.HasVal(), it => it.BatchNo.Contains(request.BatchNo.Trim()))
            .WhereIF(request.StartDate.HasVal(), it => it.SubmitDate >= request.StartDate)
            .WhereIF(request.EndDate.HasVal(), it => it.SubmitDate <= request.EndDate.Value.AddDays(1))
            .WhereIF(request.AuditType is 0,
                it => it.Audit1UserId == userId || it.Audit2UserId == userId || it.Audit3UserId == userId ||
                      it.Audit4UserId == userId)
            .WhereIF(request.AuditType is 1, it => it.Audit1UserId == userId && it.Audit1Result == 0)
            .WhereIF(request.AuditType is 2, it => it.Audit2UserId == userId && it.Audit2Result == 0)
            .WhereIF(request.AuditType is 3, it => it.Audit3UserId == userId && it.Audit3Result == 0)
            .WhereIF(request.AuditType is 4, it => it.Audit4UserId == userId && it.Audit4Result == 0)
            .WhereIF(request.Keyword.HasVal(),
                it => it.BatchNo.Contains(request.Keyword.Trim()) || it.No.Contains(request.Keyword.Trim()))
            .Where(it => it.PurchaseState != PurchasePlanStatus.Unplanned)
            .WhereIF(request.Month > 0, it => it.Month == request.Month)
            .Where(it => it.InSource == request.InSource)
            .OrderBy(it => it.SubmitDate)
            .OrderBy(it => it.SubmitDate, OrderByType.Desc)
            .Select<PurchasePlanItemResponse>().ToListAsync(cancellationToken).ConfigureAwait(false);
        // Unlike GetMyPlansAsync, IsOpen is not reset first, and no RoleId value is exempt from
        // the role-list check.
        var itemDatas = datas
            .Select(it =>
            {
                var roleListJson = it.RoleList;
                if (!string.IsNullOrWhiteSpace(roleListJson))
                {
                    var auditors = roleListJson.FromJsonStr<List<Auditor>>().Select(a =>
                    {
                        return new Auditor<string>
                        {
                            Id = a.Id.AsString(),
                            Name = a.Name,
                            Sequence = a.Sequence,
                            IsApprover = a.IsApprover,
                            RoleId = a.RoleId
                        };
                    }).ToList();
                    // IsOpen uses case-insensitive membership, while the Sequence lookup on the
                    // next line uses an exact match.
                    it.IsOpen = auditors.Any(a => string.Equals(a.Id, userId, StringComparison.OrdinalIgnoreCase));
                    var sequence = auditors.Where(a => a.Id == userId).Select(a => a.Sequence).FirstOrDefault();
                    // Example: with auditors at 0, 1 and 2 and the user at 2, the result is false.
                    // Only the user at the lowest sequence, or a user absent from the list, gets
                    // true.
                    it.IsCurrentAudit = auditors.All(s => s.Sequence >= sequence);
                }

                return it;
            }).ToList();
        // Repeats the list filters for the count; keep both queries in step so that Total matches
        // the rows.
        var total = await this._repository.AsQueryable().WhereIF(request.ApplyState.HasValue,
                it => it.PurchaseState == request.ApplyState)
            .WhereIF(request.Month > 0, it => it.Month == request.Month)
            .WhereIF(request.BelongDepartment.HasVal(), it => it.BelongDepartment.Contains(request.BelongDepartment))
            .WhereIF(request.PurchaseState.HasValue, it => request.PurchaseState.Value.Equals(it.PurchaseState))
            .WhereIF(request.BatchNo.HasVal(), it => it.BatchNo.Contains(request.BatchNo.Trim()))
            .WhereIF(request.StartDate.HasVal(), it => it.SubmitDate >= request.StartDate)
            .WhereIF(request.EndDate.HasVal(), it => it.SubmitDate <= request.EndDate.Value.AddDays(1))
            .WhereIF(request.AuditType is 0,
                it => it.Audit1UserId == userId || it.Audit2UserId == userId || it.Audit3UserId == userId ||
                      it.Audit4UserId == userId)
            .WhereIF(request.AuditType is 1, it => it.Audit1UserId == userId && it.Audit1Result == 0)
            .WhereIF(request.AuditType is 2, it => it.Audit2UserId == userId && it.Audit2Result == 0)
            .WhereIF(request.AuditType is 3, it => it.Audit3UserId == userId && it.Audit3Result == 0)
            .WhereIF(request.AuditType is 4, it => it.Audit4UserId == userId && it.Audit4Result == 0)
            .WhereIF(request.Keyword.HasVal(),
                it => it.BatchNo.Contains(request.Keyword.Trim()) || it.No.Contains(request.Keyword.Trim()))
            .Where(it => it.PurchaseState != PurchasePlanStatus.Unplanned)
            .WhereIF(request.Month > 0, it => it.Month == request.Month)
            .Where(it => it.InSource == request.InSource)
            .OrderBy(it => it.SubmitDate)
            .OrderBy(it => it.SubmitDate, OrderByType.Desc)
            .CountAsync(cancellationToken).ConfigureAwait(false);
        return new PagedList<PurchasePlanItemResponse>
        {
            Items = itemDatas,
            Page = request.Page,
            PageSize = request.Size,
            Total = total
        };
    }

    /// <summary>
    /// 重新发起计划
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [UnitOfWork]
    [DisplayName("重新发起计划")]
    [ApiDescriptionSettings(Name = "Reinitiate"), HttpPost]
    public async Task<bool> ReinitiateAsync(ReinitiatePlanRequest request, CancellationToken cancellationToken = default)
    {
        var id = request.Id;

        // 处理明细
        var ids = request.Items.Select(it => it.DeepId);
        // Loads the requisitions named in the request. Unlike CreatePlanAsync, their
        // PurchaseBatchId and BatchNo are left as they are.
        var items = await this._provider.GetRequiredService<ISqlSugarRepository<PurchaseDeepen>>()
            .AsQueryable().Where(it => ids.Contains(it.Id))
            .ToListAsync(cancellationToken).ConfigureAwait(false);
        // Set to true whenever a requisition field is changed; its final value decides whether
        // anything is written.
        var isUpdate = false;
        items.ForEach(item =>
        {
            isUpdate = false;
            // Each row is forced back to InPlan, Inflowed and Unplanned, the states that
            // CreatePlanAsync sets and that the audit methods select on.
            if (item.ApplyState != ApplyStatus.InPlan)
            {
                item.ApplyState = ApplyStatus.InPlan;
                isUpdate = true;
            }

            if (item.Status != PurchaseRequisitionStatus.Inflowed)
            {
                item.Status = PurchaseRequisitionStatus.Inflowed;
                isUpdate = true;
            }

            if (item.PlanStatus != PurchasePlanStatus.Unplanned)
            {
                item.PlanStatus = PurchasePlanStatus.Unplanned;
                isUpdate = true;
            }

            var it = request.Items.FirstOrDefault(it => it.DeepId == item.Id);
            if (it.HasVal())
            {
                // A new unit price is taken only when it is positive and differs from the stored
                // one; zero or negative prices in the request are ignored.
                if (it.HasVal() && it.EstimatedSinglePrice > 0 &&
                    item.EstimatedSinglePrice != it.EstimatedSinglePrice)
                {
                    item.EstimatedSinglePrice = it.EstimatedSinglePrice;
                    isUpdate = true;
                }

                // A plan arrival date is taken only when the request supplies one.
                if (it.HasVal() && it.PlanArrive.HasVal() && item.PlanArrive != it.PlanArrive)
                {
                    item.PlanArrive = it.PlanArrive;
                    isUpdate = true;
                }

                // A positive quantity overwrites PurchaseNum, RealPurchaseNum and AuditPurchaseNum
                // together. This keeps the real and audited counts equal, which AgreeAsync and
                // RejectAsync require before they accept a decision.
                if (it.HasVal() && it.PurchaseNum > 0)
                {
                    if (item.PurchaseNum != it.PurchaseNum)
                    {
                        item.PurchaseNum = it.PurchaseNum;
                        isUpdate = true;
                    }

                    if (item.RealPurchaseNum != it.PurchaseNum)
                    {
                        item.RealPurchaseNum = it.PurchaseNum;
                        isUpdate = true;
                    }

                    if (item.AuditPurchaseNum != it.PurchaseNum)
                    {
                        item.AuditPurchaseNum = it.PurchaseNum;
                        isUpdate = true;
                    }
                }

                if (isUpdate)
                {
                    // The total is recomputed from the current price and PurchaseNum, e.g. price 8
                    // and quantity 5 give 40. This happens for any change, whether to state,
                    // price, date or quantity.
                    item.EstimatedTotalPrice = item.EstimatedSinglePrice * item.PurchaseNum;
                }
            }
        });
        // Returns false without any database write when the flag is false after the loop.
        if (!isUpdate) return false;
        // The result is true when the bulk update changed at least one row.
        var result = await this._provider.GetRequiredService<ISqlSugarRepository<PurchaseDeepen>>()
            .AsUpdateable(items).ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);

        var totalNum = items.Sum(it => it.PurchaseNum);
        var estimatedTotalPrice = items.Sum(it => it.EstimatedTotalPrice);

        // Rebuilds the auditor list exactly as CreatePlanAsync does: each auditor gets its row's
        // Sequence, an empty fourth slot is skipped, and users are merged by id with their lowest
        // Sequence.
        var summaryItems = items.Select(it => new SimpleAuditor
        {
            Sequence = it.Sequence, Id = it.Audit1UserId, Name = it.Audit1UserName ?? "", IsApprover = false
        }).Union(items.Select(it => new SimpleAuditor
            {
                Sequence = it.Sequence, Id = it.Audit2UserId, Name = it.Audit2UserName ?? "", IsApprover = false
            }))
            .Union(items.Select(it => new SimpleAuditor
                {
                    Sequence = it.Sequence, Id = it.Audit3UserId, Name = it.Audit3UserName ?? "", IsApprover = false
                }))
            .Union(items.Where(it => it.Audit4UserId.HasVal())
                .Select(it => new SimpleAuditor
                {
                    Sequence = it.Sequence, Id = it.Audit4UserId, Name = it.Audit4UserName ?? "",
                    IsApprover = false
                }))
            .Select(it =>
            {
                return new Auditor<string>
                {
                    Id = it.Id,
                    Name = it.Name,
                    Sequence = it.Sequence,
                    IsApprover = it.IsApprover,
                    RoleId = it.RoleId,
                };
            })
            .OrderBy(a => a.Sequence)
            .GroupBy(a => a.Id)
            .Select(g => new Auditor<string>
            {
                Id = g.Key,
                Name = g.First().Name,
                Sequence = g.Min(x => x.Sequence),
                IsApprover = g.Any(x => x.IsApprover),
                RoleId = g.First().RoleId
            }).ToList();

        var summaryAuditors = summaryItems.Select(it => new SimpleAudit
        {
            Id = it.Id.AsLong(),
            Name = it.Name,
            Sequence = it.Sequence,
            RoleId = it.RoleId,
            IsApprover = it.IsApprover,
        }).ToList();

        // With no auditors, only the requisition update counts toward the result; the batch row is
        // not touched.
        if (summaryAuditors.Count > 0)
        {
            // Slot values follow the CreatePlanAsync rule: slot N holds the first auditor with
            // Sequence N-1, with default values where no such auditor exists.
            var audit1UserId = summaryAuditors.Where(it => it.Sequence == 0).Select(it => it.Id).FirstOrDefault()
                .AsString();
            var audit1UserName = summaryAuditors.Where(it => it.Sequence == 0).Select(it => it.Name).FirstOrDefault();
            var audit1RoleId = summaryAuditors.Where(it => it.Sequence == 0).Select(it => it.RoleId).FirstOrDefault();
            var audit2UserId = summaryAuditors.Where(it => it.Sequence == 1).Select(it => it.Id).FirstOrDefault()
                .AsString();
            var audit2UserName = summaryAuditors.Where(it => it.Sequence == 1).Select(it => it.Name).FirstOrDefault();
            var audit2RoleId = summaryAuditors.Where(it => it.Sequence == 1).Select(it => it.RoleId).FirstOrDefault();
            var audit3UserId = summaryAuditors.Where(it => it.Sequence == 2).Select(it => it.Id).FirstOrDefault()
                .AsString();
            var audit3UserName = summaryAuditors.Where(it => it.Sequence == 2).Select(it => it.Name).FirstOrDefault();
            var audit3RoleId = summaryAuditors.Where(it => it.Sequence == 2).Select(it => it.RoleId).FirstOrDefault();
            var audit4UserId = summaryAuditors.Where(it => it.Sequence == 3).Select(it => it.Id).FirstOrDefault()
                .AsString();
            var audit4UserName = summaryAuditors.Where(it => it.Sequence == 3).Select(it => it.Name).FirstOrDefault();
            var audit4RoleId = summaryAuditors.Where(it => it.Sequence == 3).Select(it => it.RoleId).FirstOrDefault();
            // Auditing restarts at sequence 0, with the Audit1 user as the next auditor.
            var nextAuditSequence = 0;
            var nextAuditUserId = summaryAuditors.Where(it => it.Sequence == 0).Select(it => it.Id).FirstOrDefault()
                .AsString();
            var nextAuditUserName = summaryAuditors.Where(it => it.Sequence == 0).Select(it => it.Name).FirstOrDefault();
            // The same single-entry ExtData as in CreatePlanAsync: keyed by the smallest
            // PurchasePlanStatus value and holding the auditor list as JSON.
            var ExtData = new Dictionary<long, string>
            {
                {
                    Enum.GetValues<PurchasePlanStatus>().ToList().Min(it => (int)it).AsLong(),
                    summaryAuditors.Select(it => new AuditorDto
                    {
                        Sequence = it.Sequence,
                        Id = it.Id.AsLong(),
                        Name = it.Name,
                        IsApprover = it.IsApprover,
                        OrgNames = it.OrgNames,
                        RoleId = it.RoleId,
                        RoleName = it.RoleName,
                    }).ToJsonStr()
                }
            };
            // A fresh log in the Unplanned state for the current user and time.
            var log = new PlanLog
            {
                PurchasePlanStatus = PurchasePlanStatus.Unplanned,
                DeviceId = App.User.DeviceId,
                DepartmentId = App.User.DepartmentId,
                DepartmentName = App.User.DepartmentName,
                SubmitTime = DateTime.Now,
            }.ToJsonStr();
            // Resets the batch to Unplanned with the new auditor slots in one statement. The Where
            // clause matches only while the stored PurchaseState is Nonexistent; for a batch in
            // any other state nothing is written and result2 is false. The slots' Result, Sign and
            // Remark columns are not set here.
            var result2 = await this._repository.AsUpdateable().SetColumns(it => it.PurchaseState ==
                        PurchasePlanStatus.Unplanned).SetColumns(it => it.Audit1UserId == audit1UserId)
                    .SetColumns(it => it.Audit1UserName == audit1UserName).SetColumns(it => it.Audit1RoleId == audit1RoleId)
                    .SetColumns(it => it.Audit2UserId == audit2UserId).SetColumns(it => it.Audit2UserName == audit2UserName)
                    .SetColumns(it => it.Audit2RoleId == audit2RoleId).SetColumns(it => it.Audit3UserId == audit3UserId)
                    .SetColumns(it => it.Audit3UserName == audit3UserName).SetColumns(it => it.Audit3RoleId == audit3RoleId)
                    .SetColumns(it => it.Audit4UserId == audit4UserId).SetColumns(it => it.Audit4UserName == audit4UserName)
                    .SetColumns(it => it.Audit4RoleId == audit4RoleId).SetColumns(it => it.AuditSequence == 0)
                    .SetColumns(it => it.AuditDays == request.AuditDays).SetColumns(it => it.NextAuditSequence == nextAuditSequence)
                    .SetColumns(it => it.NextAuditUserId == nextAuditUserId).SetColumns(it => it.NextAuditUserName == nextAuditUserName)
                    .SetColumns(it => it.ExtData == ExtData).SetColumns(it => it.Log == log)
                    .Where(it => it.Id == request.Id && it.PurchaseState == PurchasePlanStatus.Nonexistent)
                    .ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
            // True when either the requisitions or the batch changed.
            return result || result2;
        }

        return result;
    }

    /// <summary>
    /// 采购计划详情
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <param name="merge">是否合并</param>
    /// <param name="id">计划Id</param>
    /// <returns></returns>
    [DisplayName("采购计划详情")]
    [ApiDescriptionSettings(Name = "GetDetail"), HttpGet]
    public async Task<PurchasePlanResponse> GetDetailAsync([FromQuery] long id, [FromQuery] bool merge = false,
        CancellationToken cancellationToken = default)
    {
        // Projects the batch header for the given id; SqlSugar's FirstAsync yields null when no
        // row matches.
        var response = await this._repository.AsQueryable().Where(it => it.Id == id).Select(it => new
                PurchasePlanResponse
                {
                    Id = it.Id,
                    BatchNo = it.BatchNo,
                    No = it.No,
                    Version = it.Version,
                    BelongDepartment = it.BelongDepartment,
                    BelongProjectName = it.BelongProjectName,
                    BelongTeam = it.BelongTeam,
                    EnglishAddr = it.EnglishAddr,
                    ChinaPersonName = it.ChinaPersonName,
                    ChinaPersonMobile = it.ChinaPersonMobile,
                    LocalWarehouseAdminName = it.LocalWarehouseAdminName,
                    LocalWarehouseAdminMobile = it.LocalWarehouseAdminMobile,
                    SubmitDate = it.SubmitDate,
                    FinishPercent = it.FinishPercent,
                    Audit1Sign = it.Audit1Sign,
                    Audit2Sign = it.Audit2Sign,
                    Audit3Sign = it.Audit3Sign,
                    Audit4Sign = it.Audit4Sign,
                    EstimatedTotalPrice = it.EstimatedTotalPrice,
                    PurchaseState = it.PurchaseState,
                }
            )
            .FirstAsync(cancellationToken)
            .ConfigureAwait(false);
        // A missing plan raises ErrorCode.B0005.
        if (response == null) throw Oops.Oh(ErrorCode.B0005);
        // With merge set to true, lines are grouped by material, unit price, provider and apply
        // state inside GetPurchasePlanItemsAsync.
        response.Items =
            await this.GetPurchasePlanItemsAsync(response.Id, merge, cancellationToken).ConfigureAwait(false);
        // The stored EstimatedTotalPrice is replaced by the sum of line totals whose ApplyState is
        // not Cancelled. Example: lines of 40 and 60 plus a cancelled 25 give 100. This also gives
        // a real total for plans that CreatePlanAsync stored with 0.
        response.EstimatedTotalPrice =
            response.Items.Where(it => it.ApplyState != ApplyStatus.Cancelled).Sum(it => it.EstimatedTotalPrice);
        response.Processes =
            await this.GetProcessItemsAsync(response.Id, cancellationToken).ConfigureAwait(false);
        return response;
    }

    /// <summary>
    /// 获取审核主体类型
    /// </summary>
    public virtual SubjectType SubjectType => SubjectType.PurchaseBatch;

    /// <summary>
    /// 获取状态类型
    /// </summary>
    public virtual Type StatusType => typeof(PurchasePlanStatus);

    /// <summary>
    /// 检查是否可以审核
    /// </summary>
    /// <param name="id"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [NonAction]
    public Task<bool> CheckAsync(long id, CancellationToken cancellationToken = default)
    {
        // True only for an existing plan in Unplanned or Pending; the audit methods repeat this
        // test before they change state.
        return this._repository.IsAnyAsync(
            it => it.Id == id &&
                  (it.PurchaseState == PurchasePlanStatus.Unplanned ||
                   it.PurchaseState == PurchasePlanStatus.Pending), cancellationToken);
    }

    /// <summary>
    /// 驳回（非默认接口，自定义审核）
    /// </summary>
    /// <param name="request">审核请求</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>是否成功驳回</returns>
    [NonAction]
    public async Task<(bool, int)> RejectAsync(RejectAuditRequest request,
        CancellationToken cancellationToken = default)
    {
        // Rejection moves the plan to Cancelled. The same value is returned as the status code
        // whether the call succeeds or fails.
        var targetStatus = PurchasePlanStatus.Cancelled;
        // Blocks rejection when an apply list references this plan through AppSource, unless that
        // apply list's AppSource equals its own AppSourceId.
        var apply = await this._provider.GetRequiredService<ISqlSugarRepository<ApplyList>>().IsAnyAsync(
            it => it.AppSource == request.Id && it.AppSource != it.AppSourceId, cancellationToken);
        if (apply) throw Oops.Oh("创建了申购单无法审核");
        // Blocks the decision while any linked requisition has a RealPurchaseNum different from
        // its AuditPurchaseNum; ReinitiateAsync sets the two equal.
        var requestsExists = await this._provider.GetRequiredService<ISqlSugarRepository<PurchaseDeepen>>()
            .IsAnyAsync(
                it => it.PurchaseBatchId == request.Id &&
                      it.RealPurchaseNum != it.AuditPurchaseNum, cancellationToken);
        if (requestsExists) throw Oops.Oh("存在真实采购数量与审核数量不一致不允许审核通过");

        // Records the auditor in the slot chosen by request.AuditType. When the plan row did not
        // change, the method stops before any state change.
        var success = await this.UpdatePurchaseBatchAuditInfoAsync(request, cancellationToken).ConfigureAwait(false);
        if (!success) return (false, (int)targetStatus);

        // Continues only while the plan is Unplanned or Pending, as CheckAsync allows.
        if (!await this._repository.IsAnyAsync(it => it.Id == request.Id && (it.PurchaseState == PurchasePlanStatus.Unplanned || it.PurchaseState == PurchasePlanStatus.Pending), cancellationToken))
            return (false, (int)targetStatus);

        // 更新采购深化状态为未满足
        var nextAuditSequence = request.Sequence + 1;

        // Sets the plan to Cancelled and NextAuditSequence to Sequence+1, e.g. a decision at
        // sequence 0 stores 1. The column is skipped only when Sequence+1 is not positive.
        await this._repository.AsUpdateable()
            .SetColumns(it => it.PurchaseState == targetStatus)
            .SetColumnsIF(nextAuditSequence > 0,
                it => it.NextAuditSequence == nextAuditSequence)
            .Where(it => it.Id == request.Id)
            .ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);

        // Only requisitions still Inflowed move to CancelOffLine with PlanStatus Cancelled; rows
        // already in another status keep it.
        await this._provider.GetRequiredService<ISqlSugarRepository<PurchaseDeepen>>().AsUpdateable()
            .SetColumns(it => it.Status == PurchaseRequisitionStatus.CancelOffLine)
            .SetColumns(it =>
                it.PlanStatus == PurchasePlanStatus.Cancelled)
            .Where(it => it.PurchaseBatchId == request.Id && it.Status == PurchaseRequisitionStatus.Inflowed)
            .ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);

        // 发送审核消息
        var messageService = this._provider.GetRequiredService<IMessageService>();
        // Sends the message with the next sequence. A null UserId is sent as 0, and so is the
        // ProjectId when no user is attached.
        await messageService.SendPurchasePlanAuditAsync(new SendAuditMessageRequest
        {
            Ids = [request.Id],
            AuditId = request.UserId ?? 0,
            AuditName = request.UserName,
            Sequence = request.Sequence + 1,
            ProjectId = this.User?.ProjectId ?? 0
        }, cancellationToken).ConfigureAwait(false);
        return (true, (int)targetStatus);
    }

    /// <summary>
    /// 通过（非默认接口，自定义审核）
    /// </summary>
    /// <param name="request">审核请求</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>是否成功通过</returns>
    [NonAction]
    public async Task<(bool, int)> AgreeAsync(AgreeAuditRequest request,
        CancellationToken cancellationToken = default)
    {
        // Approval moves the plan to Pending, which is also the returned status code. Unlike
        // RejectAsync, existing apply lists do not block it.
        var targetStatus = PurchasePlanStatus.Pending;
        // The same quantity check as in RejectAsync: any linked requisition whose real and audited
        // quantities differ stops the approval with an exception.
        var requestsExists = await this._provider.GetRequiredService<ISqlSugarRepository<PurchaseDeepen>>()
            .IsAnyAsync(
                it => it.PurchaseBatchId == request.Id &&
                      it.RealPurchaseNum != it.AuditPurchaseNum, cancellationToken);
        if (requestsExists) throw Oops.Oh("存在真实采购数量与审核数量不一致不允许审核通过");
        // Writes the auditor's slot first; if that changes nothing, the method returns false and
        // leaves the plan state alone.
        var success = await this.UpdatePurchaseBatchAuditInfoAsync(request, cancellationToken).ConfigureAwait(false);
        if (!success) return (false, (int)targetStatus);

        // Proceeds only while the plan is Unplanned or Pending, the same test as CheckAsync; a
        // plan in any other state returns false.
        if (!await this._repository.IsAnyAsync(it => it.Id == request.Id && (it.PurchaseState == PurchasePlanStatus.Unplanned || it.PurchaseState == PurchasePlanStatus.Pending), cancellationToken))
            return (false, (int)targetStatus);

        // 更新采购深化状态为已满足
        var nextAuditSequence = request.Sequence + 1;

        // The same update as in RejectAsync but to Pending: NextAuditSequence becomes Sequence+1
        // when that is positive.
        await this._repository.AsUpdateable()
            .SetColumns(it => it.PurchaseState == targetStatus)
            .SetColumnsIF(nextAuditSequence > 0,
                it => it.NextAuditSequence == nextAuditSequence)
            .Where(it => it.Id == request.Id)
            .ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);

        // Inflowed requisitions become ForecastOffLine with PlanStatus Pending; other requisitions
        // are untouched.
        await this._provider.GetRequiredService<ISqlSugarRepository<PurchaseDeepen>>().AsUpdateable()
            .SetColumns(it => it.Status == PurchaseRequisitionStatus.ForecastOffLine)
            .SetColumns(it =>
                it.PlanStatus == PurchasePlanStatus.Pending)
            .Where(it => it.PurchaseBatchId == request.Id && it.Status == PurchaseRequisitionStatus.Inflowed)
            .ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);

        // 发送审核消息
        var messageService = this._provider.GetRequiredService<IMessageService>();
        await messageService.SendPurchasePlanAuditAsync(new SendAuditMessageRequest
        {
            Ids = [request.Id],
            AuditId = request.UserId ?? 0,
            AuditName = request.UserName,
            Sequence = request.Sequence + 1,
            ProjectId = this.User?.ProjectId ?? 0
        }, cancellationToken).ConfigureAwait(false);

        return (true, (int)targetStatus);
    }

    /// <summary>
    /// 提交后审核（待审核状态的非默认接口）
    /// </summary>
    /// <param name="request">审核请求</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>是否成功提交审核</returns>
    [NonAction]
    public async Task<(bool, int)> NextAsync(NextAuditRequest request,
        CancellationToken cancellationToken = default)
    {
        // Commit sets the plan to Committed without checking its current state or any auditor
        // slot.
        var targetStatus = PurchasePlanStatus.Committed;

        // 更新采购深化状态为已提交
        var result = await this._repository.AsUpdateable()
            .SetColumns(it => it.PurchaseState == targetStatus)
            .Where(it => it.Id == request.Id)
            .ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);

        // Returns false when no plan row has this id or nothing changed; in that case the
        // requisitions are left alone.
        if (!result) return (false, (int)targetStatus);

        // Only the PlanStatus of Inflowed requisitions changes; their Status stays Inflowed.
        await this._provider.GetRequiredService<ISqlSugarRepository<PurchaseDeepen>>().AsUpdateable()
            .SetColumns(it => it.PlanStatus == targetStatus)
            .Where(it => it.PurchaseBatchId == request.Id && it.Status == PurchaseRequisitionStatus.Inflowed)
            .ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);

        return (true, (int)targetStatus);
    }

    /// <summary>
    /// 深化选项列表
    /// </summary>
    /// <param name="request">查询请求参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>匹配条件的记录集合</returns>
    [DisplayName("深化选项列表")]
    [ApiDescriptionSettings(Name = "batchOptions"), HttpPost]
    public async Task<IEnumerable<PurchaseBatchOptionsVoResponse>> GetBatchOptionsAsync(
        PurchaseBatchParamRequest request, CancellationToken cancellationToken = default)
    {
        // Returns only id and batch number. It filters by InSource when given and by a trimmed
        // BatchNo substring when that is not empty, and applies no ordering.
        return await _repository.AsQueryable()
            .WhereIF(request.InSource.HasValue, b => b.InSource == request.InSource.Value)
            .WhereIF(!request.BatchNo.IsEmpty(), b => b.BatchNo.Contains(request.BatchNo.Trim()))
            .Select(b => new PurchaseBatchOptionsVoResponse()
            {
                Id = b.Id, BatchNo = b.BatchNo
            })
            .ToListAsync(cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// APP 我的采购审核分页列表
    /// </summary>
    /// <param name="request">查询参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>分页结果</returns>
    [DisplayName("APP--采购审核--我的审核")]
    [ApiDescriptionSettings(Name = "queryAppMyPurchaseAudit"), HttpPost]
    public async Task<IPagedList<PurchaseDeepenMyListVoResponse>> QueryAppMyPurchaseAuditAsync(
        PagePurchaseDeepenRequest request,
        CancellationToken cancellationToken = default)
    {
        // ToPageListAsync fills this with the count of all matching rows before paging.
        RefAsync<int> _total = 0;
        // The user id as a string; it is matched against the four slot columns and copied into
        // each row as CurrentUserId.
        string _userId = this.User.UserId.ToString();
        // Lists Pending plans where the current user holds any of the four slots, newest first,
        // whatever that slot's Result is. StartTime comes from DeepenTime and ApplyState from
        // PurchaseState.
        var items = await this._repository.AsQueryable()
            .Where(s => s.PurchaseState == PurchasePlanStatus.Pending)
            .Where(s => s.Audit1UserId == _userId || s.Audit2UserId == _userId || s.Audit3UserId == _userId ||
                        s.Audit4UserId == _userId)
            .OrderByDescending(s => s.CreateTime)
            .Select<PurchaseDeepenMyListVoResponse>(s => new PurchaseDeepenMyListVoResponse
            {
                Id = s.Id,
                BatchNo = s.BatchNo,
                EstimatedTotalPrice = s.EstimatedTotalPrice,
                ApplyState = s.PurchaseState,
                StartTime = s.DeepenTime,
                CreateTime = s.CreateTime,
                AuditDays = s.AuditDays,
                Audit1UserId = s.Audit1UserId,
                Audit1UserName = s.Audit1UserName,
                Audit1Result = s.Audit1Result,
                Audit2UserId = s.Audit2UserId,
                Audit2UserName = s.Audit2UserName,
                Audit2Result = s.Audit2Result,
                Audit3UserId = s.Audit3UserId,
                Audit3UserName = s.Audit3UserName,
                Audit3Result = s.Audit3Result,
                Audit4UserId = s.Audit4UserId,
                Audit4UserName = s.Audit4UserName,
                Audit4Result = s.Audit4Result,
                CurrentUserId = _userId
            })
            .ToPageListAsync(request.Page, request.Size, _total, cancellationToken)
            .ConfigureAwait(false);
        return new PagedList<PurchaseDeepenMyListVoResponse>
        {
            Items = items,
            Page = request.Page,
            PageSize = request.Size,
            Total = _total
        };
    }

    /// <summary>
    /// 获取指定采购深化合并为采购批次明细项列表，若传入的 merge 则进行对当前集合按采购物料品类进行归集合并统计
    /// </summary>
    /// <param name="purchaseBatchId">采购深化合并为采购批次 Id</param>
    /// <param name="merge">是否合并</param>
    /// <param name="cancellationToken"></param>
    /// <returns>返回采购深化合并为采购批次明细项列表，若传入的 merge 则进行对当前集合按采购物料品类进行归集合并统计</returns>
    private async Task<List<PurchasePlanItem>> GetPurchasePlanItemsAsync(long purchaseBatchId, bool merge = false,
        CancellationToken cancellationToken = default)
    {
        // Loads every requisition of the batch with left joins to its material, its provider and
        // its material type; the type is joined through the material's MaterialTypeId. Each joined
        // entity is kept for the mapping below.
        var items = await _provider.GetRequiredService<ISqlSugarRepository<PurchaseDeepen>>().AsQueryable()
            .Where(it => it.PurchaseBatchId == purchaseBatchId)
            .LeftJoin<MaterialNameList>((sub, materialNameList) => sub.MaterialNameListId == materialNameList.Id)
            .LeftJoin<Provider>((sub, MaterialNameList, Provider) => sub.ProviderId == Provider.Id)
            .LeftJoin<MaterialType>((sub, MaterialNameList, Provider, MaterialType) =>
                MaterialNameList.MaterialTypeId == MaterialType.Id)
            .Select((sub, materialNameList, Provider, MaterialType) => new
            {
                RawData = sub,
                MaterialInfo = materialNameList,
                ProviderInfo = Provider,
                MaterialTypeInfo = MaterialType,
            })
            .ToListAsync(cancellationToken).ConfigureAwait(false);
        // With merge set, lines that share material, unit price, provider and apply state collapse
        // into one line.
        if (merge)
        {
            // Example: two lines for material M at price 10 from provider P merge into PurchaseNum
            // 8 when one has RealPurchaseNum 3 and the other a null RealPurchaseNum with
            // PurchaseNum 5. Audited quantities sum with nulls counted as 0. DeepId, OrderNo and
            // the user fields take the group maximum, PlanArrive takes the earliest date, and the
            // text fields come from the first line.
            return items
                .GroupBy(x => new
                {
                    x.RawData.MaterialNameListId, x.RawData.EstimatedSinglePrice, x.RawData.ProviderId,
                    x.RawData.ApplyState
                })
                .Select(g => new PurchasePlanItem()
                {
                    DeepId = g.Max(it => it.RawData.Id),
                    MaterialId = g.Key.MaterialNameListId,
                    MaterialName = g.First().MaterialInfo.Name,
                    MaterialCode = g.First().MaterialInfo.Code,
                    MaterialTypeId = g.First().MaterialInfo.MaterialTypeId,
                    MaterialTypeName = g.First().MaterialTypeInfo.Name,
                    UnitName = g.First().MaterialInfo.UnitName,
                    PhotoUrl = g.First().MaterialInfo.PhotoUrl,
                    EstimatedSinglePrice = g.Key.EstimatedSinglePrice,
                    PurchaseNum = g.Sum(it => it.RawData.RealPurchaseNum ?? it.RawData.PurchaseNum).ToDecimal(),
                    AuditPurchaseNum = g.Sum(it => (it.RawData.AuditPurchaseNum ?? 0).ToDecimal()).ToDecimal(),
                    EstimatedTotalPrice = g.Sum(it => it.RawData.EstimatedTotalPrice),
                    Usage = g.Max(it => it.RawData.Usage),
                    PlanArrive = g.Min(it => it.RawData.PlanArrive),
                    RealSinglePrice = g.Key.EstimatedSinglePrice,
                    ProviderId = g.Key.ProviderId,
                    ProviderName = g.First().ProviderInfo?.Name,
                    OrderNo = g.Max(it => it.RawData.OrderNo),
                    PickUserId = g.Max(it => it.RawData.CreateUserId),
                    PickUserName = g.Max(it => it.RawData.CreateUserName),
                    ApplyUserId = g.Max(it => it.RawData.ApplyUserId),
                    ApplyUserName = g.Max(it => it.RawData.ApplyUserName),
                    ApplyState = g.Key.ApplyState,
                }).ToList();
        }

        // Without merge, each requisition maps to one line. PurchaseNum prefers RealPurchaseNum,
        // AuditPurchaseNum falls back to 0, and RealSinglePrice copies the estimated price.
        return items.Select(x => new PurchasePlanItem()
            {
                DeepId = x.RawData.Id,
                MaterialId = x.RawData.MaterialNameListId,
                MaterialName = x.MaterialInfo.Name,
                MaterialCode = x.MaterialInfo.Code,
                MaterialTypeId = x.MaterialInfo.MaterialTypeId,
                MaterialTypeName = x.MaterialTypeInfo.Name,
                UnitName = x.MaterialInfo.UnitName,
                PhotoUrl = x.MaterialInfo.PhotoUrl,
                EstimatedSinglePrice = x.RawData.EstimatedSinglePrice,
                PurchaseNum = x.RawData.RealPurchaseNum ?? x.RawData.PurchaseNum,
                AuditPurchaseNum = x.RawData.AuditPurchaseNum ?? 0,
                EstimatedTotalPrice = x.RawData.EstimatedTotalPrice,
                Usage = x.RawData.Usage,
                PlanArrive = x.RawData.PlanArrive,
                RealSinglePrice = x.RawData.EstimatedSinglePrice,
                ProviderId = x.RawData.ProviderId,
                ProviderName = x.ProviderInfo?.Name,
                OrderNo = x.RawData.OrderNo,
                PickUserId = x.RawData.CreateUserId,
                PickUserName = x.RawData.CreateUserName,
                ApplyUserId = x.RawData.ApplyUserId,
                ApplyUserName = x.RawData.ApplyUserName,
                ApplyState = x.RawData.ApplyState
            })
            .ToList();
    }

    /// <summary>
    /// 写入(提交、审核)采购深化流程
    /// </summary>
    /// <param name="batchId">采购深化合并为采购批次 Id</param>
    /// <param name="status"></param>
    /// <param name="cancellationToken"></param>
    private Task<bool> WriteProcessLogAsync(long batchId,
        PurchasePlanStatus status,
        CancellationToken cancellationToken = default)
    {
        // Appends one process row for the batch that records the given status.
        var purchaseBatchProcessRepository =
            _provider.GetRequiredService<ISqlSugarRepository<PurchaseBatchProcess>>();
        // The status description is stored as both Result and Remark, and its numeric value as
        // ApplyState.
        var desc = status.GetDescription();
        var requisitionProcess = new PurchaseBatchProcess
        {
            PurchaseBatchId = batchId,
            ApplyState = (int)status,
            Result = desc,
            Remark = desc
        };
        try
        {
            return purchaseBatchProcessRepository
                .InsertAsync(requisitionProcess, cancellationToken);
        }
        catch (Exception)
        {
            // ignored
        }

        return Task.FromResult(false);
    }

    /// <summary>
    /// 项目名称
    /// </summary>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>项目名称</returns>
    private async Task<string> ProjectNameAsync(CancellationToken cancellationToken = default)
    {
        // Prefers the project name on the current user, trimmed.
        if (this.User is not null && !string.IsNullOrWhiteSpace(this.User.ProjectName))
        {
            return this.User.ProjectName.Trim();
        }

        // GetService returns null when no IProjectClient is registered; the name is then empty.
        var projectClient = this._provider.GetService<IProjectClient>();
        if (projectClient is not null)
            return await projectClient.GetNameAsync(cancellationToken).ConfigureAwait(false);
        return string.Empty;
    }

    /// <summary>
    /// 更新采购计划审核信息（公共方法）
    /// </summary>
    /// <param name="request">审核请求</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>是否更新成功</returns>
    private async Task<bool> UpdatePurchaseBatchAuditInfoAsync(BaseAuditRequest request,
        CancellationToken cancellationToken)
    {
        // The deciding auditor's identity, written into the chosen slot together with the sign and
        // the optional remark.
        string userId = request.UserId.AsString();
        string userName = request.UserName;
        // One action for each slot from 1 to 4. Each sets that slot's user, name, sign and Result
        // to Agreed, and sets the remark only when it is not blank, so an empty remark keeps the
        // stored one.
        var actionMap = new Dictionary<int, Action<IUpdateable<PurchaseBatch>>>
        {
            [1] = it => it.SetColumns(i => i.Audit1UserId == userId)
                .SetColumns(i => i.Audit1UserName == userName)
                .SetColumns(i => i.Audit1Sign == request.Sign)
                .SetColumns(i => i.Audit1Result == (int)AuditResult.Agreed)
                .SetColumnsIF(!string.IsNullOrWhiteSpace(request.Remark), i => i.Audit1Remark == request.Remark),
            [2] = it => it.SetColumns(i => i.Audit2UserId == userId)
                .SetColumns(i => i.Audit2UserName == userName)
                .SetColumns(i => i.Audit2Sign == request.Sign)
                .SetColumns(i => i.Audit2Result == (int)AuditResult.Agreed)
                .SetColumnsIF(!string.IsNullOrWhiteSpace(request.Remark), i => i.Audit2Remark == request.Remark),
            [3] = it => it.SetColumns(i => i.Audit3UserId == userId)
                .SetColumns(i => i.Audit3UserName == userName)
                .SetColumns(i => i.Audit3Sign == request.Sign)
                .SetColumns(i => i.Audit3Result == (int)AuditResult.Agreed)
                .SetColumnsIF(!string.IsNullOrWhiteSpace(request.Remark), i => i.Audit3Remark == request.Remark),
            [4] = it => it.SetColumns(i => i.Audit4UserId == userId)
                .SetColumns(i => i.Audit4UserName == userName)
                .SetColumns(i => i.Audit4Sign == request.Sign)
                .SetColumns(i => i.Audit4Result == (int)AuditResult.Agreed)
                .SetColumnsIF(!string.IsNullOrWhiteSpace(request.Remark), i => i.Audit4Remark == request.Remark)
        };
        // Selects the action by AuditType. A value outside 1 to 4 is not a key, so the dictionary
        // indexer throws KeyNotFoundException. Returns true when the plan row changed.
        return await this._repository.AsUpdateable().Pipe(actionMap[request.AuditType]).Where(it => it.Id == request.Id)
            .ExecuteCommandHasChangeAsync(cancellationToken);
    }


    /// <summary>
    /// Passes the provider to BaseService and keeps it for resolving services per call.
    /// </summary>
    public PurchaseBatchService(IServiceProvider provider, ISqlSugarRepository<PurchaseBatch> repository)
        : base(provider)
    {
        _provider = provider;
        _repository = repository;
    }

    #region 基础接口

    /// <summary>
    /// 获取采购深化合并为采购批次分页列表
    /// </summary>
    /// <param name="request">采购深化合并为采购批次分页查询参数</param>
    /// <param name="cancellationToken">可撤销标记</param>
    /// <returns>采购深化合并为采购批次分页列表</returns>
    [DisplayName("获取采购深化合并为采购批次分页列表")]
    [ApiDescriptionSettings(Name = "page"), HttpPost]
    public virtual async Task<IPagedList<PurchaseBatchItemResponse>> PageAsync(PagePurchaseBatchRequest request,
        CancellationToken cancellationToken = default)
    {
        // Ordering and paging come from the request through OrderBuilder and ToPagedListAsync,
        // which map the rows to PurchaseBatchItemResponse.
        return await this._repository.AsQueryable().OrderBuilder(request)
            .ToPagedListAsync<PurchaseBatch, PurchaseBatchItemResponse>(request, cancellationToken);
    }

    /// <summary>
    /// 获取采购深化合并为采购批次列表
    /// </summary>
    /// <param name="request">采购深化合并为采购批次列表查询参数</param>
    /// <param name="cancellationToken">可撤销标记</param>
    /// <returns>采购深化合并为采购批次列表</returns>
    [DisplayName("获取采购深化合并为采购批次列表")]
    [ApiDescriptionSettings(Name = "list"), HttpPost]
    public virtual async Task<IEnumerable<PurchaseBatchItemResponse>> GetListAsync(ListPurchaseBatchRequest request,
        CancellationToken cancellationToken = default)
    {
        // Projects every batch row to PurchaseBatchItemResponse, with no filter or ordering in the
        // query.
        return await this._repository.AsQueryable().Select<PurchaseBatchItemResponse>()
            .ToListAsync(cancellationToken);
    }

    /// <summary>
    /// 获取单条采购深化合并为采购批次对象实例
    /// </summary>
    /// <param name="request">采购深化合并为采购批次键值查询参数</param>
    /// <returns>采购深化合并为采购批次对象</returns>
    [ApiDescriptionSettings(Name = "Get"), HttpGet]
    [DisplayName("获取单条采购深化合并为采购批次对象实例")]
    public virtual Task<PurchaseBatchResponse> GetAsync([FromQuery] KeyPurchaseBatchRequest request,
        CancellationToken cancellationToken = default)
    {
        // A null request is rejected with ErrorCode.B0000, the same guard the other base
        // operations use.
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.B0000);
        }

        // Yields null when no row has the id, where GetDetailAsync raises B0005 instead.
        return this._repository.AsQueryable().Where(x => x.Id == request.Id).Select<PurchaseBatchResponse>()
            .FirstAsync(cancellationToken);
    }

    /// <summary>
    /// 设置采购深化合并为采购批次
    /// </summary>
    /// <param name="request">采购深化合并为采购批次设置参数</param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Set"), HttpPost]
    [DisplayName("设置采购深化合并为采购批次")]
    public virtual async Task<bool> SetAsync(SetPurchaseBatchRequest request,
        CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.B0000);
        }

        bool result = false;

        // Updates only when the id is positive and the row exists; an unknown positive id falls
        // through to an insert.
        var isUpdate = request.Id > 0 &&
                       await this._repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken)
            ;

        if (isUpdate)
        {
            result = await UpdateAsync(request, cancellationToken);
        }
        else
        {
            // Only the success flag from AddAsync is returned; the new id is not passed on.
            result = (await AddAsync(request, cancellationToken)).Item1;
        }

        return result;
    }

    /// <summary>
    /// 同步采购深化合并为采购批次
    /// </summary>
    /// <param name="request">采购深化合并为采购批次同步请求参数</param>
    /// <param name="cancellationToken">可撤销标记</param>
    /// <returns></returns>
    [NonAction]
    [DisplayName("同步采购深化合并为采购批次")]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetPurchaseBatchRequest> request,
        CancellationToken cancellationToken = default)
    {
        // Starts as a failure, so a request that is neither a delete with a BusinessId nor a
        // request carrying data ends as Fail and returns false.
        var syncResult = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        // A delete takes effect only when a BusinessId is given. A delete message without one
        // writes nothing.
        if (request.IsDeleted && request.BusinessId > 0)
        {
            // A row that is already gone locally counts as deleted, so a redelivered delete succeeds.
            var exists = await this._repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
            // DeleteAsync runs only when the row exists, which keeps its B0005 exception from
            // firing on a redelivered delete.
            syncResult = !exists || await this.DeleteAsync(new KeyPurchaseBatchRequest()
                {
                    Id = request.BusinessId
                }, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        else if (!request.IsDeleted && request.Data.HasVal())
        {
            // A positive BusinessId overrides the payload's own id, so the update targets the
            // local row that BusinessId names.
            if (request.BusinessId > 0) request.Data.Id = request.BusinessId;
            // Updates when the target id exists locally, and inserts otherwise.
            var isUpdate = request.Data.Id > 0 &&
                           await this._repository.IsAnyAsync(
                               x => x.Id == request.Data.Id, cancellationToken);
            if (isUpdate)
            {
                // Copied back so that the result reports the local id.
                request.BusinessId = request.Data.Id;
                syncResult = (await UpdateAsync(request.Data, cancellationToken))
                    ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                    : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                var exists = await AddAsync(request.Data, cancellationToken);
                if (exists.Item1)
                {
                    // The id produced by the insert replaces BusinessId, so the published result
                    // points at the new local row.
                    request.BusinessId = exists.Item2;
                }

                syncResult = exists.Item1
                    ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                    : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
        }

        // Publishes the result only for a success that has a ResultEventId; a success without one
        // still returns false.
        if (syncResult != null && syncResult.SyncStatus == SyncStatus.Success &&
            !string.IsNullOrWhiteSpace(request.ResultEventId))
        {
            await MessageCenter.PublishSyncResultAsync(request.ResultEventId, syncResult, cancellationToken);
            return true;
        }

        return false;
    }

    /// <summary>
    /// 删除采购深化合并为采购批次
    /// </summary>
    /// <param name="request">采购深化合并为采购批次键值删除参数</param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "Delete"), HttpDelete]
    [DisplayName("删除采购深化合并为采购批次")]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyPurchaseBatchRequest request,
        CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.B0000);
        }

        // A missing row raises B0005 instead of returning false.
        if (!await this._repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken))
        {
            throw Oops.Oh(ErrorCode.B0005);
        }

        return await this._repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
    }

    #endregion 基础接口

    #region 公共方法

    /// <summary>
    /// 新增采购深化合并为采购批次
    /// </summary>
    /// <param name="request">采购深化合并为采购批次设置参数</param>
    /// <param name="cancellationToken">可撤销标记</param>
    /// <returns>是否新增成功</returns>
    private async Task<(bool, long)> AddAsync(SetPurchaseBatchRequest request,
        CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.B0000);
        }

        // Mapster maps the request's fields onto a new PurchaseBatch entity.
        var purchaseBatch = request.Adapt<PurchaseBatch>();

        bool result = false;
        if (purchaseBatch.HasVal())
        {
            if (await this._repository.InsertAsync(purchaseBatch, cancellationToken))
            {
                // Success requires both an insert that reports success and a positive Id on the
                // entity afterwards.
                result = purchaseBatch.Id > 0;
            }
        }

        // Returns the new id, or 0 when the insert failed.
        return (result, result ? purchaseBatch.Id : 0);
    }

    /// <summary>
    /// 更新采购深化合并为采购批次
    /// </summary>
    /// <param name="request">采购深化合并为采购批次设置参数</param>
    /// <param name="cancellationToken">可撤销标记</param>
    /// <returns>是否成功更新</returns>
    private async Task<bool> UpdateAsync(SetPurchaseBatchRequest request,
        CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.B0000);
        }

        var purchaseBatch = request.Adapt<PurchaseBatch>();

        bool result = false;
        if (purchaseBatch.HasVal())
        {
            // Null properties are left out of the update, so a partial request cannot clear stored
            // columns; success means at least one row changed.
            result = await this._repository.AsUpdateable(purchaseBatch).IgnoreColumns(ignoreAllNullColumns: true)
                .ExecuteCommandAsync(cancellationToken) > 0;
        }

        return result;
    }

    #endregion

    /// <summary>
    /// 获取最新的计划头信息（列表跟随最新的模板取值）
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取最新的计划头信息")]
    [ApiDescriptionSettings(Name = "GetPlanHeader"), HttpGet]
    public async Task<PlanHeaderResponse> GetPlanHeaderAsync(CancellationToken cancellationToken = default)
    {
        // 获取已有的采购深化合并为采购批次记录
        var result = await _repository.AsQueryable().Where(it => it.InSource == SourceType.ManualSync)
            .OrderByDescending(it => it.CreateTime)
            .Select(it => new PlanHeaderResponse
            {
                BatchNo = it.BatchNo,
                No = it.No,
                Version = it.Version,
                BelongDepartment = it.BelongDepartment,
                BelongProjectName = it.BelongProjectName,
                BelongTeam = it.BelongTeam,
                EnglishAddr = it.EnglishAddr,
                ChinaPersonName = it.ChinaPersonName,
                ChinaPersonMobile = it.ChinaPersonMobile,
                LocalWarehouseAdminName = it.LocalWarehouseAdminName,
                LocalWarehouseAdminMobile = it.LocalWarehouseAdminMobile,
                SubmitDate = it.SubmitDate,
                FinishPercent = it.FinishPercent,
            }).FirstAsync(cancellationToken).ConfigureAwait(false);
        // Uses the most recent ManualSync plan, by CreateTime, as the template for a new header.
        if (result is not null)
        {
            // 记录的字符串均采用新值及自然数规则来

            result.BatchNo = result.BatchNo.ToNew();
            // No and Version pass through ToNew, as BatchNo does above; the other fields are
            // copied from the latest plan unchanged.
            result.No = result.No.ToNew();
            result.Version = result.Version.ToNew();

            // A blank project name on the template is replaced by the result of ProjectNameAsync.
            result.BelongProjectName = string.IsNullOrWhiteSpace(result.BelongProjectName)
                ? await ProjectNameAsync(cancellationToken).ConfigureAwait(false)
                : result.BelongProjectName;

            return result;
        }

        // With no ManualSync plan yet, every text field is empty except the project name, and
        // SubmitDate and FinishPercent keep their defaults.
        return new PlanHeaderResponse
        {
            BatchNo = string.Empty,
            No = string.Empty,
            Version = string.Empty,
            BelongDepartment = string.Empty,
            BelongProjectName = await ProjectNameAsync(cancellationToken).ConfigureAwait(false), BelongTeam = string.Empty,
            EnglishAddr = string.Empty,
            ChinaPersonName = string.Empty,
            ChinaPersonMobile = string.Empty,
            LocalWarehouseAdminName = string.Empty,
            LocalWarehouseAdminMobile = string.Empty
        };
    }
}
