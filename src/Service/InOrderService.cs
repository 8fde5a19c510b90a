/*
 * Manages warehouse inbound orders: it serves list, get, upsert and delete endpoints, and it
 * provides non-action methods that move an order through its audit statuses and apply records
 * synchronised from elsewhere. SetAsync and SyncAsync both decide between AddAsync and UpdateAsync
 * by checking whether the id already exists. The public GetAsync builds a joined query and hands
 * it to the private GetAsync, which projects the response and attaches audit signatures. Each
 * audit transition is a conditional update that only fires from the expected prior status.
 * RejectAsync and NextAsync then append a workflow record through a service resolved from the
 * container.
 */
using System.ComponentModel;

using Furion.FriendlyException;

using Mapster;

using Microsoft.AspNetCore.Http;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

using NStandard;

using SqlSugar;

using RenneVik.CAP;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Request;
using RenneVik.Warehouse;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 入库单服务类
/// </summary>
[Description("入库单服务类")]
[DisplayName("入库单服务类")]
[Audit((long)SceneType.InOrder)]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
public class InOrderService : BaseService, IInOrderService
{
    /// <summary>
    /// Used to resolve IWorkflowRecordService and the AuditProcess repository on demand inside
    /// individual methods, rather than injecting them through the constructor.
    /// </summary>
    private readonly IServiceProvider _provider;
    /// <summary>
    /// Repository for the InOrder table; every read and write on orders in this class goes through
    /// it.
    /// </summary>
    private readonly ISqlSugarRepository<InOrder> _repository;

    /// <summary>
    /// 审核类型
    /// </summary>
    public virtual SubjectType SubjectType => SubjectType.InOrder;

    /// <summary>
    /// 审核状态类型
    /// </summary>
    public virtual Type StatusType => typeof(InOrderStatus);

    /// <summary>
    /// 入库单是否提交
    /// </summary>
    [NonAction]
    public Task<bool> CheckAsync(long id, CancellationToken cancellationToken = default)
    {
        // Returns true only when the order exists and its status value is below Auditing. A
        // missing id and an order already at or past Auditing both give false.
        return _repository.IsAnyAsync(it => it.Id == id && it.Status < InOrderStatus.Auditing, cancellationToken);
    }

    /// <summary>
    /// 驳回审核
    /// </summary>
    /// <param name="request">审核请求参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>审核成功否</returns>
    [NonAction]
    public async Task<(bool, int)> RejectAsync(RejectAuditRequest request, CancellationToken cancellationToken = default)
    {
        // The status value is returned as the int in the tuple on every path, even when the update
        // fails.
        var status = InOrderStatus.Rejected;
        // This single conditional update rejects only orders currently UnderAudit or Approved; any
        // other status, or an unknown id, changes no row. AuditProcessId is overwritten only when
        // the request carries a positive value.
        var result = await _repository.AsUpdateable()
            .SetColumns(it => (int)it.Status == (int)status)
            // 更新审核流ID
            .SetColumnsIF(request.AuditProcessId > 0, it => it.AuditProcessId == request.AuditProcessId)
            .Where(it => it.Id == request.Id && (it.Status == InOrderStatus.UnderAudit || it.Status == InOrderStatus.Approved))
            .ExecuteCommandHasChangeAsync(cancellationToken)
            .ConfigureAwait(false);

        // No row changed, so no workflow record is written and the caller gets false.
        if (!result)
        {
            return (false, (int)status);
        }

        // The rejection is logged as a workflow record after the status change. The overall result
        // becomes the outcome of that write, so a failed write reports false even though the
        // status column was already changed.
        var workflowRecordService = _provider.GetRequiredService<IWorkflowRecordService>();
        result = await workflowRecordService.WriteAsync<InOrderStatus>([new WriteWorkflowRecordRequest<InOrderStatus>()
        {
            SubjectType = SubjectType.InOrder,
            SubjectId = request.Id,
            Status = status,
            Notes = request.Remark
        }], cancellationToken).ConfigureAwait(false);

        return (result, (int)status);
    }

