/*
 * Exposes purchase-order endpoints and audit hooks over SqlSugar repositories: paged and filtered
 * listings, a detail view, creation from merged deepen items, withdrawal, upsert and sync, and
 * status changes. Creation runs in a fixed order: validate, assign the order ID, build detail rows
 * (which also sets the order total), save the header through SetAsync, insert the details, then
 * link every chosen PurchaseDeepen record to its detail row. The approval flow writes one of four
 * audit slots on the order, selected by the request's Sequence, and moves Status and
 * NextAuditSequence forward. The filtered listings share BuildOrderQueryAsync for filtering and
 * ExecuteOrderQueryAsync for paging and reviewer filling. The service provider is used throughout
 * to resolve other repositories and services on demand.
 */
using System.ComponentModel;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SqlSugar;
using RenneVik.Attributes;
using RenneVik.CAP;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Request;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Generic;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;
using Yitter.IdGenerator;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 采购订单服务类
/// </summary>
/// <param name="provider">核心基础服务</param>
/// <param name="repository">采购订单仓储</param>
/// <param name="logger">日志</param>
[Description("采购订单服务类")]
[DisplayName("采购订单服务类")]
[Audit((long)SubjectType.采购订单)]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
public class PurchaseOrderService(
    IServiceProvider provider, 
    ISqlSugarRepository<PurchaseOrder> repository,
    ILogger<PurchaseOrderService> logger) : BaseService(provider), IPurchaseOrderService
{
    /// <summary>
    /// The provider is kept so that detail, deepen, process and auditor repositories, along with
    /// the message and auditors services, can be resolved only in the methods that need them.
    /// </summary>
    private readonly IServiceProvider _provider = provider;
    private readonly ISqlSugarRepository<PurchaseOrder> _repository = repository;
    private readonly ILogger _logger = logger;
    /// <summary>
    /// Loads the auditor list at most once per service instance, on the first `await
    /// _auditorsLazy.Value`, and reuses the same task for every later call. Only rows with a
    /// positive PersonnelId and a non-empty Name are kept. Distinct runs over the projected (Id,
    /// Name, Sequence) triple, so one person listed at two sequences yields two entries.
    /// BuildOrderQueryAsync reads the list when isMy is set.
    /// </summary>
    private readonly Lazy<Task<List<Auditor>>> _auditorsLazy = new(() => provider.GetRequiredService<ISqlSugarRepository<PurchaseOrderAuditor>>().AsQueryable().Where(it => it.PersonnelId > 0 && !SqlFunc.IsNullOrEmpty(it.Name)).Select(it => new Auditor
    {
        Id = it.PersonnelId,
        Name = it.Name,
        Sequence = it.Sequence,
    }).Distinct().ToListAsync());

    #region 查询操作
    /// <summary>
    /// 获取采购订单分页列表
    /// </summary>
    /// <param name="request">分页查询请求参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>采购订单列表</returns>
    [DisplayName("获取采购订单分页列表")]
    [ApiDescriptionSettings(Name = "page")]
    [HttpPost]
    public virtual async Task<IPagedList<PurchaseOrderItemResponse>> PageAsync(PagePurchaseOrderRequest request, CancellationToken cancellationToken = default)
    {
        // OrderBuilder applies sorting from the request, and ToPagedListAsync pages and maps each
        // PurchaseOrder to PurchaseOrderItemResponse. This method adds no status or user filter of
        // its own.
        return await _repository.AsQueryable()
            .OrderBuilder(request)
            .ToPagedListAsync<PurchaseOrder, PurchaseOrderItemResponse>(request, cancellationToken);
    }

    /// <summary>
    /// 获取采购订单列表
    /// </summary>
    /// <param name="request">采购订单查询请求参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>采购订单列表</returns>
    [DisplayName("获取采购订单列表")]
    [ApiDescriptionSettings(Name = "list")]
    [HttpPost]
    public virtual async Task<IEnumerable<PurchaseOrderItemResponse>> GetListAsync(ListPurchaseOrderRequest request, CancellationToken cancellationToken = default)
    {
        // Returns every order row projected to the item response, sorted by OrderNo so the result
        // order is stable between calls.
        return await _repository.AsQueryable()
            .OrderBy(x => x.OrderNo) // 添加默认排序
            .Select<PurchaseOrderItemResponse>()
            .ToListAsync(cancellationToken);
    }

    /// <summary>
    /// 获取单条采购订单对象实例
    /// </summary>
    /// <param name="request">参数请求</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>采购订单</returns>
    [ApiDescriptionSettings(Name = "Get")]
    [HttpGet]
    [DisplayName("获取单条采购订单对象实例")]
    public virtual Task<PurchaseOrderResponse> GetAsync([FromQuery] KeyPurchaseOrderRequest request, CancellationToken cancellationToken = default)
    {
        // Only a null request is rejected here; an Id of 0 still reaches the query.
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.订单ID不能为空);
        }

        // Projects a single order by Id straight into PurchaseOrderResponse inside the query, so
        // no entity is loaded and then mapped.
        return _repository.AsQueryable()
            .Where(x => x.Id == request.Id)
            .Select<PurchaseOrderResponse>()
            .FirstAsync(cancellationToken);
    }

    /// <summary>
    /// 获取审核订单分页列表
    /// </summary>
    /// <param name="request">审核订单查询请求参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>审核订单列表</returns>
    [DisplayName("获取审核订单分页列表")]
    [ApiDescriptionSettings(Name = "GetPendingReviewOrders")]
    [HttpPost]
    public async Task<IPagedList<PurchaseOrderedItemResponse>> GetPendingReviewOrdersAsync(PendingReviewOrderRequest request, CancellationToken cancellationToken = default)
    {
        // 构建基础查询
        var query = await BuildOrderQueryAsync(
            keyword: request.Keyword,
            providerId: request.ProviderId,
            contact: request.Contact,
            date: request.Date,
            statuses: [PurchaseOrderStatus.待审核, PurchaseOrderStatus.处理中],
            cancellationToken: cancellationToken).ConfigureAwait(false);

        // 执行查询并返回结果
        return await ExecuteOrderQueryAsync(query, request.Page, request.Size, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// 获取订单列表
    /// </summary>
    /// <param name="request">订单查询请求参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>订单列表</returns>
    [DisplayName("获取订单列表")]
    [ApiDescriptionSettings(Name = "GetOrdereds")]
    [HttpPost]
    public async Task<IPagedList<PurchaseOrderedItemResponse>> GetOrderedsAsync(PagePurchaseOrderRequest request, CancellationToken cancellationToken = default)
    {
        // 构建基础查询
        var query = await BuildOrderQueryAsync(
            keyword: request.Keyword,
            providerId: request.ProviderId,
            contact: request.Contact,
            month: request.Month,
            statuses: request.Status,
            isMy: request.IsMy,
            cancellationToken: cancellationToken).ConfigureAwait(false);

        // 执行查询并返回结果
        return await ExecuteOrderQueryAsync(query, request.Page, request.Size, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// 获取订单详情
    /// </summary>
    /// <param name="id">订单ID</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>订单详情响应</returns>
    [DisplayName("获取订单详情")]
    [ApiDescriptionSettings(Name = "GetDetails")]
    [HttpGet]
    public Task<PurchaseOrderDetailsResponse> GetPurchaseOrderDetailsAsync([FromQuery] long id, CancellationToken cancellationToken = default)
    {
        // 参数验证
        if (id <= 0)
        {
            // Zero and negative IDs are rejected before any database work, because generated IDs
            // are always positive.
            throw Oops.Oh(ErrorCode.订单ID不能为空);
        }

        // 构建查询
        var query = _repository.AsQueryable()
            .Includes(o => o.Details, d => d.Material, m => m.Type)
            .Includes(o => o.Processes)
            .LeftJoin<Provider>((o, p) => p.Id == o.ProviderId)
            .Where((o, p) => o.Id == id)
            .Select((o, p) => new PurchaseOrderDetailsResponse
            {
                Id = o.Id,
                OrderNo = o.OrderNo,
                TotalPrice = o.TotalPrice,
                ProviderId = o.ProviderId,
                ProviderName = p.Name,
                Contact = o.Contact,
                Phone = o.Phone,
                ProviderAddress = o.ProviderAddress,
                ClientName = o.ClientName,
                ClientAddress = o.ClientAddress,
                Department = o.Department,
                Address = o.Address,
                SiteContact = o.SiteContact,
                ProjectName = o.ProjectName,
                OrderDate = o.OrderDate,
                ExpectedDate = o.ExpectedDate,
                ExpiryDate = o.ExpiryDate,
                Status = o.Status,
                Audit1Sign = o.Audit1Sign,
                Audit2Sign = o.Audit2Sign,
                Audit3Sign = o.Audit3Sign,
                Audit4Sign = o.Audit4Sign,
                Items = o.Details.OrderBy(d => d.Sequence).Select(d => new PurchaseOrderItem
                {
                    Id = d.Id,
                    Sequence = d.Sequence,
                    MaterialId = d.MaterialId,
                    MaterialCode = d.Material.Code,
                    MaterialName = d.Material.Name,
                    Size = d.Material.MSize,
                    UnitName = d.Material.UnitName,
                    PhotoUrl = d.Material.PhotoUrl,
                    MaterialTypeId = d.Material.MaterialTypeId,
                    MaterialTypeName = d.Material.Type.Name,
                    PurchaseNum = d.PurchaseNum,
                    PurchaseUnitPrice = d.PurchaseUnitPrice,
                    PurchaseTotalPrice = d.PurchaseTotalPrice,
                }).ToList(),
                Processes = o.Processes.OrderBy(pop=>pop.CreateTime).Select(pop => new SimpleProcessItem()
                {
                    Id = pop.Id, // 日志ID（用于追溯）
                    Status = (int)pop.Status, // 动作状态码
                    Result = pop.Result, // 动作名称
                    Remark = pop.Notes,  // 备注（操作原因/特殊说明）
                    CreateUserId = pop.CreateBy, // 操作人ID（唯一标识）
                    CreateUserName = pop.CreateUserName, // 操作人姓名（冗余存储，避免关联查询）
                    CreateTime = pop.CreateTime, // 操作时间
                })
            });

        // The projection pulls details with their Material and Material.Type, ordered by Sequence,
        // and process entries ordered by CreateTime, so both lists come back in a fixed order. The
        // provider is left-joined, so an order whose provider row is missing is still returned,
        // with ProviderName taken from the unmatched join.
        return query.FirstAsync(cancellationToken);
    }
    #endregion

    #region 操作类
    /// <summary>
    /// 编制订单
    /// </summary>
    /// <param name="request">创建订单请求参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>操作结果</returns>
    /// <remarks>
    /// 1. 同时处理主订单和明细数据，使用事务确保数据一致性
    /// 2. 自动设置订单相关信息和审核流程
    /// 3. 支持批量创建明细记录
    /// </remarks>
    [DisplayName("编制订单")]
    [ApiDescriptionSettings(Name = "Create")]
    [HttpPost]
    [UnitOfWork]
    public async Task<bool> CreateAsync(CreateOrderRequest request, CancellationToken cancellationToken = default)
    {
        // 参数验证
        ValidateCreateRequest(request);

        // 获取仓储实例
        var (deepenRepository, detailRepository, deepOrderRepository) = GetRepositories();

        // 确保订单ID有效
        EnsureOrderId(request);

        // 生成订单明细
        var (orderDetails, deepIdToDetailMap, allDeepIds) = GenerateOrderDetails(request, detailRepository);

        // 执行主订单保存
        var mainOrderResult = await SaveMainOrderAsync(request, cancellationToken);
        // By this point EnsureOrderId has given the request a positive ID and GenerateOrderDetails
        // has set request.TotalPrice, so the header saved by SaveMainOrderAsync already carries
        // the summed total. Each failed step throws rather than returning false, which ends the
        // [UnitOfWork] method with an exception.
        if (!mainOrderResult)
        {
            throw Oops.Oh(ErrorCode.保存订单失败);
        }

        // 批量插入订单明细
        var detailsResult = await InsertOrderDetailsAsync(detailRepository, orderDetails, cancellationToken);
        // The details were built in memory with OrderId equal to request.Id, so they point at the
        // header saved just above.
        if (!detailsResult)
        {
            throw Oops.Oh(ErrorCode.批量插入订单明细失败);
        }

        // 插入深化订单关联数据
        var relationsResult = await InsertDeepenOrderRelationsAsync(deepenRepository, deepOrderRepository, allDeepIds, request.Id, deepIdToDetailMap, cancellationToken);
        // A false result here also covers deepen records that are missing or already linked,
        // because InsertDeepenOrderRelationsAsync catches its own "not enough records" exception
        // and returns false.
        if (!relationsResult)
        {
            throw Oops.Oh(ErrorCode.插入关联数据失败);
        }

        // Reached only after the header, the details and the deepen links have all been written.
        return true;
    }

    /// <summary>
    /// 撤销订单
    /// </summary>
    /// <param name="id">订单ID</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>操作结果</returns>
    [DisplayName("撤销订单")]
    [ApiDescriptionSettings(Name = "Withdraw")]
    [HttpPost]
    [UnitOfWork]
    public async Task<bool> WithdrawAsync(long id, CancellationToken cancellationToken = default)
    {
        // Rejects zero or negative IDs before any query runs.
        if (id <= 0)
        {
            throw Oops.Oh(ErrorCode.订单ID不能为空);
        }

        // 获取订单信息
        var order = await _repository.AsQueryable()
            .Where(it => it.Id == id)
            .Select(it => new { it.Id, it.Status })
            .FirstAsync(cancellationToken);

        // Only Id and Status are selected, because the status check below needs nothing else.
        if (order == null)
        {
            throw Oops.Oh(ErrorCode.订单不存在);
        }

        // 检查订单状态：只有已撤回或已驳回状态才能撤销
        PurchaseOrderStatus[] statuses = [PurchaseOrderStatus.已撤回, PurchaseOrderStatus.已驳回];
        // Withdrawal deletes the order, so it is allowed only after the order has been recalled or
        // rejected. Orders in any other state are refused.
        if (!statuses.Contains(order.Status))
        {
            // The message names the current status and the two allowed statuses by their enum
            // descriptions.
            throw Oops.Oh($"撤销失败：订单状态为\"{order.Status.GetDescription()}\"，只有\"{PurchaseOrderStatus.已撤回.GetDescription()}\"和\"{PurchaseOrderStatus.已驳回.GetDescription()}\"状态的订单才能撤销。");
        }

        // 级联删除订单、订单深化关联、订单明细
        var result = await _repository.Context.Deleteable<PurchaseOrder>()
            .EnableCascadeDelete()
            .Where(x => x.Id == id).ExecuteCommandAsync();

        // EnableCascadeDelete lets SqlSugar remove navigation children together with the order. A
        // count of 0 rows means nothing was deleted.
        return result > 0;
    }
    #endregion

    #region 业务类
    /// <summary>
    /// Ties this service to the purchase-order subject, the same value the Audit attribute and
    /// FillUnassignedReviewersAsync cast to long.
    /// </summary>
    public virtual SubjectType SubjectType => SubjectType.采购订单;
    
    /// <summary>
    /// Exposes the enum that holds this subject's status values.
    /// </summary>
    public virtual Type StatusType => typeof(PurchaseOrderStatus);

    /// <summary>
    /// 通用检查订单是否存在并且状态为未完成
    /// </summary>
    /// <param name="id"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [NonAction]
    public Task<bool> CheckAsync(long id, CancellationToken cancellationToken = default)
    {
        // Relies on the numeric order of PurchaseOrderStatus: any status below 已完成 counts as
        // unfinished. Returns false when the order is missing.
        return _repository.IsAnyAsync(it => it.Id == id && it.Status < PurchaseOrderStatus.已完成, cancellationToken);
    }

    /// <summary>
    /// 拒绝审核
    /// </summary>
    /// <param name="request">请求参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns></returns>
    [NonAction]
    public async Task<(bool Result, int SubjectId)> RejectAsync(RejectAuditRequest request, CancellationToken cancellationToken = default)
    {
        // Every path through this method returns this same subjectId of 1.
        int subjectId = 1;

        // 检查真实采购数量与审核数量是否一致
        if (await _provider.GetRequiredService<ISqlSugarRepository<PurchaseOrderDetail>>().IsAnyAsync(it => it.OrderId == request.Id && it.PurchaseNum != it.AuditPurchaseNum, cancellationToken).ConfigureAwait(false))
        {
            // AuditPurchaseNum starts equal to PurchaseNum when details are generated. Any detail
            // where the two differ blocks this step before any audit column is written.
            throw Oops.Oh("存在真实采购数量与审核数量不一致不允许审核通过");
        }

        // 更新审核信息
        var result = await UpdatePurchaseOrderAuditInfoAsync(request, cancellationToken).ConfigureAwait(false);
        // False means the request's Sequence was outside 1..4 or no order row matched, so nothing
        // was written.
        if (!result)
        {
            return (false, subjectId);
        }

        // The progress update runs only when no order with this ID has a status past 待审核. It sets
        // Status to 处理中 and, when the order exists, sets NextAuditSequence to request.Sequence
        // itself (Sequence 2 stores 2), unlike AgreeAsync, which stores Sequence + 1.
        if (!await _repository.IsAnyAsync(it => it.Id == request.Id && it.Status > PurchaseOrderStatus.待审核, cancellationToken).ConfigureAwait(false))
        {
            // 设置审核进度
            var r = await _repository.AsUpdateable().SetColumns(it=>it.Status == PurchaseOrderStatus.处理中).SetColumnsIF(await _repository.IsAnyAsync(it => it.Id == request.Id, cancellationToken).ConfigureAwait(false),it => it.NextAuditSequence == request.Sequence).Where(it => it.Id == request.Id).ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
            // A false result means the update changed no row.
            if (!r)
            {
                return (false, subjectId);
            }
        }

        // 发送审核消息
        await _provider.GetRequiredService<IMessageService>().SendPurchaseOrderAuditAsync(new SendAuditMessageRequest()
        {
            Ids = [request.Id],
            AuditId = request.UserId ?? User?.UserId ?? 0,
            AuditName = request.UserName ?? User?.RealName ?? string.Empty,
            Sequence = request.Sequence + 1,
            ProjectId = User?.ProjectId ?? 0,
        }, cancellationToken).ConfigureAwait(false);

        // The audit message goes out with Sequence + 1, and the user falls back from the request
        // to the current user, then to 0 or an empty name.
        return (true, subjectId);
    }

    /// <summary>
    /// 同意审核
    /// </summary>
    /// <param name="request">请求参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns></returns>
    [NonAction]
    public async Task<(bool Result, int SubjectId)> AgreeAsync(AgreeAuditRequest request, CancellationToken cancellationToken = default)
    {
        // The returned subjectId is fixed at 1 on every path.
        int subjectId = 1;

        // 检查真实采购数量与审核数量是否一致
        if (await _provider.GetRequiredService<ISqlSugarRepository<PurchaseOrderDetail>>().IsAnyAsync(it => it.OrderId == request.Id && it.PurchaseNum != it.AuditPurchaseNum, cancellationToken).ConfigureAwait(false))
        {
            // Same quantity guard as RejectAsync: any detail whose purchase and audited quantities
            // differ stops approval before the audit slot is written.
            throw Oops.Oh("存在真实采购数量与审核数量不一致不允许审核通过");
        }

        // 更新审核信息
        var result = await UpdatePurchaseOrderAuditInfoAsync(request, cancellationToken).ConfigureAwait(false);
        // Returns false when the audit slot could not be written, for example when Sequence is not
        // 1..4.
        if (!result)
        {
            return (false, subjectId);
        }

        // Status and next sequence move only while the order is still 待审核. Orders already past
        // that step keep their progress columns and only get the audit slot and the message.
        if (await _repository.IsAnyAsync(it => it.Id == request.Id && it.Status == PurchaseOrderStatus.待审核, cancellationToken).ConfigureAwait(false))
        {
            // Approving slot 1 points the order at slot 2. For example, Sequence 1 gives
            // NextAuditSequence 2.
            int nextAuditSequence = request.Sequence + 1;

            // 设置审核进度
            var r = await _repository.AsUpdateable()
                .SetColumns(it => it.Status == PurchaseOrderStatus.处理中)
                .SetColumnsIF(nextAuditSequence > 0, it => it.NextAuditSequence == nextAuditSequence)
                .Where(it => it.Id == request.Id).ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
            // False means no row changed.
            if (!r)
            {
                return (false, subjectId);
            }
        }

        // 发送审核消息
        await _provider.GetRequiredService<IMessageService>().SendPurchaseOrderAuditAsync(new SendAuditMessageRequest()
        {
            Ids = [request.Id],
            AuditId = request.UserId ?? User?.UserId ?? 0,
            AuditName = request.UserName ?? User?.RealName ?? string.Empty,
            Sequence = request.Sequence + 1,
            ProjectId = User?.ProjectId ?? 0,
        }, cancellationToken).ConfigureAwait(false);

        // Success is reported only after the progress update (when it applied), the audit slot
        // write and the message.
        return (true, subjectId);
    }

    /// <summary>
    /// 下一级审核
    /// </summary>
    /// <param name="request">请求参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns></returns>
    [NonAction]
    public async Task<(bool Result, int SubjectId)> NextAsync(NextAuditRequest request, CancellationToken cancellationToken = default)
    {
        // The returned subjectId is always 1.
        int subjectId = 1;

        // 设置审核进度
        var r1 = await _repository.AsUpdateable().SetColumns(it => it.Status == PurchaseOrderStatus.处理中).SetColumnsIF(true, it => it.NextAuditSequence == request.NextSequence).Where(it => it.Id == request.Id).ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
        // Progress is written first, with Status set to 處理中 and NextAuditSequence set to
        // request.NextSequence. A false result from the audit-slot step below comes after this
        // update has already run. No detail-quantity check is made on this path.
        if (!r1)
        {
            return (false, subjectId);
        }

        // 更新审核信息
        var result = await UpdatePurchaseOrderAuditInfoAsync(request, cancellationToken).ConfigureAwait(false);
        // Fails when request.Sequence has no audit slot (outside 1..4) or the row did not change.
        if (!result)
        {
            return (false, subjectId);
        }

        // 发送审核消息
        await _provider.GetRequiredService<IMessageService>().SendPurchaseOrderAuditAsync(new SendAuditMessageRequest()
        {
            Ids = [request.Id],
            AuditId = request.UserId ?? User?.UserId ?? 0,
            AuditName = request.UserName ?? User?.RealName ?? string.Empty,
            Sequence = request.Sequence + 1, 
            ProjectId = User?.ProjectId ?? 0,
        }, cancellationToken).ConfigureAwait(false);

        // The message uses request.Sequence + 1, not request.NextSequence.
        return (true, subjectId);
    }
    #endregion

    #region 公共方法

    /// <summary>
    /// 同步采购订单
    /// </summary>
    /// <param name="request">采购订单同步请求参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>操作结果</returns>
    [NonAction]
    [DisplayName("同步采购订单")]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetPurchaseOrderRequest> request, CancellationToken cancellationToken = default)
    {
        // Starts as a failure so that any path that sets nothing else reports Fail.
        SyncResult result = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);

        // Delete sync: an order that is already gone counts as success, so replaying the same
        // delete event still succeeds.
        if (request.IsDeleted && request.BusinessId > 0)
        {
            // Checks existence first, because DeleteAsync throws when the order does not exist.
            var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
            // Success when the order was absent or DeleteAsync removed it. Otherwise Fail.
            result = !exists || await DeleteAsync(new() { Id = request.BusinessId }, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        else
        {
            // A delete request without a positive BusinessId never matches either branch, so the
            // result stays Fail.
            if (!request.IsDeleted && request.Data.HasVal())
            {
                if (request.BusinessId > 0)
                {
                    // A known BusinessId overrides the Id in the payload, so the upsert targets
                    // the row mapped to this source record.
                    request.Data.Id = request.BusinessId;
                }

                // A positive Id is checked against the table; an Id of 0 goes straight to insert.
                if (request.Data.Id > 0)
                {
                    // Existing row: partial update. BusinessId is set from Data.Id so the
                    // published result names the local row.
                    if (await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken))
                    {
                        request.BusinessId = request.Data.Id;
                        // UpdateAsync skips null columns, so fields left out of the payload keep
                        // their stored values.
                        result = await UpdateAsync(request.Data, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
                    }
                    else
                    {
                        // The Id is positive but no row exists, so the record is inserted,
                        // carrying over whatever Id the mapping copies.
                        var r = await AddAsync(request.Data, cancellationToken);
                        // BusinessId is replaced only on success, with the ID the insert actually
                        // produced.
                        if (r.Result)
                        {
                            // Later sync events for this source record can then carry this
                            // BusinessId.
                            request.BusinessId = r.Id;
                        }

                        // Success or Fail follows the insert result alone.
                        result = r.Result ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
                    }
                }
                else
                {
                    // No Id at all: a plain insert.
                    var r = await AddAsync(request.Data, cancellationToken);
                    // As above, BusinessId takes the new row's ID only when the insert succeeded.
                    if (r.Result)
                    {
                        // Records the generated ID for the result message.
                        request.BusinessId = r.Id;
                    }

                    // The result mirrors the insert outcome.
                    result = r.Result ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
                }
            }
        }

        // True is returned only when the operation succeeded and a ResultEventId was supplied. A
        // successful sync without an event ID still returns false.
        if (result is not null && result.SyncStatus is SyncStatus.成功 && !string.IsNullOrWhiteSpace(request.ResultEventId))
        {
            // Publishes the outcome under the caller's event ID so the sender can match it to its
            // request.
            await MessageCenter.PublishSyncResultAsync(request.ResultEventId, result, cancellationToken);

            // Reached only after the success result was published.
            return true;
        }

        // Covers both failed syncs and successful ones with no ResultEventId.
        return false;
    }

    /// <summary>
    /// 删除采购订单
    /// </summary>
    /// <param name="request">参数请求</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>操作结果</returns>
    [ApiDescriptionSettings(Name = "Delete")]
    [HttpDelete]
    [DisplayName("删除采购订单")]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyPurchaseOrderRequest request, CancellationToken cancellationToken = default)
    {
        // Only a null request is rejected here. A missing row is handled by the existence check
        // that follows.
        if (request == null)
        {
            // The same error code is used for a null request as for a missing order ID.
            throw Oops.Oh(ErrorCode.订单ID不能为空);
        }

        // 检查订单是否存在
        if (!await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken))
        {
            // Throws instead of returning false, so HTTP callers and SyncAsync see a missing order
            // as an error. SyncAsync checks existence first to avoid this.
            throw Oops.Oh(ErrorCode.订单不存在);
        }

        // 删除订单
        return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
    }

    /// <summary>
    /// Inserts a new order mapped from the request and returns whether it worked along with the new
    /// ID. On success it also writes that ID back into the request, which is how SetAsync,
    /// SaveMainOrderAsync and SyncAsync learn the stored key.
    /// </summary>
    private async Task<(bool Result, long Id)> AddAsync(SetPurchaseOrderRequest request, CancellationToken cancellationToken = default)
    {
        // 参数验证
        if (request == null)
        {
            // A null request fails with the order-ID error code.
            throw Oops.Oh(ErrorCode.订单ID不能为空);
        }

        // 映射请求到实体
        var item = request.Adapt<PurchaseOrder>();
        // Stays false when mapping yields nothing or the insert fails.
        bool result = false;
        // Skips the insert when the mapped entity has no value.
        if (item.HasVal())
        {
            // 保存实体
            if (await _repository.InsertAsync(item, cancellationToken))
            {
                // The insert must also leave a positive Id on the entity. An insert that reports
                // success but leaves Id at 0 still counts as failure.
                result = item.Id > 0;
            }

            // The request's ID is touched only after a confirmed insert.
            if (result)
            {
                // Callers that hold the same request object see the stored ID after this call.
                request.Id = item.Id;
            }
        }

        // The ID is 0 whenever result is false, so callers never receive a partial ID.
        return (result, result ? item.Id : 0);
    }

    /// <summary>
    /// 更新采购订单
    /// </summary>
    /// <param name="request">采购订单更新请求参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>操作结果</returns>
    /// <remarks>
    /// 支持部分字段更新，只更新请求中包含的字段
    /// </remarks>
    private async Task<bool> UpdateAsync(SetPurchaseOrderRequest request, CancellationToken cancellationToken = default)
    {
        // 参数验证
        if (request == null)
        {
            // A null request is rejected before mapping.
            throw Oops.Oh(ErrorCode.订单ID不能为空);
        }

        // 映射请求到实体
        var entity = request.Adapt<PurchaseOrder>();
        // Stays false when mapping yields nothing.
        bool result = false;
        // An empty mapping performs no update and returns false.
        if (entity.HasVal())
        {
            // ignoreAllNullColumns leaves out every property that is null on the mapped entity.
            // Null request fields keep their stored values, while non-null defaults such as 0 are
            // still written. The row is matched by the entity's primary key.
            result = await _repository.AsUpdateable(entity)
                .IgnoreColumns(ignoreAllNullColumns: true)
                .ExecuteCommandAsync(cancellationToken) > 0;
        }

        // True only when at least one row was updated.
        return result;
    }

    /// <summary>
    /// 设置采购订单
    /// </summary>
    /// <param name="request">采购订单设置请求参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>操作结果</returns>
    /// <remarks>
    /// 根据请求参数中是否包含ID，自动判断是添加还是更新操作：
    /// - 如果ID为0或不存在，执行添加操作
    /// - 如果ID大于0且存在，执行更新操作
    /// </remarks>
    [ApiDescriptionSettings(Name = "Set")]
    [HttpPost]
    [DisplayName("设置采购订单")]
    public virtual async Task<bool> SetAsync(SetPurchaseOrderRequest request, CancellationToken cancellationToken = default)
    {
        // 参数验证
        if (request == null)
        {
            // A null request is rejected before any lookup.
            throw Oops.Oh(ErrorCode.订单ID不能为空);
        }

        // 执行操作
        bool result = false;
        // Update only when the Id is positive and the row exists. A positive Id with no row falls
        // through to insert, which is the path CreateAsync takes with its freshly generated ID.
        bool isUpdate = request.Id > 0 && await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        // The existence check picks update or insert.
        if (isUpdate)
        {
            // Partial update; null fields are left untouched.
            result = await UpdateAsync(request, cancellationToken);
        }
        else
        {
            // Only the success flag is kept. The new ID reaches the caller through request.Id, set
            // inside AddAsync.
            result = (await AddAsync(request, cancellationToken)).Item1;
        }

        // Reports whichever operation ran.
        return result;
    }

    /// <summary>
    /// 设置采购订单启/禁用状态
    /// </summary>
    /// <param name="request">采购订单启/禁用状态设置请求参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>操作结果</returns>
    [ApiDescriptionSettings(Name = "SetStatus")]
    [HttpPost]
    [DisplayName("设置采购订单启/禁用状态")]
    public virtual async Task<bool> SetStatusAsync(SetPurchaseOrderStatusRequest request, CancellationToken cancellationToken = default)
    {
        // 参数验证
        if (request == null)
        {
            // A null request fails before validation.
            throw Oops.Oh(ErrorCode.订单ID不能为空);
        }

        // Rejects numeric values that are not named members of PurchaseOrderStatus, for example a
        // raw cast of an unused number.
        if (!Enum.IsDefined(typeof(PurchaseOrderStatus), request.Status))
        {
            // An undefined status never reaches the database.
            throw Oops.Oh(ErrorCode.订单状态无效);
        }

        // Starts as true, so an ID that matches no order returns true without writing.
        bool result = true;

        // The whole entity is loaded so the update below is built from current values.
        var entity = await _repository.AsQueryable().FirstAsync(x => x.Id == request.Id, cancellationToken);
        // Nothing is updated when no order matches.
        if (entity.HasVal())
        {
            // The status is changed on the loaded entity, and every non-null column is written
            // back. Columns that were null when loaded are left out.
            int r = await _repository.AsUpdateable(entity)
                .ReSetValue(x =>
                {
                    // Only the status changes on the loaded entity.
                    x.Status = request.Status;
                })
                .IgnoreColumns(ignoreAllNullColumns: true, ignoreAllDefaultValue: false, ignoreNullColumn: false)
                .ExecuteCommandAsync(cancellationToken);

            // True when at least one row was written.
            result = r > 0;
        }

        // True when nothing matched or the update wrote a row.
        return result;
    }
    #endregion

    #region 私有方法

    /// <summary>
    /// 构建订单查询
    /// </summary>
    /// <param name="keyword">关键词</param>
    /// <param name="providerId">供应商ID</param>
    /// <param name="contact">联系人</param>
    /// <param name="date">订单日期</param>
    /// <param name="month">月份（格式：YYYY-MM）</param>
    /// <param name="statuses">订单状态</param>
    /// <param name="isMy">是否查看自己的订单</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>订单查询</returns>
    private async Task<ISugarQueryable<PurchaseOrderedItemResponse>?> BuildOrderQueryAsync(
        string? keyword = null,
        long? providerId = null,
        string? contact = null,
        DateTime? date = null,
        string? month = null,
        PurchaseOrderStatus[]? statuses = null,
        bool isMy = false,
        CancellationToken cancellationToken = default)
    {
        // Each filter below is added only when its argument is present, so a call with no
        // arguments returns every order.
        var query = _repository.AsQueryable();

        // 按状态筛选
        if (statuses != null && statuses.Length > 0)
        {
            // A null or empty status array adds no status filter.
            query = query.Where(o => statuses.Contains(o.Status));
        }

        // 供应商筛选
        if (providerId.HasValue)
        {
            // Copies the value into a local so the expression tree captures a plain long, not the
            // nullable wrapper.
            var providerIdValue = providerId.Value;
            // Exact match on the provider ID.
            query = query.Where(o => o.ProviderId == providerIdValue);
        }

        // 联系人筛选
        if (!string.IsNullOrWhiteSpace(contact))
        {
            // Contains becomes a substring match on the contact column.
            query = query.Where(o => o.Contact.Contains(contact));
        }

        // 关键词搜索
        if (!string.IsNullOrWhiteSpace(keyword))
        {
            // One keyword is matched as a substring against five columns combined with OR, so a
            // hit in any one of them keeps the row.
            query = query.Where(o => o.OrderNo.Contains(keyword) || o.ProviderAddress.Contains(keyword) || o.Address.Contains(keyword) || o.Remark.Contains(keyword) || o.Contact.Contains(keyword));
        }

        // 日期筛选
        if (date.HasValue && !DateTime.TryParse(date.Value.ToString("yyyy-MM-dd"), out DateTime parsedDate))
        {
            // The date is formatted as yyyy-MM-dd and parsed back, and the request fails if that
            // parse fails. The actual range filter comes later.
            throw Oops.Oh("日期格式不正确，请使用 yyyy-MM-dd 格式");
        }

        // 月份筛选
        if (!string.IsNullOrWhiteSpace(month) && (!month.TryToDateTime(out DateTime? dt) || !dt.HasValue))
        {
            // A non-blank month must parse to a value, or the whole query is refused.
            throw Oops.Oh(ErrorCode.月份格式不正确);
        }

        // Restricts the list to the current user, in three exclusive ways: as an auditor, when
        // providerId names a Provider or Building row, or as the order's creator.
        if (isMy)
        {
            // Without a current user the ID is 0, which matches no auditor entry with the positive
            // IDs loaded by _auditorsLazy.
            var userId = User?.UserId ?? 0;
            // The first call starts the auditor query; later calls on this instance reuse the
            // finished task.
            var auditors = await _auditorsLazy.Value;
            // Auditors are recognised by PersonnelId matching the current user ID.
            if (auditors != null && auditors.Any(a => a.Id == userId))
            {
                // For an auditor, recalled orders are hidden, along with pending-review orders
                // whose NextAuditSequence equals the auditor's own sequence (the first one listed
                // for that user). For example, an auditor at sequence 2 does not see 待审核 orders
                // with NextAuditSequence 2. The status is compared as an int against 已撤回's value.
                query = query.Where(o => (int)o.Status != PurchaseOrderStatus.已撤回.GetHashCode() && !(o.Status == PurchaseOrderStatus.待审核 && o.NextAuditSequence == auditors.Where(a => a.Id == userId).Select(a => a.Sequence).FirstOrDefault()));
            }
            else if (_repository.Context.Queryable<Provider>().Any(c => c.Id == providerId) || _repository.Context.Queryable<Building>().Any(b => b.Id == providerId))
            {
                // When the supplied providerId names an existing Provider or Building, orders are
                // matched by ProviderId equal to the current user's ID.
                query = query.Where(it => it.ProviderId == userId);
            }
            else // 检查请求人
            {
                // Everyone else sees only orders they created.
                query = query.Where(it => it.CreateBy == userId);
            }
        }

        // A date filter covers the whole calendar day, not an exact timestamp.
        if (date.HasValue)
        {
            // 使用日期范围查询，确保包含当天的所有时间
            var startDate = date.Value.Date; // 当天0:00:00
            // One tick before the next midnight. For example, an input of 15:30 gives 00:00:00
            // through 23:59:59.9999999 of the same day.
            var endDate = date.Value.Date.AddDays(1).AddTicks(-1); // 当天23:59:59.9999999
            // Both bounds are inclusive, so orders at midnight and at the last tick are included.
            query = query.Where(o => o.OrderDate >= startDate && o.OrderDate <= endDate);
        }

        // The month is parsed again to build the range. It was already validated above, so this
        // only adds a filter when the month is present and valid.
        if (month.TryToDateTime(out DateTime? d) && d.HasValue)
        {
            // GetTimeRange supplies the Start and End for the parsed month.
            var taskTimeRange = d.Value.GetTimeRange();
            // Both ends are inclusive, matching the day filter above.
            query = query.Where(t => t.OrderDate >= taskTimeRange.Start && t.OrderDate <= taskTimeRange.End);
        }

        // The projection returns all four audit slots (by, name, sign, result, remark) so the list
        // can show each review step without another query.
        return query.Select(it => new PurchaseOrderedItemResponse
        {
            Id = it.Id,
            OrderNo = it.OrderNo,
            TotalPrice = it.TotalPrice,
            ProviderId = it.ProviderId,
            ClientName = it.ClientName,
            ClientAddress = it.ClientAddress,
            Department = it.Department,
            Address = it.Address,
            ProviderAddress = it.ProviderAddress,
            Contact = it.Contact,
            SiteContact = it.SiteContact,
            Phone = it.Phone,
            MaterialItemNum = it.MaterialItemNum,
            ProjectName = it.ProjectName,
            OrderDate = it.OrderDate,
            ExpectedDate = it.ExpectedDate,
            ExpiryDate = it.ExpiryDate,
            Status = it.Status,
            Audit1By = it.Audit1By,
            Audit1Name = it.Audit1Name,
            Audit1Sign = it.Audit1Sign,
            Audit1Result = it.Audit1Result,
            Audit1Remark = it.Audit1Remark,
            Audit2By = it.Audit2By,
            Audit2Name = it.Audit2Name,
            Audit2Sign = it.Audit2Sign,
            Audit2Result = it.Audit2Result,
            Audit2Remark = it.Audit2Remark,
            Audit3By = it.Audit3By,
            Audit3Name = it.Audit3Name,
            Audit3Sign = it.Audit3Sign,
            Audit3Result = it.Audit3Result,
            Audit3Remark = it.Audit3Remark,
            Audit4By = it.Audit4By,
            Audit4Name = it.Audit4Name,
            Audit4Sign = it.Audit4Sign,
            Audit4Result = it.Audit4Result,
            Audit4Remark = it.Audit4Remark,
        });
    }

    /// <summary>
    /// 分页查询采购订单列表
    /// </summary>
    /// <param name="query">查询条件构建器</param>
    /// <param name="page">页码</param>
    /// <param name="size">每页数量</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>分页采购订单列表</returns>
    private async Task<IPagedList<PurchaseOrderedItemResponse>> ExecuteOrderQueryAsync(
        ISugarQueryable<PurchaseOrderedItemResponse>? query,
        int page,
        int size,
        CancellationToken cancellationToken = default)
    {
        // A null query becomes an empty page that keeps the requested page number and size, so
        // callers always get a list object.
        var result = query != null 
            ? await query.ToPagedListAsync(page, size, cancellationToken).ConfigureAwait(false)
            : new PagedList<PurchaseOrderedItemResponse>(Array.Empty<PurchaseOrderedItemResponse>(), 0, page, size);

        // 如果数据为空，直接返回
        if (result?.Items?.Count == 0)
        {
            // An empty page skips the auditor-role lookup.
            return result;
        }

        // 填充未分配的审核人信息（支持多人同一顺位）
        await FillUnassignedReviewersAsync(result.Items, cancellationToken).ConfigureAwait(false);

        // Items have been filled with reviewer info in place.
        return result;
    }

    /// <summary>
    /// 填充订单列表中的未分配审核人信息，只显示"可审核"角色（支持多人同一顺位，竖线分隔）
    /// </summary>
    /// <param name="orderItems">订单列表</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>填充任务</returns>
    private async Task FillUnassignedReviewersAsync(List<PurchaseOrderedItemResponse> orderItems, CancellationToken cancellationToken = default)
    {
        // 预先加载审核人角色信息（一次性获取，避免循环查询）
        var auditorService = _provider.GetService<IAuditorsService>();
        // Roles are loaded once for the purchase-order subject and reused for every row, avoiding
        // a query per order.
        var roles = await auditorService.GetListAsync((long)SubjectType.采购订单, cancellationToken).ConfigureAwait(false);
        // Without a logged-in user the current ID is 0.
        var currentUserId = User?.UserId ?? 0;
        // The predicate is true for orders outside 待审核 and 处理中, so SetUnassignedReviewersAsync can
        // treat those orders differently from the ones still in review.
        orderItems.SetUnassignedReviewers(roles, currentUserId, order => order.Status != PurchaseOrderStatus.待审核 && order.Status != PurchaseOrderStatus.处理中, 0);
    }

    /// <summary>
    /// 验证创建请求的有效性
    /// </summary>
    /// <param name="request">创建请求</param>
    /// <exception cref="ArgumentNullException">当请求为空时抛出</exception>
    private void ValidateCreateRequest(CreateOrderRequest request)
    {
        // A null request throws ArgumentNullException before any other check.
        ArgumentNullException.ThrowIfNull(request);
        // At least one line item is required.
        if (request.Items == null || request.Items.Count() == 0)
        {
            // Empty items fail with their own error code.
            throw Oops.Oh(ErrorCode.里面项为空);
        }

        // At least one item must carry a positive deepen ID. For example, items whose DeepIds are
        // all 0 are rejected here.
        if (!request.Items.Any(item => item?.DeepIds != null && item.DeepIds.Any(deepId => deepId > 0)))
        {
            // Raised when no item links to any deepen record.
            throw Oops.Oh(ErrorCode.合并项为空);
        }
    }

    /// <summary>
    /// 获取所需仓储实例
    /// </summary>
    /// <returns>仓储实例元组</returns>
    private (ISqlSugarRepository<PurchaseDeepen>, ISqlSugarRepository<PurchaseOrderDetail>, ISqlSugarRepository<PurchaseDeepenOrder>) GetRepositories()
    {
        // Resolved fresh on every call from the provider, with the provider's lifetime rules.
        return (
            _provider.GetRequiredService<ISqlSugarRepository<PurchaseDeepen>>(),
            _provider.GetRequiredService<ISqlSugarRepository<PurchaseOrderDetail>>(),
            _provider.GetRequiredService<ISqlSugarRepository<PurchaseDeepenOrder>>()
        );
    }

    /// <summary>
    /// 确保订单ID有效，如果为0则生成新ID
    /// </summary>
    /// <param name="request">创建请求</param>
    private void EnsureOrderId(CreateOrderRequest request)
    {
        // Keeps a positive caller-supplied ID; otherwise takes a new Yitter ID. Details and deepen
        // links built afterwards reference this value.
        request.Id = request.Id <= 0 ? YitIdHelper.NextId() : request.Id;
    }

    /// <summary>
    /// 生成订单明细
    /// </summary>
    /// <param name="request">创建请求</param>
    /// <param name="detailRepository">明细仓储</param>
    /// <returns>明细列表和深化明细映射关系</returns>
    private (List<PurchaseOrderDetail>, Dictionary<long, long>, long[]) GenerateOrderDetails(CreateOrderRequest request, ISqlSugarRepository<PurchaseOrderDetail> detailRepository)
    {
        // Sized to the item count; items with no DeepIds are skipped, so the list can end up
        // shorter.
        var orderDetails = new List<PurchaseOrderDetail>(request.Items.Count());
        // Pre-sized at twice the item count, since one item can map several deepen IDs.
        var deepIdToDetailMap = new Dictionary<long, long>(request.Items.Count() * 2);
        // A set, so a deepen ID listed under two items is inserted and checked only once.
        var allDeepIds = new HashSet<long>();

        // 为每个选中的合并项创建一个订单明细记录
        foreach (var item in request.Items)
        {
            // Items without any deepen IDs get no detail row at all, although SaveMainOrderAsync
            // still counts them in TotalNum and MaterialItemNum.
            if (item?.DeepIds == null || item.DeepIds.Count() == 0)
            {
                // Moves on to the next item.
                continue;
            }

            // The detail ID is generated here, not by the database, so the deepen map can point at
            // it before anything is inserted.
            var detailId = YitIdHelper.NextId(); ;
            // AuditPurchaseNum starts equal to PurchaseNum, so the approval checks pass until one
            // of them is changed. A null unit price counts as 0: price 12.5 × quantity 4 gives a
            // total of 50.
            var orderDetail = new PurchaseOrderDetail
            {
                Id = detailId,
                Sequence = item.Sequence,
                MaterialId = item.MaterialId,
                PurchaseNum = item.PurchaseNum, // 直接使用请求中的数量
                AuditPurchaseNum = item.PurchaseNum ,
                PurchaseUnitPrice = item.PurchaseUnitPrice ?? 0,
                PurchaseTotalPrice = (item.PurchaseUnitPrice ?? 0) * item.PurchaseNum, // 使用请求中的数量计算金额
                OrderId = request.Id
            };

            // 先创建并添加订单明细到列表中
            orderDetails.Add(orderDetail);

            // Each positive deepen ID of the item is mapped to this item's detail row.
            foreach (var deepId in item.DeepIds )
            {
                // Zero and negative deepen IDs are ignored.
                if (deepId <= 0)
                {
                    // Moves on without adding the ID to the map or the set.
                    continue;
                }
                
                // 设置映射关系：每个DeepId对应所属合并项的订单明细Id
                deepIdToDetailMap[deepId] = detailId;
                // If two items list the same ID, the map keeps the later item's detail ID, while
                // the set holds the ID once.
                allDeepIds.Add(deepId);
            }
        }

        // 更新主订单总价
        request.TotalPrice = orderDetails.Sum(d => d.PurchaseTotalPrice);

        // The total is the sum of the detail line totals, so skipped items add nothing. For
        // example, lines of 50 and 30 give 80.
        return (orderDetails, deepIdToDetailMap, allDeepIds.ToArray());
    }

    /// <summary>
    /// 保存主订单信息
    /// </summary>
    /// <param name="request">创建请求</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>保存结果</returns>
    private Task<bool> SaveMainOrderAsync(CreateOrderRequest request, CancellationToken cancellationToken = default)
    {
        // MaterialItemNum counts distinct materials across all items, and TotalNum sums their
        // quantities. For example, three items where two share a material give MaterialItemNum 2.
        try
        {
            // 计算明细项数量和总数量
            request.MaterialItemNum = request.Items.DistinctBy(it => it.MaterialId).Count();
            // Items skipped for having no deepen IDs are still counted in this sum.
            request.TotalNum = request.Items.Sum(it => it.PurchaseNum);

            // The request already has a positive, new ID, so SetAsync takes the insert path.
            return SetAsync(request, cancellationToken);
        }
        catch (Exception ex)
        {
            // The order number is logged to identify which header failed.
            _logger.LogError(ex, "保存主订单失败，订单号：{OrderNo}", request.OrderNo);
            // The caller turns false into a save-failure error.
            return Task.FromResult(false);
        }
    }

    /// <summary>
    /// 批量插入订单明细
    /// </summary>
    /// <param name="detailRepository">明细仓储</param>
    /// <param name="orderDetails">明细列表</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>插入结果</returns>
    private Task<bool> InsertOrderDetailsAsync(ISqlSugarRepository<PurchaseOrderDetail> detailRepository, List<PurchaseOrderDetail> orderDetails, CancellationToken cancellationToken = default)
    {
        // An empty list counts as success without touching the database.
        if (orderDetails.Count == 0)
        {
            // Nothing to insert.
            return Task.FromResult(true);
        }

        // Errors raised while starting the insert are logged and turned into false.
        try
        {
            // All details go to the database in one batch insert.
            return detailRepository.InsertRangeAsync(orderDetails, cancellationToken);
        }
        catch (Exception ex)
        {
            // The logged count identifies the size of the failed batch.
            _logger.LogError(ex, "批量插入订单明细失败，明细数量：{Count}", orderDetails.Count);
            // CreateAsync turns false into its batch-insert error.
            return Task.FromResult(false);
        }
    }

    /// <summary>
    /// 插入深化订单关联数据
    /// </summary>
    /// <param name="deepenRepository">深化采购订单仓储</param>
    /// <param name="deepOrderRepository">深化订单关系仓储</param>
    /// <param name="deepIds">深化ID数组</param>
    /// <param name="orderId">订单ID</param>
    /// <param name="deepIdToDetailMap">深化明细映射</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>插入结果</returns>
    private async Task<bool> InsertDeepenOrderRelationsAsync(
        ISqlSugarRepository<PurchaseDeepen> deepenRepository,
        ISqlSugarRepository<PurchaseDeepenOrder> deepOrderRepository,
        long[] deepIds,
        long orderId,
        Dictionary<long, long> deepIdToDetailMap,
        CancellationToken cancellationToken = default)
    {
        // Any exception in this block, including the shortage error thrown below, is logged and
        // returned as false.
        try
        {
            // 先验证这些ID是否存在且未被使用
            var query = await deepenRepository.Context.Queryable<PurchaseDeepen, PurchaseDeepenOrder>((pd, pdo) => new SugarJoinInfo(pd.Id == pdo.DeepenId, JoinType.Left))
                .Where((pd, pdo) => pdo.DeepenId == null) // 只查询未被任何订单使用的深化记录
                .Where((pd, pdo) => deepIds.Contains(pd.Id)) // 只查询当前订单要使用的深化记录
                .Select((pd, pdo) =>
                new
                {
                    pd.Id,
                    pd.ApplyId,
                    pdo.OrderId
                })
                .ToListAsync(cancellationToken);

            // Every requested ID must exist and have no link row yet. For example, asking for 3
            // IDs when one is already linked finds 2 and fails, so no partial links are written.
            if (query.Count != deepIds.Length)
            {
                // Found and required counts are logged for diagnosis.
                _logger.LogError("深化记录不足，只找到 {FoundCount} 条，需要 {RequiredCount} 条", query.Count, deepIds.Length);
                // Caught by the catch below, so CreateAsync sees false and raises its own relation
                // error.
                throw Oops.Oh(ErrorCode.深化记录不足);
            }

            // 准备插入数据
            var insertData = new List<PurchaseDeepenOrder>();
            // One link row is built per free deepen record found.
            foreach (var deepen in query)
            {
                // IDs are checked against the map built with the details; an ID not in the map
                // produces no link.
                if (deepIdToDetailMap.TryGetValue(deepen.Id, out long detailId))
                {
                    // Each link copies ApplyId from the deepen record and points at both the order
                    // and the detail row created for that deepen ID.
                    insertData.Add(new PurchaseDeepenOrder
                    {
                        DeepenId = deepen.Id,
                        ApplyId = deepen.ApplyId,
                        OrderDetailId = detailId, // 使用预先为每个DeepId分配的订单明细ID
                        OrderId = orderId
                    });
                }
            }

            // An empty list skips the insert, and the method still returns true.
            if (insertData.Count > 0)
            {
                // 批量插入关联记录
                await deepOrderRepository.InsertRangeAsync(insertData, cancellationToken);
                // The number of link rows written is logged.
                _logger.LogInformation("成功插入 {Count} 条深化订单关联记录", insertData.Count);
            }

            // Success once the links, if any, are written.
            return true;
        }
        catch (Exception ex)
        {
            // Covers both the shortage error and database failures.
            _logger.LogError(ex, "插入深化订单关联数据异常");
            // CreateAsync turns this into its relation-insert error.
            return false;
        }
    }

    /// <summary>
    /// 更新深化记录的采购订单号
    /// </summary>
    /// <param name="deepenRepository">深化采购订单仓储</param>
    /// <param name="deepIds">深化ID列表</param>
    /// <param name="orderNo">采购订单号</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>更新结果</returns>
    private async Task<bool> UpdateDeepenOrderNumbersAsync(
        ISqlSugarRepository<PurchaseDeepen> deepenRepository,
        long[] deepIds,
        string orderNo,
        CancellationToken cancellationToken = default)
    {
        // Errors are logged and reported as false.
        try
        {
            // Stamps the order number onto every listed deepen record. The result is true when at
            // least one row changed.
            return await deepenRepository.AsUpdateable()
                .SetColumns(it => it.PurchaseNo == orderNo)
                .Where(it => deepIds.Contains(it.Id))
                .ExecuteCommandHasChangeAsync(cancellationToken);
        }
        catch (Exception ex)
        {
            // Logged without the IDs.
            _logger.LogError(ex, "更新深化记录采购订单号失败");
            // False tells the caller that the stamp did not happen.
            return false;
        }
    }

    /// <summary>
    /// 写入订单处理日志
    /// </summary>
    /// <param name="orderId">订单ID</param>
    /// <param name="status">订单状态</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>写入结果</returns>
    private Task<bool> WriteOrderProcessLogAsync(long orderId, PurchaseOrderStatus status, CancellationToken cancellationToken = default)
    {
        // Resolves the process repository at call time.
        var processRepository = _provider.GetRequiredService<ISqlSugarRepository<PurchaseOrderProcess>>();
        // The status description serves as both the result text and the note.
        var statusDescription = status.GetDescription();

        // Records the order and status; other log columns are left at their defaults.
        var processLog = new PurchaseOrderProcess
        {
            OrderId = orderId,
            Status = status,
            Result = statusDescription,
            Notes = statusDescription,
        };

        // Exceptions raised while starting the insert are logged and reported as false.
        try
        {
            // Returns the repository's insert task directly.
            return processRepository.InsertAsync(processLog, cancellationToken);
        }
        catch (Exception ex)
        {
            // The order ID is logged to identify the failed entry.
            _logger.LogError(ex, "写入订单处理日志失败，订单ID：{OrderId}", orderId);
            // False tells the caller the log entry was not written.
            return Task.FromResult(false);
        }
    }

    /// <summary>
    /// 更新采购订单的审核人信息
    /// </summary>
    /// <param name="request">审核请求参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>操作结果</returns>
    private async Task<bool> UpdatePurchaseOrderAuditInfoAsync(BaseAuditRequest request, CancellationToken cancellationToken = default)
    {
        // The request's user takes priority over the current user; with neither present the ID is
        // 0 and the name is empty.
        long userId = request.UserId ?? User?.UserId ?? 0;
        string userName = request.UserName ?? User?.RealName ?? string.Empty;
        // Stored as 1 for agree and 0 for reject.
        var auditResult = request.Agree ? 1 : 0;

        // Each review step has its own column group, keyed 1 to 4. A blank remark is not written,
        // so an earlier remark in that slot is kept.
        var dict = new Dictionary<int, Action<IUpdateable<PurchaseOrder>>>()
            {
                { 1, updateable => updateable
                    .SetColumns(it => it.Audit1By == userId)
                    .SetColumns(it => it.Audit1Name == userName)
                    .SetColumns(it => it.Audit1Sign == request.Sign)
                    .SetColumns(it => it.Audit1Result == auditResult)
                    .SetColumnsIF(!string.IsNullOrWhiteSpace(request.Remark), it => it.Audit1Remark == request.Remark) },
                { 2, updateable => updateable
                    .SetColumns(it => it.Audit2By == userId)
                    .SetColumns(it => it.Audit2Name == userName)
                    .SetColumns(it => it.Audit2Sign == request.Sign)
                    .SetColumns(it => it.Audit2Result == auditResult)
                    .SetColumnsIF(!string.IsNullOrWhiteSpace(request.Remark), it => it.Audit2Remark == request.Remark) },
                { 3, updateable => updateable
                    .SetColumns(it => it.Audit3By == userId)
                    .SetColumns(it => it.Audit3Name == userName)
                    .SetColumns(it => it.Audit3Sign == request.Sign)
                    .SetColumns(it => it.Audit3Result == auditResult)
                    .SetColumnsIF(!string.IsNullOrWhiteSpace(request.Remark), it => it.Audit3Remark == request.Remark) },
                { 4, updateable => updateable
                    .SetColumns(it => it.Audit4By == userId)
                    .SetColumns(it => it.Audit4Name == userName)
                    .SetColumns(it => it.Audit4Sign == request.Sign)
                    .SetColumns(it => it.Audit4Result == auditResult)
                    .SetColumnsIF(!string.IsNullOrWhiteSpace(request.Remark), it => it.Audit4Remark == request.Remark) }
            };

        // A Sequence outside 1..4 finds no entry and leaves action null.
        dict.TryGetValue(request.Sequence, out Action<IUpdateable<PurchaseOrder>> action);

        // No slot means no update.
        if (action is not null)
        {
            // A column-level update on the order table, with no entity loaded.
            var updateable = _repository.AsUpdateable();
            // Adds the SET clauses for the chosen slot.
            action.Invoke(updateable);
            // Limits the update to the requested order.
            var entity = await updateable
                .Where(it => it.Id == request.Id)
                .ExecuteCommandAsync(cancellationToken).ConfigureAwait(false);

            // True when at least one row was updated.
            return entity > 0;
        }

        // An unknown Sequence reports failure without touching the database.
        return false;
    }
    #endregion
}
