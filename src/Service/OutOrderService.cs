/*
 * Manages warehouse outbound orders. It handles paged and full listing, single get, upsert and
 * delete, applying sync messages, and the audit status changes used by the audit flow. The main
 * batch path, AddWithRecordIdAsync, takes apply IDs and loads matching outbound records joined to
 * their applications. It groups them by the user who created each application and works out each
 * user's audit progress from the apply-scene audit processes. It then builds one order per user,
 * numbered with a project-based prefix, inserts them, and copies the users' apply audit steps into
 * workflow records. The injected repository and provider are shared by all methods; other
 * repositories, the auditors service and the project client are resolved from the provider when
 * needed.
 */
namespace RenneVik.Warehouse.Service;

/// <summary>
///     出库单服务类
/// </summary>
[Description("出库单服务类")]
[DisplayName("出库单服务类")]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
[Audit((long)SubjectType.OutOrder)]
public partial class OutOrderService : BaseService, Furion.DynamicApiController.IDynamicApiController, IOutOrderService, Furion.DependencyInjection.ITransient, IAuditSubjectService
{
    /// <summary>
    /// Used to resolve collaborators on demand: the auditors service, the audit-process and
    /// workflow-record repositories, and the project client.
    /// </summary>
    private readonly IServiceProvider _provider;
    /// <summary>
    /// Repository for OutOrder rows; its Context and Ado are also used for the joined record query
    /// and the raw SQL over the order table.
    /// </summary>
    private readonly ISqlSugarRepository<OutOrder> _repository;

    public OutOrderService(IServiceProvider provider, ISqlSugarRepository<OutOrder> repository)
        : base(provider)
    {
        _provider = provider;
        _repository = repository;
    }

    /// <summary>
    /// These two members describe the audited subject for IAuditSubjectService: the OutOrder
    /// subject type and OutOrderStatus as its status enum.
    /// </summary>
    public virtual SubjectType SubjectType => SubjectType.OutOrder;
    public virtual Type StatusType => typeof(OutOrderStatus);