    /// <summary>
    /// 同意审核
    /// </summary>
    /// <param name="request">审核请求参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>审核成功否</returns>
    [NonAction]
    public async Task<(bool, int)> AgreeAsync(AgreeAuditRequest request, CancellationToken cancellationToken = default)
    {
        // Approval reads the current status first so the update below can be bound to exactly that
        // value.
        var targetStatus = InOrderStatus.Approved;
        // Reads only the Status column of the matching order.
        var originalStatus = await _repository.AsQueryable()
            .Where(it => it.Id == request.Id)
            .Select(it => it.Status)
            .FirstAsync(cancellationToken).ConfigureAwait(false);
        // Adding the status just read to the filter makes the update change nothing if another
        // call altered the status between the read and the write.
        var where = Expressionable.Create<InOrder>().And(it => it.Id == request.Id && (int)it.Status == (int)originalStatus).ToExpression();
        var result = false;
        // Two cases proceed. UnderAudit moves to Approved. An order already Approved only has its
        // AuditProcessId refreshed, and only when a positive one is supplied. Every other status
        // leaves result false. Unlike RejectAsync and NextAsync, this method writes no workflow
        // record.
        if (originalStatus == InOrderStatus.UnderAudit || (originalStatus == targetStatus && request.AuditProcessId > 0))
        {
            // 提交审核标记
            result = await _repository.AsUpdateable()
                .SetColumnsIF(originalStatus == InOrderStatus.UnderAudit, it => (int)it.Status == (int)targetStatus)
                // 更新审核流ID
                .SetColumnsIF(request.AuditProcessId > 0, it => it.AuditProcessId == request.AuditProcessId)
                .Where(where)
                .ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
        }

        // Approved is returned as the status even when nothing was updated.
        return (result, (int)targetStatus);
    }

    /// <summary>
    /// 进入下一轮审核
    /// </summary>
    /// <param name="request">审核请求参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>审核成功否</returns>
    [NonAction]
    public async Task<(bool, int)> NextAsync(NextAuditRequest request, CancellationToken cancellationToken = default)
    {
        // The transition is from the status whose underlying value is one below Auditing. For
        // example, were Auditing backed by 3, only orders at status value 2 would match.
        var targetStatus = InOrderStatus.Auditing;
        var originalStatus = targetStatus - 1;
        var whereExpression = Expressionable.Create<InOrder>()
            .And(it => it.Id == request.Id && (int)it.Status == (int)originalStatus).ToExpression();

        var result = false;
        // The existence check and the update share the same id-and-status filter, so an order in
        // any other status falls through with result false.
        if (await _repository.IsAnyAsync(whereExpression, cancellationToken).ConfigureAwait(false))
        {
            // Sets Auditing, and also sets AuditProcessId when a positive one is given. The filter
            // is repeated so a concurrent status change makes this report no change.
            result = await _repository.AsUpdateable()
                     .SetColumns(it => (int)it.Status == (int)targetStatus)
                     // 更新审核流ID
                     .SetColumnsIF(request.AuditProcessId > 0, it => it.AuditProcessId == request.AuditProcessId)
                     .Where(whereExpression)
                     .ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
            if (!result)
            {
                return (false, (int)targetStatus);
            }
            // The move into Auditing is recorded as a workflow record, and the method's result
            // becomes the success of that write.
            var workflowRecordService = _provider.GetRequiredService<IWorkflowRecordService>();
            result = await workflowRecordService.WriteAsync<InOrderStatus>([new WriteWorkflowRecordRequest<InOrderStatus>()
            {
                SubjectType = SubjectType.InOrder,
                SubjectId = request.Id,
                Status = targetStatus,
                Notes = request.Remark
            }], cancellationToken).ConfigureAwait(false);
        }
        else if (originalStatus == targetStatus)
        {
            result = true;
        }

        if (!result)
        {
            return (false, (int)targetStatus);
        }

        return (result, (int)targetStatus);
    }

    /// <summary>
    /// 获取入库单
    /// </summary>
    /// <param name="queryable">入库单查询器</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns></returns>
    private async Task<InOrderResponse?> GetAsync(ISugarQueryable<InOrder, Provider> queryable, CancellationToken cancellationToken = default)
    {
        // Projects the order, the provider name from the joined Provider row, and the nested
        // material records and workflow records into one response. FirstAsync takes the first
        // match, so the result is null when the id is not found.
        var result = await queryable
                .Select((it, p) => new InOrderResponse()
                {
                    Id = it.Id,
                    OrderNo = it.OrderNo,
                    ProviderId = it.ProviderId,
                    ProviderName = p.Name,
                    ProjectId = it.ProjectId,
                    ProjectName = it.ProjectName,
                    Address = it.Address,
                    Status = it.Status,
                    Remark = it.Remark,
                    CreateUserName = it.CreateUserName,
                    CreateTime = it.CreateTime,
                    Records = it.Records.Select(r => new SimpleInRecord()
                    {
                        Id = r.Id,
                        MaterialId = r.MaterialNameListId,
                        MaterialName = r.Material.Name,
                        MaterialCode = r.Material.Code,
                        MaterialTypeId = r.Material.MaterialTypeId,
                        MaterialTypeName = r.Material.Type.Name,
                        Num = r.Num,
                        UnitName = r.Material.UnitName,
                        SinglePrice = r.SinglePrice,
                        MSize = r.Material.MSize,
                        LocationDesc = r.LocationDesc,
                        No = r.No,
                        PlateNo = r.PlateNo,
                        PhotoUrl = r.Material.PhotoUrl
                    }).ToList(),
                    Processes = it.WorkflowRecords.Select(wr => new ProcessItem()
                    {
                        Id = wr.Id,
                        Status = wr.Status,
                        StatusName = wr.StatusName,
                        StatusDescription = wr.StatusDescription,
                        StatusLanguage = wr.StatusLanguage,
                        Result = wr.Result,
                        Remark = wr.Notes,
                        CreateUserId = wr.CreateBy,
                        CreateUserName = wr.CreateUserName,
                        CreateTime = wr.CreateTime
                    }).ToList()
                })
                .FirstAsync(cancellationToken)
                .ConfigureAwait(false);
        // Audit signatures are only attached when the order was found.
        if (result != null)
        {
            // 如果曾被驳回，lastRejectItem就不会空
            // 只显示驳回以后流程出来的审批人意见
            var auditProcessRepository = _provider.GetRequiredService<ISqlSugarRepository<AuditProcess>>();
            // Loads every audit-process row for this order under the inbound-order scene; this
            // runs as a separate query after the main projection.
            var processAuditItems = await auditProcessRepository
                .GetListAsync(it => it.SceneId == (long)SceneType.InOrder && it.SubjectId == result.Id, cancellationToken)
                .ConfigureAwait(false);
            // Sorting by CreateTime before LastOrDefault picks the most recent rejection, not just
            // the last row returned.
            var lastRejectItem = processAuditItems
                .OrderBy(it => it.CreateTime)
                .LastOrDefault(it => it.AuditResult == (int)AuditResult.Reject);
            // After a rejection, only signatures created later than it are kept, ordered by
            // Sequence. For example, rows at t1 (seq 1), t2 (seq 2, reject) and t3 (seq 1) yield
            // only the t3 signature. Without any rejection, all rows are kept in Sequence order.
            result.AuditSigns = (lastRejectItem != null ? processAuditItems.Where(it => it.CreateTime > lastRejectItem.CreateTime).OrderBy(it => it.Sequence) : processAuditItems.OrderBy(it => it.Sequence))
                                .Select(it => new AuditSign() { Sequence = it.Sequence, Sign = it.AuditSign })
                                .ToList();
        }
        return result;
    }

    /// <summary>
    /// 构造函数
    /// </summary>
    public InOrderService(IServiceProvider provider, ISqlSugarRepository<InOrder> repository)
        : base(provider)
    {
        _provider = provider;
        _repository = repository;
    }

    /// <summary>
    /// 获取入库单列表
    /// </summary>
    [DisplayName("获取入库单列表")]
    [ApiDescriptionSettings(Name = "list")]
    [HttpPost]
    public virtual async Task<IEnumerable<InOrderItemResponse>> GetListAsync(ListInOrderRequest request, CancellationToken cancellationToken = default)
    {
        // Returns every order sorted by OrderNo. Select<InOrderItemResponse>() lets SqlSugar map
        // columns onto the response type by property name.
        return await _repository.AsQueryable()
            .OrderBy(x => x.OrderNo)
            .Select<InOrderItemResponse>()
            .ToListAsync(cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// 获取入库单
    /// </summary>
    [ApiDescriptionSettings(Name = "Get")]
    [HttpGet]
    [DisplayName("获取单条入库单对象实例")]
    public virtual Task<InOrderResponse?> GetAsync([FromQuery] KeyInOrderRequest request, CancellationToken cancellationToken = default)
    {
        // A missing query object is rejected with D3000 before any database access.
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.D3000);
        }

        // Includes loads records with their material and material type, used by the nested
        // projection. The left join keeps orders whose ProviderId matches no provider, leaving
        // ProviderName empty.
        var queryable = _repository.AsQueryable()
            .Includes(it => it.Records, r => r.Material, m => m.Type)
            .LeftJoin<Provider>((it, p) => it.ProviderId == p.Id)
            .Where(x => x.Id == request.Id);
        return GetAsync(queryable, cancellationToken);
    }