    /// <summary>
    ///     获取出库单分页列表
    /// </summary>
    /// <param name="request">分页请求参数</param>
    /// <param name="cancellationToken">异步取消令牌</param>
    /// <returns>出库单分页数据</returns>
    [DisplayName("获取出库单分页列表")]
    [ApiDescriptionSettings(Name = "page")]
    [HttpPost]
    public virtual async Task<RenneVik.IPagedList<OutOrderItemResponse>> PageAsync(
        PageOutOrderRequest request,
        CancellationToken cancellationToken = default)
    {
        // 获取指定场景的审计人员列表
        var sceneId = (long)SubjectType.Out;
        // Visibility of unreleased orders is decided by the auditors of the Out scene, not the
        // OutOrder scene.
        IAuditorsService service = _provider.GetRequiredService<IAuditorsService>();
        IEnumerable<Auditor> auditors = await service.GetListAsync(sceneId, cancellationToken).ConfigureAwait(false);
        // prevSequence is the current user's position in the Out-scene chain minus one. For
        // example, an auditor at sequence 3 gives 2; a user not in the list, or an empty list,
        // gives 0.
        var prevSequence = 0;
        if (auditors.HasVal())
        {
            // 获取当前用户在流程中的顺序
            Auditor? item = auditors.FirstOrDefault(it => it.Id == User.UserId);
            // When the user is not an auditor, item?.Sequence - 1 is null and the ?? turns it into
            // 0.
            prevSequence = item?.Sequence - 1 ?? 0;
        }

        // Each AndIF clause joins only when its request field is positive or non-empty. The fixed
        // And clause always shows orders past Pending; Draft and Pending orders are shown only to
        // Out-scene auditors. For non-technicians the right side equals prevSequence, so the
        // comparison always holds. For technicians prevSequence must be at most 1: sequence 2
        // passes, sequence 3 (prevSequence 2) does not. CreateRange's first and last elements are
        // inclusive bounds on CreateTime.
        SqlSugar.Expressionable<OutOrder> queryable = SqlSugar.Expressionable.Create<OutOrder>()
           .AndIF(request.Id > 0, x => x.Id == request.Id)
           .AndIF(request.ApplyUserId > 0, x => x.ApplyUserId == request.ApplyUserId)
           .AndIF(request.Status > 0, x => x.Status == request.Status)
           .And(x => x.Status > OutOrderStatus.Pending ||
                      (auditors.Any(it => it.Id == User.UserId) &&
                       prevSequence <= (AuditorsService.IsTechnician(User.Role) ? 1 : prevSequence)))
            .AndIF(request.CreateRange.IsNotEmpty(), x => x.CreateTime >= request.CreateRange.First())
            .AndIF(request.CreateRange.IsNotEmpty(), x => x.CreateTime <= request.CreateRange.Last());
        // The combined expression filters the query before it is paged and projected to
        // OutOrderItemResponse with the request's page index and size.
        return await _repository.AsQueryable().Where(queryable.ToExpression())
           .ToPagedListAsync<OutOrderItemResponse>(request.PageIndex, request.PageSize, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    ///     获取出库单列表
    /// </summary>
    /// <param name="request">列表请求参数</param>
    /// <param name="cancellationToken">异步取消令牌</param>
    /// <returns>出库单列表</returns>
    [DisplayName("获取出库单列表")]
    [ApiDescriptionSettings(Name = "list")]
    [HttpPost]
    public virtual async Task<IEnumerable<OutOrderItemResponse>> GetListAsync(
        ListOutOrderRequest request,
        CancellationToken cancellationToken = default)
    {
        // The request's fields are not read here. Every order is returned, sorted by OrderNo
        // ascending and projected to the item response.
        return await _repository.AsQueryable().OrderBy(x => x.OrderNo, OrderByType.Asc).Select<OutOrderItemResponse>().ToListAsync(cancellationToken);
    }

    /// <summary>
    ///     创建出库订单
    /// </summary>
    /// <param name="ids">记录ID集合</param>
    /// <param name="cancellationToken">异步取消令牌</param>
    /// <returns>出库单映射字典，键为记录ID，值为订单信息</returns>
    [NonAction]
    [DisplayName("创建出库订单")]
    public async Task<IReadOnlyDictionary<long, KeyValue<long, string>>?> AddWithRecordIdAsync(
        IEnumerable<long> ids,
        CancellationToken cancellationToken = default)
    {
        // One audit-process repository is resolved and shared by the sequence calculation and the
        // workflow-record writing below.
        ISqlSugarRepository<AuditProcess> processRepository = _provider.GetRequiredService<ISqlSugarRepository<AuditProcess>>();
        // 1. 参数验证与预处理
        var validIds = GetValidRecordIds(ids);
        // The incoming IDs are application IDs (see LoadRecordsWithUserInfoAsync). A null input,
        // or one with no positive ID, ends the batch with null.
        if (validIds.Length == 0)
        {
            return null;
        }

        // 2. 批量查询记录和相关用户信息
        IReadOnlyList<RecordUserInfo> records = await LoadRecordsWithUserInfoAsync(validIds, cancellationToken);
        // No outbound record matched any of the applications, so no order is created.
        if (records.Count == 0)
        {
            return null;
        }

        // 3. 获取用户的主要信息 (姓名、项目、单位)
        IReadOnlyDictionary<long, RecordUserInfo> userPrimaryInfo = GetUserPrimaryInfo(records);
        // One entry per taking user. It is non-empty whenever records exist, so this guard only
        // repeats the previous one.
        if (userPrimaryInfo.Count == 0)
        {
            return null;
        }

        // 4. 获取审核人员配置
        IEnumerable<Auditor> auditors = await GetAuditorsAsync((int)SubjectType.Out, cancellationToken).ConfigureAwait(false);
        // Out-scene auditors decide each user's progress and most of the status logic.
        // OutOrder-scene auditors only decide between Pending and Configured for users who reached
        // the last Out-scene step.
        IEnumerable<Auditor> orderAuditors = await GetAuditorsAsync((int)SubjectType.OutOrder, cancellationToken).ConfigureAwait(false);
        // Without Out-scene auditors the map stays empty. DetermineOrderStatus then returns Draft
        // for everyone, and workflow writing falls back to sequence 1.
        IReadOnlyDictionary<long, int> userAuditSequence = auditors.HasVal()
            ? await CalculateUserAuditSequenceAsync(processRepository, records, cancellationToken)
            : new Dictionary<long, int>();

        // 5. 获取项目信息 (相同项目ID的记录共享相同的项目信息)
        ProjectInfo projectInfo = await GetProjectInfoAsync(records, cancellationToken);
        // One project is resolved for the whole batch, so every order shares its prefix and name.
        // A null here means no project ID could be found or the project lookup returned nothing.
        if (projectInfo == null)
        {
            return null;
        }

        // 6. 批量查询用户的历史订单信息
        IReadOnlyDictionary<long, UserLastOrderInfo> userLastOrders = await LoadUserLastOrdersAsync(userPrimaryInfo.Keys, cancellationToken);

        // 7. 生成出库订单对象
        IReadOnlyList<OutOrder> ordersToInsert = await GenerateOrdersAsync(
            userPrimaryInfo, userLastOrders, userAuditSequence, orderAuditors, projectInfo, auditors, cancellationToken).ConfigureAwait(false);

        // Orders are generated one per user key, so this is empty only if userPrimaryInfo was.
        if (ordersToInsert.Count == 0)
        {
            return null;
        }

        // 8. 批量插入订单
        if (!await InsertOrdersAsync(ordersToInsert, cancellationToken))
        {
            // A failed insert returns before any workflow record is written.
            return null;
        }

        // 9. 构建返回结果
        (IReadOnlyDictionary<long, KeyValue<long, string>> result, IReadOnlyDictionary<long, List<long>> orderIdApplyIds) = BuildResultDictionary(records, ordersToInsert);

        // This runs after the insert because workflow records carry the order IDs. A failure here
        // throws instead of returning null.
        if (!await WriteWorkflowRecordsAsync(processRepository, ordersToInsert, orderIdApplyIds, userAuditSequence, cancellationToken))
        {
            throw Oops.Oh("写入出库单工作流记录失败");
        }

        // Keys are outbound record IDs (RecordUserInfo.Id), not the application IDs passed in;
        // each value is the order's ID and number.
        return result;
    }

    #region Helper Methods

    /// <summary>
    ///     获取有效的记录ID数组
    /// </summary>
    private static long[] GetValidRecordIds(IEnumerable<long>? ids)
    {
        // For example, [5, 0, 5, -1, 7] becomes [5, 7], and null becomes an empty array.
        return ids?.Where(id => id > 0).Distinct().ToArray() ?? [];
    }

    /// <summary>
    ///     批量加载记录和用户信息
    /// </summary>
    private async Task<IReadOnlyList<RecordUserInfo>> LoadRecordsWithUserInfoAsync(long[] validIds, CancellationToken cancellationToken = default)
    {
        // The inner join keeps only outbound records whose ApplyId has an ApplyInfo row. The
        // taking user is the application's creator, and the project comes from the application.
        var query = _repository.Context.Queryable<OutboundRecord>()
            .InnerJoin<ApplyInfo>((o, a) => o.ApplyId == a.Id)
            .Where((o, a) => validIds.Contains(o.ApplyId))
            .Select((o, a) => new RecordUserInfo
            {
                Id = o.Id,
                ApplyId = o.ApplyId,
                TakeUserId = a.CreateBy,
                ProjectId = a.ProjectId
            });

        return await query.ToListAsync(cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    ///     获取每个用户的主要记录信息
    /// </summary>
    private static IReadOnlyDictionary<long, RecordUserInfo> GetUserPrimaryInfo(IEnumerable<RecordUserInfo> records)
    {
        // Only the first record in each user's group is kept, in the order the query returned
        // them.
        return records.GroupBy(r => r.TakeUserId).ToDictionary(g => g.Key, g => g.First());
    }

    /// <summary>
    /// True only when the order exists and its status is ordered before Configured in
    /// OutOrderStatus.
    /// </summary>
    [NonAction]
    public Task<bool> CheckAsync(long id, CancellationToken cancellationToken = default)
    {
        return _repository.IsAnyAsync(it => it.Id == id && it.Status < OutOrderStatus.Configured, cancellationToken);
    }

    [NonAction]
    public async Task<(bool, int)> RejectAsync(RejectAuditRequest request, CancellationToken cancellationToken = default)
    {
        // Only a Draft or Pending row changes: it becomes Rejected, and its audit process ID is
        // stored when positive. The returned code is always Rejected; the bool says whether a row
        // changed.
        OutOrderStatus status = OutOrderStatus.Rejected;
        var result = await _repository.AsUpdateable()
            .SetColumns(it => it.Status == status)
            .SetColumnsIF(request.AuditProcessId > 0, it => it.AuditProcessId == request.AuditProcessId)
            .Where(it => it.Id == request.Id)
            .Where(it => it.Status == OutOrderStatus.Draft || it.Status == OutOrderStatus.Pending)
            .ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);

        // Both branches return the same tuple shape, with the Rejected code and the change flag.
        if (!result)
        {
            return (false, (int)status);
        }

        return (result, (int)status);
    }

    [NonAction]
    public async Task<(bool, int)> AgreeAsync(AgreeAuditRequest request, CancellationToken cancellationToken = default)
    {
        // The current status is read first so the update can target it. Draft moves to Pending. A
        // row already Pending with a positive process ID gets only the new process ID. Any other
        // status changes nothing and returns false.
        OutOrderStatus targetStatus = OutOrderStatus.Pending;
        OutOrderStatus originalStatus = await _repository.AsQueryable().Where(it => it.Id == request.Id)
            .Select(it => it.Status).FirstAsync(cancellationToken).ConfigureAwait(false);
        // The update also matches the status just read, so if another writer changes the status in
        // between, zero rows change and the result is false.
        System.Linq.Expressions.Expression<Func<OutOrder, bool>> whereExpression =
            SqlSugar.Expressionable.Create<OutOrder>().And(it => it.Id == request.Id && it.Status == originalStatus)
                .ToExpression();
        var result = false;
        if (originalStatus == OutOrderStatus.Draft || (originalStatus == targetStatus && request.AuditProcessId > 0))
        {
            // SetColumnsIF writes Status only for Draft rows, so an already Pending row keeps its
            // status and only its AuditProcessId changes.
            IUpdateable<OutOrder> update = _repository.AsUpdateable()
                .SetColumnsIF(originalStatus == OutOrderStatus.Draft, it => it.Status == targetStatus)
                .SetColumnsIF(request.AuditProcessId > 0, it => it.AuditProcessId == request.AuditProcessId)
                .Where(whereExpression);
            result = await update.ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
        }

        return (result, (int)targetStatus);
    }

    [NonAction]
    public async Task<(bool, int)> NextAsync(NextAuditRequest request, CancellationToken cancellationToken = default)
    {
        // Moves a Pending order to Configured and always writes the request's AuditProcessId, even
        // when it is zero.
        OutOrderStatus targetStatus = OutOrderStatus.Configured;
        OutOrderStatus originalStatus = OutOrderStatus.Pending;
        System.Linq.Expressions.Expression<Func<OutOrder, bool>> whereExpression =
            SqlSugar.Expressionable.Create<OutOrder>().And(it => it.Id == request.Id && it.Status == originalStatus)
                .ToExpression();
        var result = false;
        // When no Pending row with this ID exists, result stays false and the method returns false
        // with the Configured code.
        if (await _repository.IsAnyAsync(whereExpression, cancellationToken).ConfigureAwait(false))
        {
            result = await _repository.AsUpdateable().SetColumns(it => it.Status == targetStatus)
                .SetColumns(it => it.AuditProcessId == request.AuditProcessId)
                .Where(whereExpression).ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
            if (!result)
            {
                return (false, (int)targetStatus);
            }
        }
        else if (originalStatus == targetStatus)
        {
            return (true, -1024);
        }

        if (!result)
        {
            return (false, (int)targetStatus);
        }

        return (result, (int)targetStatus);
    }

    /// <summary>
    ///     获取审核人员列表
    /// </summary>
    private Task<IEnumerable<Auditor>?> GetAuditorsAsync(int sceneId, CancellationToken cancellationToken = default)
    {
        // The auditors service is resolved from the provider on every call.
        return _provider.GetRequiredService<IAuditorsService>().GetListAsync(sceneId, cancellationToken);
    }

    /// <summary>
    ///     计算用户的审核顺序 (用于确定用户的流程位置)
    /// </summary>
    private async Task<IReadOnlyDictionary<long, int>> CalculateUserAuditSequenceAsync(ISqlSugarRepository<AuditProcess> processRepository, IEnumerable<RecordUserInfo> records, CancellationToken cancellationToken = default)
    {
        // applyIds is distinct and positive for the database query. The per-user lists keep every
        // record's ApplyId as is.
        var applyIds = records.Select(r => r.ApplyId).Where(id => id > 0).Distinct().ToList();
        Dictionary<long, List<long>> userApplyIds = records
            .GroupBy(r => r.TakeUserId)
            .ToDictionary(g => g.Key, g => g.Select(r => r.ApplyId).ToList());

        // 一次性查询所有申请的审核记录
        var latestProcesses = await processRepository.AsQueryable()
            .Where(ap => ap.SceneId == (long)SubjectType.Apply && applyIds.Contains(ap.SubjectId))
            .Select(ap => new { ap.SubjectId, ap.Sequence })
            .ToListAsync(cancellationToken).ConfigureAwait(false);

        // 在内存中计算每个用户的审核进度
        var result = new Dictionary<long, int>();
        // Each user gets the highest Apply-scene Sequence among all of their applications' process
        // rows. For example, apply A with sequences 1 and 2 and apply B with 3 gives 3. Users with
        // no rows are left out of the map.
        foreach (KeyValuePair<long, List<long>> kvp in userApplyIds)
        {
            List<int> sequences = latestProcesses
                .Where(lp => kvp.Value.Contains(lp.SubjectId))
                .Select(lp => lp.Sequence)
                .ToList();
            if (sequences.Count > 0)
            {
                result[kvp.Key] = sequences.Max();
            }
        }

        return result;
    }

    /// <summary>
    ///     获取项目信息
    /// </summary>
    private async Task<ProjectInfo> GetProjectInfoAsync(IReadOnlyList<RecordUserInfo> records, CancellationToken cancellationToken = default)
    {
        // The first record with a positive ProjectId decides the project; otherwise the current
        // user's project is used. Zero or less after both checks means no project.
        var projectId = records.FirstOrDefault(r => r.ProjectId > 0)?.ProjectId ?? 0;
        if (projectId <= 0 && User != null)
        {
            projectId = User.ProjectId;
        }

        if (projectId <= 0)
        {
            return null;
        }

        RenneVik.Client.IProjectClient? projectClient = _provider.GetService<RenneVik.Client.IProjectClient>();
        // The project is fetched remotely, and a null response makes the whole batch return null.
        RenneVik.Response.ProjectResponse? projectResponse = await projectClient.GetAsync(projectId, cancellationToken);

        if (projectResponse == null)
        {
            return null;
        }

        var orderNoPrefix = string.Empty;
        if (!string.IsNullOrWhiteSpace(projectResponse.AdminDomain))
        {
            // The first non-empty comma-separated AdminDomain entry, converted with ToPascalCase,
            // becomes the prefix. For "abc,xyz" that is ToPascalCase("abc") followed by "Out"; a
            // blank AdminDomain gives just "Out".
            orderNoPrefix = projectResponse.AdminDomain.Split(',', StringSplitOptions.RemoveEmptyEntries).FirstOrDefault()?.ToPascalCase() ?? string.Empty;
        }

        orderNoPrefix = $"{orderNoPrefix}Out";
        return new ProjectInfo
        {
            Id = projectId,
            Name = projectResponse.Name?.Trim() ?? string.Empty,
            OrderNoPrefix = orderNoPrefix
        };
    }

    /// <summary>
    ///     加载用户最近一次的订单信息
    /// </summary>
    private async Task<IReadOnlyDictionary<long, UserLastOrderInfo>> LoadUserLastOrdersAsync(IEnumerable<long> userIds, CancellationToken cancellationToken = default)
    {
        // Non-positive user IDs are dropped before they are bound as the array parameter.
        var userIdList = userIds.Where(id => id > 0).ToList();

        // PostgreSQL DISTINCT ON with ORDER BY create_time DESC keeps only each user's newest
        // order. ANY(@userIds) matches against the bound list. Users with no earlier order produce
        // no row.
        var sql = $"""
            SELECT DISTINCT ON (apply_user_id) 
                   apply_user_id as UserId,
                   apply_user_name as ApplyUserName,
                   institution_name as InstitutionName,
                   department_name as DepartmentName
            FROM public.wh_out_order 
            WHERE apply_user_id = ANY(@userIds)
            ORDER BY apply_user_id, create_time DESC
            """;

        List<UserLastOrderInfo> results = await _repository.Ado.SqlQueryAsync<UserLastOrderInfo>(sql, new { userIds = userIdList }).ConfigureAwait(false);
        // DISTINCT ON yields each UserId once, so ToDictionary gets no duplicate keys.
        return results.ToDictionary(x => x.UserId, x => x);
    }

    /// <summary>
    ///     生成出库订单对象
    /// </summary>
    private async Task<IReadOnlyList<OutOrder>> GenerateOrdersAsync(
        IReadOnlyDictionary<long, RecordUserInfo> userPrimaryInfo,
        IReadOnlyDictionary<long, UserLastOrderInfo> userLastOrders,
        IReadOnlyDictionary<long, int> userAuditSequence,
        IEnumerable<Auditor> orderAuditors,
        ProjectInfo projectInfo,
        IEnumerable<Auditor> auditors,
        CancellationToken cancellationToken = default)
    {
        var result = new List<OutOrder>(userPrimaryInfo.Count);
        // The highest Out-scene sequence, or 0 when there are no auditors. It marks the final
        // audit step used by DetermineOrderStatus.
        int maxAuditorSequence = auditors.HasVal() ? auditors.Max(a => a.Sequence) : 0;
        foreach ((long userId, RecordUserInfo record) in userPrimaryInfo)
        {
            var prefix = projectInfo.OrderNoPrefix;
            // Each order number is the project prefix plus a date-based value from
            // ToNewByDateAsync under the "OUT_ORDER:" key. It is awaited once per order.
            var orderNo = prefix + await StringExtentions.ToNewByDateAsync("OUT_ORDER:", cancellationToken);
            UserLastOrderInfo? lastOrder = userLastOrders.GetValueOrDefault(userId);

            // 确定订单状态
            var applyUserName = lastOrder?.ApplyUserName ?? User?.RealName ?? string.Empty;
            // Name fields come from the user's newest earlier order, then from the current user,
            // then from the project name or an empty string. Because ?? reacts only to null, an
            // empty string from the earlier order is kept.
            var institutionName = lastOrder?.InstitutionName ?? User?.ProjectName ?? projectInfo.Name;
            var departmentName = lastOrder?.DepartmentName ?? User?.TeamName ?? string.Empty;
            var remark = BuildOrderRemark(orderNo, institutionName, departmentName);
            OutOrderStatus status = DetermineOrderStatus(userId, userAuditSequence, auditors, orderAuditors, maxAuditorSequence);
            // The Id is generated in memory with YitIdHelper, so it is known before insert.
            // BuildResultDictionary and the workflow records depend on it.
            var order = new OutOrder
            {
                Id = YitIdHelper.NextId(),
                OrderNo = orderNo,
                ApplyUserId = userId,
                ApplyUserName = applyUserName,
                InstitutionName = institutionName,
                DepartmentName = departmentName,
                Status = status,
                Remark = remark,
                CreateTime = DateTime.Now
            };
            result.Add(order);
        }

        return result;
    }

    /// <summary>
    ///     构建订单备注信息
    /// </summary>
    private static string BuildOrderRemark(string orderNo, string institutionName, string departmentName)
    {
        // The remark always starts with the order number. Institution and department lines are
        // added only when non-blank, each after a line break.
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("No.(编号)：{0}", orderNo);

        if (!string.IsNullOrWhiteSpace(institutionName))
        {
            sb.AppendLine();
            sb.AppendFormat("单位名称：{0}", institutionName);
        }

        if (!string.IsNullOrWhiteSpace(departmentName))
        {
            sb.AppendLine();
            sb.AppendFormat("申请部门：{0}", departmentName);
        }

        return sb.ToString();
    }
    /// <summary>
    ///     确定订单状态 (根据最新审核进度)
    /// </summary>
    private static OutOrderStatus DetermineOrderStatus(long userId, IReadOnlyDictionary<long, int> userAuditSequence, IEnumerable<Auditor> auditors, IEnumerable<Auditor> orderAuditors, int maxAuditorSequence)
    {
        // With no Out-scene auditors there is no process to follow, so the order starts as Draft.
        if (auditors.IsEmpty())
        {
            return OutOrderStatus.Draft;
        }

        // A user whose applications have no apply-scene audit rows also starts as Draft.
        if (!userAuditSequence.TryGetValue(userId, out var userSequence))
        {
            return OutOrderStatus.Draft;
        }

        // 如果用户的审核进度小于最大审核序列，设为待审核
        if (userSequence < maxAuditorSequence)
        {
            // Before the last step, sequence 1 gives Draft and higher gives Pending: with a
            // maximum of 3, sequence 2 gives Pending. At or beyond the maximum, the order is
            // Pending when OutOrder-scene auditors exist, otherwise Configured.
            return userSequence > 1 ? OutOrderStatus.Pending : OutOrderStatus.Draft;
        }

        // 如果没有订单审核人员，直接设为已配置
        return orderAuditors.HasVal() ? OutOrderStatus.Pending : OutOrderStatus.Configured;
    }

    /// <summary>
    ///     插入订单到数据库
    /// </summary>
    private async Task<bool> InsertOrdersAsync(IEnumerable<OutOrder> orders, CancellationToken cancellationToken = default)
    {
        // The sequence is materialised to a list for the batch insert, and the repository's bool
        // result is returned as is.
        return await _repository.InsertRangeAsync(orders.ToList(), cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    ///     写入工作流进度记录
    /// </summary>
    private async Task<bool> WriteWorkflowRecordsAsync(ISqlSugarRepository<AuditProcess> processRepository, IEnumerable<OutOrder> orders, IReadOnlyDictionary<long, List<long>> orderIdApplyIds, IReadOnlyDictionary<long, int> userAuditSequence, CancellationToken cancellationToken = default)
    {
        // 将申领单的审核进度转为出库单的工作流记录（审核进度已在审核进度表中）
        var workflowRecordsBag = new ConcurrentBag<WorkflowRecord>();
        // Every application ID behind any order is collected so one query can load all their audit
        // rows.
        List<long> allApplyIds = orderIdApplyIds.SelectMany(x => x.Value).ToList();
        // For each (SubjectId, Sequence) pair only the newest row by CreateTime is kept, so a step
        // audited several times yields one workflow record.
        List<AuditProcess> latestProcesses = (await processRepository.AsQueryable()
                .Where(x => x.SceneId == (long)SubjectType.Apply && allApplyIds.Contains(x.SubjectId))
                .ToListAsync(cancellationToken).ConfigureAwait(false))
            .GroupBy(x => new { x.SubjectId, x.Sequence })
            .Select(g => g.OrderByDescending(x => x.CreateTime).First())
            .ToList();

        // 并行处理每个订单的审核记录转换
        Parallel.ForEach(orders, order =>
        {
            // Orders run in parallel over read-only shared lists, and records go into a
            // ConcurrentBag because threads add at once; their final insert order is therefore not
            // fixed. An order without mapped applications is skipped.
            if (!orderIdApplyIds.TryGetValue(order.Id, out List<long>? applyIdsForOrder))
            {
                return;
            }

            // A user missing from the sequence map defaults to 1, so only first-step processes are
            // copied.
            var sequence = userAuditSequence.TryGetValue(order.ApplyUserId, out var temp) ? temp : 1;
            // Only steps up to the user's reached sequence are copied, oldest first.
            List<AuditProcess> relatedProcesses = latestProcesses
                .Where(p => applyIdsForOrder.Contains(p.SubjectId) && p.Sequence <= sequence)
                .OrderBy(p => p.CreateTime)
                .ToList();
            if (!relatedProcesses.Any())
            {
                return;
            }

            // Each copied step becomes one record: Pending when the process was Agreed, Rejected
            // otherwise.
            foreach (AuditProcess? process in relatedProcesses)
            {
                WorkflowRecord workflowRecord = CreateWorkflowRecord(process, order);
                workflowRecordsBag.Add(workflowRecord);
            }

            // A Configured order gets one extra record. It takes the newest related process's
            // author, notes and time but carries the Configured status.
            if (order.Status == OutOrderStatus.Configured)
            {
                AuditProcess? rejected = relatedProcesses.LastOrDefault();
                if (rejected != null)
                {
                    WorkflowRecord workflowRecord = CreateWorkflowRecord(rejected, order, order.Status);
                    workflowRecordsBag.Add(workflowRecord);
                }
            }
        });

        ISqlSugarRepository<WorkflowRecord> workflowRepository = _provider.GetRequiredService<ISqlSugarRepository<WorkflowRecord>>();
        // When there is nothing to insert, the step counts as success.
        return workflowRecordsBag.IsEmpty ||
               await workflowRepository.InsertRangeAsync(workflowRecordsBag.ToList(), cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    ///     构建返回结果字典
    /// </summary>
    private static (IReadOnlyDictionary<long, KeyValue<long, string>> recordMap, IReadOnlyDictionary<long, List<long>> orderApplyIdsMap) BuildResultDictionary(IEnumerable<RecordUserInfo> records, IEnumerable<OutOrder> orders)
    {
        // Orders are keyed by ApplyUserId; GenerateOrdersAsync makes one order per user, so the
        // keys are unique.
        Dictionary<long, OutOrder> orderByUserId = orders.ToDictionary(o => o.ApplyUserId, o => o);
        var resultDict = new Dictionary<long, KeyValue<long, string>>();
        var orderIdApplyIds = new Dictionary<long, List<long>>();

        // Every record of a user maps to that user's order, and the order's application list gets
        // one entry per record. For example, records r1 (apply 10) and r2 (apply 11) of user 5
        // with order o give {r1: o, r2: o} and {o: [10, 11]}. Two records of one application add
        // its ID twice.
        foreach (RecordUserInfo record in records)
        {
            if (orderByUserId.TryGetValue(record.TakeUserId, out OutOrder? order) && order != null)
            {
                resultDict[record.Id] = new KeyValue<long, string> { Key = order.Id, Value = order.OrderNo };

                // 构建订单ID到申请ID的映射
                if (!orderIdApplyIds.TryGetValue(order.Id, out List<long>? applyIds))
                {
                    applyIds = [];
                }

                applyIds.Add(record.ApplyId);
                // For an existing list this stores the same reference again; for a new one it adds
                // the list to the map.
                orderIdApplyIds[order.Id] = applyIds;
            }
        }

        return (resultDict, orderIdApplyIds);
    }

    /// <summary>
    ///     创建工作流进度记录
    /// </summary>
    private WorkflowRecord CreateWorkflowRecord(AuditProcess process, OutOrder order, OutOrderStatus? status = default)
    {
        // An explicit status wins. Otherwise Agreed maps to Pending and any other audit result to
        // Rejected.
        status ??= process.AuditResult == (int)AuditResult.Agreed ? OutOrderStatus.Pending : OutOrderStatus.Rejected;
        return CreateWorkflowRecordCore(status.Value, process.Notes, order, process);
    }

    private WorkflowRecord CreateWorkflowRecordCore(OutOrderStatus status, string? notes, OutOrder order, AuditProcess? process)
    {
        // The formatted status text fills Result, and also Notes when the process notes are blank.
        var result = FormatStatusResult(status);

        // Creator and time come from the audit process when one is given, so the record shows the
        // original auditor. The order's creator and the current time are used only without a
        // process.
        return new WorkflowRecord
        {
            Status = (int)status,
            StatusName = status.ToString(),
            StatusDescription = status.GetDescription() ?? string.Empty,
            StatusLanguage = status.GetLanguageKey() ?? string.Empty,
            Result = result,
            Notes = string.IsNullOrWhiteSpace(notes) ? result : notes.Trim(),
            SubjectType = SubjectType.OutOrder,
            SubjectId = order.Id,
            ProjectId = order.ProjectId,
            CreateBy = process?.CreateBy ?? order.CreateBy,
            CreateUserName = process?.CreateUserName ?? order.CreateUserName,
            CreateTime = process?.CreateTime ?? DateTime.Now,
        };
    }

    private string FormatStatusResult(OutOrderStatus status)
    {
        // The status description followed by the enum name in parentheses, for example a Pending
        // status with description D gives "D(Pending)".
        return $"{status.GetDescription()}({status})";
    }

    #endregion
    [NonAction]
    [DisplayName("同步出库单")]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetOutOrderRequest> request, CancellationToken cancellationToken = default)
    {
        // The result starts as Fail and is replaced only by the branches below. A request that is
        // neither a deletion with a positive BusinessId nor carries data stays Fail.
        SyncResult result = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        // A deletion succeeds when the row is already gone; otherwise DeleteAsync must report
        // success.
        if (request.IsDeleted && request.BusinessId > 0)
        {
            var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken).ConfigureAwait(false);
            result = (!exists || await DeleteAsync(new KeyOutOrderRequest { Id = request.BusinessId }, cancellationToken).ConfigureAwait(false)) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        else if (!request.IsDeleted && request.Data.HasVal())
        {
            // A positive BusinessId overrides the payload's Id, so the known business row is the
            // one targeted.
            if (request.BusinessId > 0)
            {
                request.Data.Id = request.BusinessId;
            }

            // A positive Id that is not found in the table falls through to an insert, just like a
            // zero Id.
            var isExists = request.Data.Id > 0;
            if (isExists)
            {
                isExists = await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken).ConfigureAwait(false);
            }

            if (isExists)
            {
                // BusinessId is set to the updated row's ID so the published result carries it.
                request.BusinessId = request.Data.Id;
                result = (await UpdateAsync(request.Data, cancellationToken).ConfigureAwait(false)) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                (var isSuccess, var businessId) = await AddAsync(request.Data, cancellationToken).ConfigureAwait(false);
                if (isSuccess)
                {
                    // After a successful insert, BusinessId takes the new order's ID for the
                    // published result.
                    request.BusinessId = businessId;
                }

                result = isSuccess ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
        }

        // Only a successful result with a non-blank ResultEventId is published, and only then is
        // true returned. A successful write without an event ID still returns false.
        if (result != null && result.SyncStatus == SyncStatus.Success && !string.IsNullOrWhiteSpace(request.ResultEventId))
        {
            await MessageCenter.PublishSyncResultAsync(request.ResultEventId, result, cancellationToken).ConfigureAwait(false);
            return true;
        }

        return false;
    }

    /// <summary>
    ///     获取单条出库单对象实例
    /// </summary>
    /// <param name="request">获取请求参数</param>
    /// <param name="cancellationToken">异步取消令牌</param>
    /// <returns>出库单对象实例</returns>
    [DisplayName("获取单条出库单对象实例")]
    [ApiDescriptionSettings(Name = "Get")]
    [HttpGet]
    public virtual Task<RenneVik.Warehouse.Response.OutOrderResponse> GetAsync([FromQuery] KeyOutOrderRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            // A missing request is rejected before the query is built.
            throw Oops.Oh(Enums.ErrorCode.badRequest);
        }

        SqlSugar.ISugarQueryable<OutOrder> queryable = _repository.AsQueryable().Where(x => x.Id == request.Id);
        // The filtered queryable is handed to the GetAsync overload that takes a query, which
        // produces the response.
        return GetAsync(queryable, cancellationToken);
    }

    /// <summary>
    ///     设置出库单
    /// </summary>
    /// <param name="request">出库单设置参数</param>
    /// <param name="cancellationToken">异步取消令牌</param>
    /// <returns>出库单设置结果</returns>
    [DisplayName("设置出库单")]
    [ApiDescriptionSettings(Name = "Set")]
    [HttpPost]
    public virtual async Task<bool> SetAsync(SetOutOrderRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(Enums.ErrorCode.badRequest);
        }

        var result = false;

        // An update happens only when a positive Id exists in the table; otherwise a new order is
        // added and its generated ID is discarded.
        var isExists = request.Id > 0;
        if (isExists)
        {
            isExists = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken).ConfigureAwait(false);
        }
        if (isExists)
        {
            result = await UpdateAsync(request, cancellationToken).ConfigureAwait(false);
        }
        else
        {
            result = (await AddAsync(request, cancellationToken).ConfigureAwait(false)).Item1;
        }

        return result;
    }

    /// <summary>
    ///     删除出库单
    /// </summary>
    /// <param name="request">删除请求参数</param>
    /// <param name="cancellationToken">异步取消令牌</param>
    /// <returns>删除结果</returns>
    [DisplayName("删除出库单")]
    [ApiDescriptionSettings(Name = "Delete")]
    [HttpDelete]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyOutOrderRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(Enums.ErrorCode.badRequest);
        }

        // A missing order raises not_found, which is why SyncAsync checks for existence before it
        // calls this.
        if (!await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken).ConfigureAwait(false))
        {
            throw Oops.Oh(Enums.ErrorCode.not_found);
        }

        return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    ///     添加出库单
    /// </summary>
    /// <param name="request">添加请求参数</param>
    /// <param name="cancellationToken">异步取消令牌</param>
    /// <returns>添加结果</returns>
    private async Task<(bool, long)> AddAsync(SetOutOrderRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(Enums.ErrorCode.badRequest);
        }

        // The request is mapped onto a new OutOrder entity with Mapster's Adapt.
        var item = request.Adapt<OutOrder>();

        var result = false;
        if (item.HasVal())
        {
            if (await _repository.InsertAsync(item, cancellationToken).ConfigureAwait(false))
            {
                // Success requires both a successful insert and a positive Id on the entity
                // afterwards; otherwise (false, 0) is returned.
                result = item.Id > 0;
            }
        }
        return (result, result ? item.Id : 0);
    }

    /// <summary>
    ///     更新出库单
    /// </summary>
    /// <param name="request">更新请求参数</param>
    /// <param name="cancellationToken">异步取消令牌</param>
    /// <returns>更新结果</returns>
    private async Task<bool> UpdateAsync(SetOutOrderRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(Enums.ErrorCode.badRequest);
        }


        OutOrder? item = request.Adapt<OutOrder>();
        var result = false;

        if (item.HasVal())
        {
            // Only OrderNo, InstitutionName, DepartmentName and Remark are written, matched on the
            // entity's key. The IgnoreColumns arguments tell SqlSugar to skip null and
            // default-valued columns among them.
            result = await _repository.AsUpdateable(item).UpdateColumns(it => new { it.OrderNo, it.InstitutionName, it.DepartmentName, it.Remark }).IgnoreColumns(true, false, true).ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
        }

        return result;
    }
}