    /// <summary>
    /// 设置入库单
    /// </summary>
    /// <param name="request">设置入库单请求参数</param>
    /// <returns><see cref="bool"/>设置正确与否</returns>
    [ApiDescriptionSettings(Name = "Set")]
    [HttpPost]
    [DisplayName("设置入库单")]
    public virtual async Task<bool> SetAsync(SetInOrderRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.D3000);
        }

        var result = false;
        // A positive id only means an update if that row actually exists. A positive id with no
        // matching row is inserted as a new order instead.
        var isUpdate = request.Id > 0;
        if (isUpdate)
        {
            isUpdate = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken).ConfigureAwait(false);
        }

        if (isUpdate)
        {
            result = await UpdateAsync(request, cancellationToken).ConfigureAwait(false);
        }
        else
        {
            (result, _) = await AddAsync(request, cancellationToken).ConfigureAwait(false);
        }
        return result;
    }

    /// <summary>
    /// 同步入库单
    /// </summary>
    /// <param name="request">同步入库单请求参数</param>
    /// <returns><see cref="bool"/>同步正确与否</returns>
    [NonAction]
    [DisplayName("同步入库单")]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetInOrderRequest> request, CancellationToken cancellationToken = default)
    {
        // Starts as a failure, so a deletion without a positive BusinessId, or a non-deletion
        // without data, ends as failure.
        var result = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        // For deletions, an order that is already absent counts as success. Checking first avoids
        // DeleteAsync throwing D3005 for a missing row.
        if (request.IsDeleted && request.BusinessId > 0)
        {
            var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken).ConfigureAwait(false);
            result = !exists || await DeleteAsync(new KeyInOrderRequest() { Id = request.BusinessId }, cancellationToken).ConfigureAwait(false)
                        ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                        : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        else if (!request.IsDeleted && request.Data.HasVal())
        {
            // A positive BusinessId overrides any id inside the payload, so the local row is
            // addressed by the id this system assigned earlier.
            if (request.BusinessId > 0)
            {
                request.Data.Id = request.BusinessId;
            }

            // Same rule as SetAsync: update only when the id is positive and the row exists,
            // otherwise insert.
            var isUpdate = request.Data.Id > 0;
            if (isUpdate)
            {
                isUpdate = await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken).ConfigureAwait(false);
            }

            if (isUpdate)
            {
                // Keeps BusinessId equal to the updated id so the published result carries it.
                request.BusinessId = request.Data.Id;
                result = await UpdateAsync(request.Data, cancellationToken).ConfigureAwait(false)
                    ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                    : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                // On a successful insert, the generated id becomes BusinessId. This lets the
                // sender learn which local row its record maps to.
                var (isInsert, insertResult) = await AddAsync(request.Data, cancellationToken).ConfigureAwait(false);
                if (isInsert)
                {
                    request.BusinessId = insertResult;
                }
                result = isInsert
                    ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                    : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
        }

        // The result is published only on success and only when a reply event id is set. Those are
        // also the only conditions under which true is returned, so a successful sync without an
        // event id still returns false.
        if (result?.SyncStatus == Enums.SyncStatus.Success && !string.IsNullOrWhiteSpace(request.ResultEventId))
        {
            await MessageCenter.PublishSyncResultAsync(request.ResultEventId, result, cancellationToken).ConfigureAwait(false);
            return true;
        }

        // Reached on failure, or on success with a blank ResultEventId.
        return false;
    }

    /// <summary>
    /// 删除入库单
    /// </summary>
    [ApiDescriptionSettings(Name = "Delete")]
    [HttpDelete]
    [DisplayName("删除入库单")]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyInOrderRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.D3000);
        }

        // A missing order raises D3005 instead of quietly returning false.
        if (!await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken).ConfigureAwait(false))
        {
            throw Oops.Oh(ErrorCode.D3005);
        }

        // Deletes by id and returns the repository's success flag.
        return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// 增加入库单
    /// </summary>
    /// <param name="request">增加入库单请求参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns><see cref="bool"/>增加正确与否</returns>
    private async Task<(bool, long)> AddAsync(SetInOrderRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.D3000);
        }

        // Mapster copies the request's matching properties into a new InOrder entity.
        var item = request.Adapt<InOrder>();

        var result = false;
        // Nothing is inserted when the mapping yields no entity or HasVal reports no value; result
        // then stays false.
        if (item != null && item.HasVal())
        {
            if (await _repository.InsertAsync(item, cancellationToken).ConfigureAwait(false))
            {
                // Success further requires a positive Id after the insert. An insert that leaves
                // Id at 0 reports (false, 0).
                result = item.Id > 0;
            }
        }
        // The id is only read when result is true, which also guarantees item was non-null.
        return (result, result ? item!.Id : 0);
    }

    /// <summary>
    /// 更新入库单
    /// </summary>
    /// <param name="request">更新入库单请求参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns><see cref="bool"/>更新正确与否</returns>
    private async Task<bool> UpdateAsync(SetInOrderRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.D3000);
        }

        // The mapped entity's key decides which row AsUpdateable below targets.
        var item = request.Adapt<InOrder>();

        var result = false;
        if (item != null && item.HasVal())
        {
            // Only OrderNo, ProjectName, Address and Remark can change, and null or default values
            // among them are skipped. For example, a request with Remark null keeps the stored
            // remark, while Status, ProviderId and records are never touched here.
            result = await _repository.AsUpdateable(item)
                .UpdateColumns(it => new { it.OrderNo, it.ProjectName, it.Address, it.Remark })
                .IgnoreColumns(ignoreAllNullColumns: true, ignoreAllDefaultValue: true)
                .ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
        }

        return result;
    }
}
