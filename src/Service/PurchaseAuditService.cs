/*
 * Exposes HTTP endpoints for a scene-based, step-numbered approval flow. They check whether the
 * logged-in user is the next auditor of a record, record a signed approval or rejection, notify
 * the next auditor, and soft-delete a record's audit history. Each action picks an
 * IAuditSubjectService by scanning registered implementations for an AuditAttribute carrying the
 * scene ID. It then calls the private CheckAsync, which takes the next step from
 * GetNextAuditorAsync, counting only AuditProcess rows written after the latest rejection. The
 * private AuditAsync inserts the new process row first, then calls the subject service's
 * RejectAsync or AgreeAsync and, once the chain is finished, NextAsync, and writes workflow
 * records for returned statuses that StatusType defines.
 */
using Furion.DynamicApiController;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using NStandard;
using SqlSugar;
using System.Data;
using System.ComponentModel;
using System.Reflection;
using RenneVik.Attributes;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;
using RenneVik.Message.Client;
using RenneVik.Message.Request;
using RenneVik.Enums;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 采购审核服务类
/// 负责处理审核业务逻辑、审核记录写入等功能，与现有审核主体服务接口完全兼容
/// </summary>
[Description("采购审核服务类")]
[DisplayName("采购审核服务类")]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
public class PurchaseAuditService(IServiceProvider provider) : BaseService(provider), IPurchaseAuditService
{
    /// <summary>
    /// Every repository and service used here is resolved from this provider inside each call and
    /// then passed down to the private helpers, so one public call shares the same instances across
    /// its steps.
    /// </summary>
    private readonly IServiceProvider _provider = provider;

    #region 检查方法

    /// <summary>
    /// 审核检查，判断用户是否可以审核该场景下的指定记录
    /// </summary>
    /// <param name="request">审核检查请求参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>审核检查响应结果</returns>
    [DisplayName("审核检查")]
    [ApiDescriptionSettings(Name = "Check")]
    [HttpPost]
    public async Task<CheckAuditResponse> CheckAsync(CheckAuditRequest request, CancellationToken cancellationToken = default)
    {
        // 1. 获取当前登录用户的基本信息
        var currentUserId = User?.UserId ?? 0;

        // 2. 检查用户是否已登录
        if (currentUserId <= 0)
            return CreateDefaultResponse(sequence: request.Sequence);

        // 3. 查询用户在指定日期是否已经审核
        var processRepository = _provider.GetRequiredService<ISqlSugarRepository<AuditProcess>>();
        // DateTime.Today is midnight of the local date, and DateIsSame below compares only the day
        // part, so the time of day on CreateTime does not matter.
        var today = DateTime.Today;
        // Looks up the most recent non-blank signature this user left, keeping only rows that
        // SqlFunc.DateIsSame matches to today at day granularity. It is null when there are none,
        // and it is returned as Sign whether or not the user may audit.
        var lastAudit = await processRepository.AsQueryable()
            .Where(it => it.AuditorId == currentUserId && SqlFunc.Length(SqlFunc.Trim(it.AuditSign)) > 0)
            .Where(it => SqlFunc.DateIsSame(it.CreateTime, today, DateType.Day))
            .OrderByDescending(it => it.CreateTime)
            .Select(it => it.AuditSign)
            .FirstAsync(cancellationToken);

        // 4. 执行审核检查
        if (request.Id > 0)
        {
            // 5. 获取数据库连接对象和场景审核对象服务
            var sceneRepository = _provider.GetRequiredService<ISqlSugarRepository<AuditScene>>();
            var auditorService = _provider.GetRequiredService<IAuditorsService>();
            // Every caller in this class passes sequence 0, so the lookup always falls through to
            // the scene-only match and uses the first registered service whose AuditAttribute has
            // this scene ID.
            var auditSubjectService = GetAuditSubjectService(request.SceneId, 0);
            if (auditSubjectService is null)
            {
                // This is reached only for a positive Id. A request with Id 0 or less skips the
                // service lookup and gets the default response, so it cannot raise this exception.
                throw new InvalidOperationException($"找不到场景ID为{request.SceneId}的审核处理服务");
            }

            // CanAudit comes back true only when the logged-in user's ID equals the PersonnelId of
            // the auditor configured for the next open step.
            var checkResult = await CheckAsync(processRepository, sceneRepository, auditorService,
                request.SceneId, request.Id, cancellationToken).ConfigureAwait(false);

            // 6. 判断是否有权限审核
            if (checkResult.CanAudit && (request.Sequence <= 0 || (request.Sequence > 0 && checkResult.NextSequence == request.Sequence)))
            {
                // A request Sequence of 0 or less accepts whatever step is next, while a positive
                // one must equal it. For example, with next step 2 and request Sequence 3 this
                // branch is skipped and the default response carries 3. Result is whatever the
                // subject service's own check returns for the record.
                return new CheckAuditResponse
                {
                    Result = await auditSubjectService.CheckAsync(request.Id, cancellationToken).ConfigureAwait(false),
                    Sequence = checkResult.NextSequence,
                    Sign = lastAudit
                };
            }
        }

        // The default response echoes the request's Sequence rather than the computed next step,
        // but it still carries the user's latest signature from today.
        return CreateDefaultResponse(lastAudit, request.Sequence);
    }

    /// <summary>
    /// 批量审核检查，判断用户是否可以审核指定场景下的多条记录
    /// </summary>
    /// <param name="request">批量审核检查请求参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>批量审核检查响应结果</returns>
    [DisplayName("批量审核检查")]
    [ApiDescriptionSettings(Name = "BatchCheck")]
    [HttpPost]
    public async Task<CheckAuditsResponse> BatchCheckAsync(CheckAuditsRequest request, CancellationToken cancellationToken = default)
    {
        // 1. 参数验证
        if (request.Ids.IsEmpty())
        {
            // An empty Ids collection is rejected before any database query or service lookup.
            throw new ArgumentNullException(nameof(CheckAuditsRequest.Ids));
        }

        // 2. 获取当前登录用户的基本信息
        var currentUserId = User?.UserId ?? 0;

        if (currentUserId <= 0 || !request.Ids.HasVal())
        {
            // With no logged-in user every ID, including non-positive ones, gets a false item
            // carrying the request's Sequence, and Sign is left unset.
            return new CheckAuditsResponse()
            {
                Items = request.Ids.Select(it => new CheckAuditItem
                {
                    Id = it,
                    Result = false,
                    Sequence = request.Sequence
                })
            };
        }

        // 3. 获取最后一条签名
        var processRepository = _provider.GetRequiredService<ISqlSugarRepository<AuditProcess>>();
        var today = DateTime.Today;
        // This is the same lookup as in the single check: the user's most recent non-blank
        // signature recorded today, or null when there is none.
        var lastAudit = await processRepository.AsQueryable()
            .Where(it => it.AuditorId == currentUserId && SqlFunc.Length(SqlFunc.Trim(it.AuditSign)) > 0)
            .Where(it => SqlFunc.DateIsSame(it.CreateTime, today, DateType.Day))
            .OrderByDescending(it => it.CreateTime)
            .Select(it => it.AuditSign)
            .FirstAsync(cancellationToken);

        // Sign is filled even when no ID turns out to be auditable.
        var response = new CheckAuditsResponse { Sign = lastAudit };

        if (request.Ids.HasVal())
        {
            // 4. 获取场景审核对象服务
            var auditSubjectService = GetAuditSubjectService(request.SceneId, 0);
            if (auditSubjectService is null)
            {
                throw new InvalidOperationException($"找不到场景ID为{request.SceneId}的审核处理服务");
            }

            // 5. 批量检查每一条记录
            var sceneRepository = _provider.GetRequiredService<ISqlSugarRepository<AuditScene>>();
            var auditorService = _provider.GetRequiredService<IAuditorsService>();
            // Non-positive IDs are skipped without an entry, so Items can be shorter than Ids. For
            // example, Ids [5, 0, 7] yields items for 5 and 7 only.
            var list = new List<CheckAuditItem>();
            foreach (var id in request.Ids)
            {
                if (id <= 0) continue;

                // 执行基础权限检查
                var checkResult = await CheckAsync(processRepository, sceneRepository, auditorService,
                    request.SceneId, id, cancellationToken).ConfigureAwait(false);

                // Each ID is judged on its own, with a full next-auditor lookup per ID, using the
                // same Sequence filter as the single check.
                if (checkResult.CanAudit && (request.Sequence <= 0 || (request.Sequence > 0 && checkResult.NextSequence == request.Sequence)))
                {
                    list.Add(new CheckAuditItem
                    {
                        Id = id,
                        Result = await auditSubjectService.CheckAsync(id, cancellationToken).ConfigureAwait(false),
                        Sequence = checkResult.NextSequence,
                    });
                }
                else
                {
                    // Unlike the not-logged-in path, a refused item reports the computed next
                    // step, not the request's Sequence.
                    list.Add(new CheckAuditItem
                    {
                        Id = id,
                        Result = false,
                        Sequence = checkResult?.NextSequence ?? 0
                    });
                }
            }
            response.Items = list;
        }

        return response;
    }

    #endregion

    #region 审核方法

    /// <summary>
    /// 签名审核
    /// </summary>
    /// <param name="request">审核请求参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>审核是否成功</returns>
    [UnitOfWork]
    [DisplayName("签名审核")]
    [ApiDescriptionSettings(Name = "Audit")]
    [HttpPost]
    public async Task<bool> AuditAsync(AuditRequest request, CancellationToken cancellationToken = default)
    {
        // 1. 参数验证
        if (request == null)
        {
            throw new ArgumentNullException(nameof(request), "审核请求参数不能为空");
        }

        // 2. 获取当前登录用户信息
        var currentUserId = User?.UserId ?? 0;
        // RealName is the name written onto the downstream reject, agree and next requests, so a
        // blank name is refused.
        var currentUserName = User?.RealName ?? string.Empty;

        // 3. 验证用户登录状态
        if (currentUserId <= 0)
        {
            throw new UnauthorizedAccessException("用户未登录或用户ID无效");
        }

        // Both identity checks throw before any scene or process query runs.
        if (string.IsNullOrWhiteSpace(currentUserName))
        {
            throw new UnauthorizedAccessException("用户真实姓名不能为空");
        }

        // 4. 获取场景审核对象服务
        var auditSubjectService = GetAuditSubjectService(request.SceneId, 0);
        if (auditSubjectService is null)
        {
            throw new InvalidOperationException($"找不到场景ID为{request.SceneId}的审核处理服务");
        }

        // 5. 获取审核所需的服务
        var processRepository = _provider.GetRequiredService<ISqlSugarRepository<AuditProcess>>();
        var sceneRepository = _provider.GetRequiredService<ISqlSugarRepository<AuditScene>>();
        var auditorService = _provider.GetRequiredService<IAuditorsService>();

        // 6. 签名验证（如果审核操作需要签名）
        var scene = await sceneRepository.GetByIdAsync((long)request.SceneId, cancellationToken);
        // The scene is loaded up front because its IsMandatorySign flag and its Id, which goes
        // onto the inserted row, are needed below.
        if (scene.IsEmpty())
        {
            throw new ArgumentException($"审批场景不存在，场景ID：{request.SceneId}", nameof(request.SceneId));
        }

        // A signature is required only when the scene demands it. Otherwise an empty Sign is
        // stored as given.
        if (scene.IsMandatorySign && request.Sign.IsEmpty())
        {
            throw new ArgumentException("该审批操作必须签名", nameof(request.Sign));
        }

        // 8. 设置用户信息
        // 自动设置用户ID和用户名
        if (request.UserId <= 0 && currentUserId > 0)
        {
            // A caller-supplied UserId is kept here. The inserted process row and the downstream
            // requests still take the auditor ID from the permission check.
            request.UserId = currentUserId;
        }
        if (string.IsNullOrWhiteSpace(request.UserName) && !string.IsNullOrWhiteSpace(currentUserName))
        {
            request.UserName = currentUserName.Trim();
        }

        // 9. 执行审核操作
        return await AuditAsync(processRepository, sceneRepository, auditorService, auditSubjectService, scene, currentUserName, request, cancellationToken)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// 批量签名审核
    /// </summary>
    /// <param name="request">批量审核请求参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>审核是否成功</returns>
    [UnitOfWork]
    [DisplayName("批量签名审核")]
    [ApiDescriptionSettings(Name = "BatchAudit")]
    [HttpPost]
    public async Task<bool> BatchAuditAsync(AuditsRequest request, CancellationToken cancellationToken = default)
    {
        // If Items is non-empty but holds no positive ID, the loop below never runs and this
        // initial false is returned.
        var result = false;
        // 1. 参数验证
        if (request == null)
        {
            throw new ArgumentNullException(nameof(request), "审核请求参数不能为空");
        }
        if (request.Items.IsEmpty() && request.Items.Count(it => it.Id > 0) == 0)
        {
            throw new ArgumentNullException(nameof(request.Items));
        }

        // 2. 获取当前登录用户信息
        var currentUserId = User?.UserId ?? 0;
        var currentUserName = User?.RealName ?? string.Empty;

        // 3. 验证用户登录状态
        if (currentUserId <= 0)
        {
            throw new UnauthorizedAccessException("用户未登录或用户ID无效");
        }

        if (string.IsNullOrWhiteSpace(currentUserName))
        {
            throw new UnauthorizedAccessException("用户真实姓名不能为空");
        }

        // 4. 获取场景审核对象服务
        var auditSubjectService = GetAuditSubjectService(request.SceneId, 0);
        if (auditSubjectService is null)
        {
            throw new InvalidOperationException($"找不到场景ID为{request.SceneId}的审核处理服务");
        }

        // 5. 获取审核所需的服务
        var processRepository = _provider.GetRequiredService<ISqlSugarRepository<AuditProcess>>();
        var sceneRepository = _provider.GetRequiredService<ISqlSugarRepository<AuditScene>>();
        var auditorService = _provider.GetRequiredService<IAuditorsService>();

        // 6. 签名验证（如果审核操作需要签名）
        var scene = await sceneRepository.GetByIdAsync((long)request.SceneId, cancellationToken);
        if (scene.IsEmpty())
        {
            throw new ArgumentException($"审批场景不存在，场景ID：{request.SceneId}", nameof(request.SceneId));
        }

        // Scene and signature checks run once for the whole batch, since every item shares the
        // request's SceneId and Sign.
        if (scene.IsMandatorySign && request.Sign.IsEmpty())
        {
            throw new ArgumentException("该审批操作必须签名", nameof(request.Sign));
        }

        // 7. 批量审核记录
        foreach (var item in request.Items.Where(it => it.Id > 0))
        {
            // 设置审核参数
            var auditRequest = new AuditRequest
            {
                Id = item.Id,
                AuditNum = item.AuditNum,
                SceneId = request.SceneId,
                Sign = request.Sign,
                Result = request.Result,
                Remark = request.Remark,
                Sequence = item.Sequence,
                UserId = currentUserId,
                UserName = currentUserName
            };

            // 执行单条记录审核
            result = await AuditAsync(processRepository, sceneRepository, auditorService, auditSubjectService, scene,
                currentUserName, auditRequest, cancellationToken).ConfigureAwait(false);
            // Sign, Result and Remark come from the batch while Id, AuditNum and Sequence come
            // from each item. The loop stops at the first item whose audit returns false. A
            // permission or step mismatch throws and also ends the batch, and items processed
            // earlier are not reverted here.
            if (!result)
            {
                return false;
            }
        }

        // 返回批量审核结果
        return result;
    }

    #endregion

    #region 催促审批

    /// <summary>
    /// 催促审批
    /// </summary>
    [DisplayName("催促审核")]
    [ApiDescriptionSettings(Name = "UrgeReview")]
    [HttpPost]
    public async Task<bool> UrgeReviewAsync(UrgeReviewRequest request, CancellationToken cancellationToken = default)
    {
        // No login check is made before the lookup. The next auditor is found the same way as for
        // the permission check.
        var processRepository = _provider.GetRequiredService<ISqlSugarRepository<AuditProcess>>();
        var sceneRepository = _provider.GetRequiredService<ISqlSugarRepository<AuditScene>>();
        var auditorService = _provider.GetRequiredService<IAuditorsService>();

        // The send time is captured before the database lookups and goes out as SendDate.
        var sendTime = DateTime.Now;
        var nextAuditResult = await GetNextAuditorAsync(processRepository, sceneRepository, auditorService,
            request.SceneId, request.Id, cancellationToken).ConfigureAwait(false);

        // GetNextAuditorAsync returns a placeholder with PersonnelId 0 when no configured auditor
        // is at or above the next step. In that case, or when the scene's NotificationType is 0,
        // nothing is sent and true is returned.
        if (nextAuditResult is not null && nextAuditResult.PersonnelId > 0 && nextAuditResult.NotificationType > 0)
        {
            try
            {
                var client = _provider.GetRequiredService<INotificationClient>();

                // The notification addresses the next auditor by PersonnelId, with the record ID
                // and that auditor's Name as template parameters and the record ID again as the
                // query value "id".
                var notification = new SendTypeNotificationRequest
                {
                    Type = nextAuditResult.NotificationType,
                    ProjectId = User.ProjectId,
                    CorpId = User.CorpId,
                    OwnerId = User.OwnerId,
                    UserId = nextAuditResult.PersonnelId,
                    SendDate = sendTime,
                    Params = new Dictionary<string, string?>
                {
                    { "Id", request.Id.ToString() },
                    { "Name", nextAuditResult.Name }
                    },
                    Query = new Dictionary<string, string?>
                {
                    { "id", request.Id.ToString() },
                }
                };
                await client.SendAsync(notification, cancellationToken).ConfigureAwait(false);
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        return true;
    }

    #endregion

    #region 清除审核数据

    /// <summary>
    /// 清除审核数据
    /// </summary>
    [NonAction]
    public async Task<bool> ClearProcessAsync(long sceneId, long subjectId, CancellationToken cancellationToken = default)
    {
        // NonAction keeps this public method out of the generated API, so it is only callable from
        // other code.
        var processRepository = _provider.GetRequiredService<ISqlSugarRepository<AuditProcess>>();
        // The predicate is built once and used both for the existence test and for the update's
        // Where clause.
        var predicate = Expressionable.Create<AuditProcess>()
              .And(it => it.SceneId == sceneId && it.SubjectId == subjectId)
              .ToExpression();
        // When no rows match, true is returned without issuing an update. Otherwise the result
        // reflects whether the soft-delete changed any row.
        var hasProcess = await processRepository.IsAnyAsync(predicate, cancellationToken).ConfigureAwait(false);
        if (hasProcess)
        {
            return await processRepository.AsUpdateable()
                .SetColumns(it => it.IsDeleted == true)
                .Where(predicate)
                .ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
        }
        return true;
    }

    #endregion

    #region 私有方法

    /// <summary>
    /// 获取审核对象服务
    /// </summary>
    /// <param name="sceneId">场景ID</param>
    /// <param name="sequence">审核顺序</param>
    /// <returns>审核对象服务</returns>
    /// <exception cref="ArgumentOutOfRangeException">场景ID小于等于0时抛出</exception>
    private IAuditSubjectService? GetAuditSubjectService(long sceneId, int sequence = 0)
    {
        // A scene ID of 0 or less throws here, before any caller reaches its own null check.
        if (sceneId <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(sceneId), "审核场景ID必须大于0");
        }

        // 以解耦方式自动注入
        var services = _provider.GetServices<IAuditSubjectService>();
        IAuditSubjectService? auditSubjectService = null;

        // 先查找与顺序匹配的审核对象
        if (sequence > 0)
        {
            // Attributes are read with inherit true, so an AuditAttribute on a base class also
            // counts. The first service whose attribute matches both scene and sequence wins.
            auditSubjectService = services.FirstOrDefault(s => s.GetType().GetCustomAttributes<AuditAttribute>(true).Any(a => a.SceneId == sceneId && a.Sequence == sequence));
            if (auditSubjectService != null)
            {
                return auditSubjectService;
            }
        }

        // 查找与场景匹配的审核对象
        auditSubjectService = services.FirstOrDefault(s => s.GetType().GetCustomAttributes<AuditAttribute>(true).Any(a => a.SceneId == sceneId));
        return auditSubjectService;
    }

    /// <summary>
    /// 获取审核对象服务
    /// </summary>
    /// <param name="sceneId">场景ID</param>
    /// <param name="sequence">审核顺序</param>
    /// <returns>审核对象服务</returns>
    private IAuditSubjectService? GetAuditSubjectService(int sceneId, int sequence = 0) => GetAuditSubjectService((long)sceneId, sequence);

    /// <summary>
    /// 执行审核检查
    /// </summary>
    /// <param name="processRepository">审核进度数据仓储</param>
    /// <param name="sceneRepository">审核场景数据仓储</param>
    /// <param name="auditorService">审核人员服务</param>
    /// <param name="sceneId">场景ID</param>
    /// <param name="subjectId">场景对象ID</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>审核检查结果</returns>
    private async Task<AuditCheckResult> CheckAsync(
        ISqlSugarRepository<AuditProcess> processRepository, ISqlSugarRepository<AuditScene> sceneRepository,
        IAuditorsService auditorService, long sceneId, long subjectId, CancellationToken cancellationToken = default)
    {
        // This reads the logged-in user itself, so CanAudit always refers to the current caller
        // rather than to any user named in a request.
        var currentUserId = User?.UserId ?? 0;
        var next = await GetNextAuditorAsync(processRepository, sceneRepository, auditorService,
            sceneId, subjectId, cancellationToken).ConfigureAwait(false);

        // Mapster copies the same-named properties of the next-auditor result, including RoleId,
        // which AuditAsync later stores on the process row.
        var checkResult = next is null ? new AuditCheckResult()
        {
            CanAudit = false,
            NextSequence = 0,
            IsApprover = false,
            PersonnelId = 0,
            Name = string.Empty,
        } : next.Adapt<AuditCheckResult>();
        // CanAudit is decided here by comparing IDs. A placeholder with PersonnelId 0 never
        // matches a positive user ID, so a chain with no remaining auditor yields CanAudit false.
        if (currentUserId > 0)
        {
            checkResult.CanAudit = checkResult.PersonnelId == currentUserId;
        }
        return checkResult;
    }

    /// <summary>
    /// 获取下一审核人
    /// </summary>
    private async Task<NextAuditResult?> GetNextAuditorAsync(
       ISqlSugarRepository<AuditProcess> processRepository, ISqlSugarRepository<AuditScene> sceneRepository,
       IAuditorsService auditorService, long sceneId, long subjectId, CancellationToken cancellationToken = default)
    {
        // 1.查询最大拒绝签名日期时间
        DateTime? maxRejectDateTime = await processRepository.AsQueryable()
            .Where(it => it.SceneId == sceneId && it.SubjectId == subjectId)
            .Where(it => it.AuditResult == (int)AuditResult.Reject)
            .OrderByDescending(it => it.CreateTime)
            .Select(it => it.CreateTime)
            .FirstAsync(cancellationToken).ConfigureAwait(false);

        // 2.查询最大顺序，并取得下一个顺序
        var maxSequence = await processRepository.AsQueryable()
            .Where(it => it.SceneId == sceneId && it.SubjectId == subjectId)
            .WhereIF(maxRejectDateTime != null, it => it.CreateTime > maxRejectDateTime)
            .OrderByDescending(it => it.Sequence)
            .Select(it => it.Sequence)
            .FirstAsync(cancellationToken).ConfigureAwait(false);
        // Only rows created strictly after the latest rejection count, so a rejection restarts the
        // chain. For example, with agree rows at steps 1 and 2, maxSequence is 2 and nextSequence
        // is 3. After a later rejection, no row follows it, the query yields 0, and the scene's
        // StartSequence is used.
        var nextSequence = maxSequence + 1;

        // 3.获取场景信息
        var sceneInfo = await sceneRepository.AsQueryable()
            .Where(it => it.Id == sceneId)
            .Select(it => new { it.Name, it.StartSequence, it.NotificationType })
            .FirstAsync(cancellationToken).ConfigureAwait(false);
        if (maxSequence <= 0)
        {
            // An empty or freshly rejected history starts at the scene's StartSequence rather than
            // at 1.
            nextSequence = sceneInfo.StartSequence;
        }

        // If no configured auditor is found below, this placeholder is returned, keeping the
        // computed NextSequence with PersonnelId 0.
        NextAuditResult? result = new NextAuditResult
        {
            PersonnelId = 0,
            NextSequence = nextSequence,
            IsApprover = false,
            RoleId = 0,
            Name = string.Empty,
        };

        // 4.查询当前审核序号的审核人
        var auditors = await auditorService.GetListAsync(sceneId, cancellationToken).ConfigureAwait(false);
        // This picks the lowest configured auditor sequence at or above nextSequence, so gaps are
        // skipped. With auditors at 1 and 3, after step 1 nextSequence is 2 and the result is the
        // auditor at 3 with NextSequence 3. The auditor entry's Id becomes PersonnelId, the value
        // compared with the user ID.
        var auditor = auditors
            .Where(it => it.Sequence >= nextSequence)
            .Select(it => new NextAuditResult
            {
                NextSequence = it.Sequence,
                IsApprover = it.IsApprover,
                PersonnelId = it.Id,
                Name = it.Name,
                RoleId = it.RoleId,
            }).OrderBy(it => it.NextSequence)
            .FirstOrDefault();

        if (auditor is not null)
        {
            result = auditor!;
        }

        // 5.设置场景名称
        if (result is not null)
        {
            // Scene name and notification type are attached whichever result was chosen. A missing
            // scene row leaves an empty name and type 0.
            result!.SceneName = sceneInfo?.Name ?? string.Empty;
            result.NotificationType = sceneInfo?.NotificationType ?? 0;
        }

        return result!;
    }

    /// <summary>
    /// 执行审核操作
    /// </summary>
    private async Task<bool> AuditAsync(
        ISqlSugarRepository<AuditProcess> processRepository, ISqlSugarRepository<AuditScene> sceneRepository,
        IAuditorsService auditorService, IAuditSubjectService auditSubjectService, AuditScene scene,
        string userName, AuditRequest request, CancellationToken cancellationToken = default)
    {
        // 6.检查待审核记录对象是否存在
        bool result = await auditSubjectService.CheckAsync(request.Id, cancellationToken).ConfigureAwait(false);
        // The subject service's check serves as an existence test. A false result throws before
        // any permission query.
        if (!result)
        {
            throw new ArgumentException($"审核对象不存在，ID：{request.Id}", nameof(request));
        }

        // 7.检查审核权限和步骤匹配
        var checkResult = await CheckAsync(processRepository, sceneRepository, auditorService,
            request.SceneId, request.Id, cancellationToken).ConfigureAwait(false);
        // Here the request Sequence must equal the computed next step exactly. Unlike the check
        // endpoints, 0 is not a wildcard.
        if (!checkResult.CanAudit || request.Sequence != checkResult.NextSequence)
        {
            throw new UnauthorizedAccessException("无审核该对象的权限或审核步骤不匹配");
        }

        // 9.开始新的审核进度
        var auditProcess = new AuditProcess
        {
            SceneId = scene.Id,
            SubjectId = request.Id,
            Sequence = checkResult.NextSequence,
            RoleId = checkResult.RoleId,
            AuditorId = checkResult.PersonnelId,
            AuditorName = checkResult.Name,
            AuditResult = request.Result,
            AuditSign = request.Sign,
            Notes = request.Remark
        };
        // The process row is inserted before the subject service runs, so the completion check
        // below already counts this step. Its Sequence, RoleId and auditor fields come from the
        // check, not from the request.
        result = await processRepository.InsertAsync(auditProcess, cancellationToken);

        if (result)
        {
            IList<WriteWorkflowRecordRequest> workflows = [];
            // Only the Reject value takes the rejection path. Every other Result value is handled
            // as an approval.
            if (request.Result == (int)AuditResult.Reject)
            {
                // 10.打回操作
                var rejectAuditRequest = request.Adapt<RejectAuditRequest>();
                rejectAuditRequest.AuditProcessId = auditProcess.Id;
                rejectAuditRequest.IsApprover = checkResult.IsApprover;
                rejectAuditRequest.UserId = checkResult.PersonnelId;
                rejectAuditRequest.UserName = userName;
                (result, int status) = await auditSubjectService.RejectAsync(rejectAuditRequest, cancellationToken).ConfigureAwait(false);

                // 10.1 告知下游打回操作反馈的状态
                if (result && Enum.IsDefined(auditSubjectService.StatusType, status))
                {
                    workflows.Add(new WriteWorkflowRecordRequest
                    {
                        SubjectType = auditSubjectService.SubjectType,
                        SubjectId = request.Id,
                        Status = status,
                        StatusType = auditSubjectService.StatusType,
                        Notes = rejectAuditRequest.Remark
                    });
                }
            }
            else
            {
                // 11. 审批通过操作：审批该记录
                var agreeAuditRequest = request.Adapt<AgreeAuditRequest>();
                agreeAuditRequest.AuditProcessId = auditProcess.Id;
                agreeAuditRequest.IsApprover = checkResult.IsApprover;
                agreeAuditRequest.UserId = checkResult.PersonnelId;
                agreeAuditRequest.UserName = userName;
                (result, int status) = await auditSubjectService.AgreeAsync(agreeAuditRequest, cancellationToken).ConfigureAwait(false);

                // 11.1 告知下游审批通过操作反馈的状态
                if (result && Enum.IsDefined(auditSubjectService.StatusType, status))
                {
                    workflows.Add(new WriteWorkflowRecordRequest
                    {
                        SubjectType = auditSubjectService.SubjectType,
                        SubjectId = request.Id,
                        Status = status,
                        StatusType = auditSubjectService.StatusType,
                        Notes = agreeAuditRequest.Remark
                    });
                }

                // 12. 判断是否审核结束
                var completed = result;
                // A failed AgreeAsync leaves completed false, so neither the completion query nor
                // NextAsync runs.
                if (completed)
                {
                    // An approver's approval ends the chain at once, without querying for
                    // higher-sequence auditors.
                    if (!checkResult.IsApprover)
                    {
                        // For non-approvers, completion means no configured auditor remains at or
                        // above the step after the row just inserted.
                        completed = await IsAuditsCompletedAsync(
                            processRepository, sceneRepository, auditorService,
                            request.SceneId, request.Id, cancellationToken).ConfigureAwait(false);
                    }

                    // 13. 审核已结束，执行下一步操作
                    if (completed)
                    {
                        // NextAsync runs only when the chain is complete. If it fails, result
                        // turns false and the queued agree record is not written.
                        var nextAuditRequest = request.Adapt<NextAuditRequest>();
                        nextAuditRequest.AuditProcessId = auditProcess.Id;
                        nextAuditRequest.IsApprover = checkResult.IsApprover;
                        nextAuditRequest.UserId = checkResult.PersonnelId;
                        nextAuditRequest.UserName = userName;
                        (result, status) = await auditSubjectService.NextAsync(nextAuditRequest, cancellationToken).ConfigureAwait(false);

                        // 13.1 告知下游指派下一步操作反馈的状态
                        if (result && Enum.IsDefined(auditSubjectService.StatusType, status))
                        {
                            workflows.Add(new WriteWorkflowRecordRequest
                            {
                                SubjectType = auditSubjectService.SubjectType,
                                SubjectId = request.Id,
                                Status = status,
                                StatusType = auditSubjectService.StatusType,
                                Notes = nextAuditRequest.Remark
                            });
                        }
                    }
                }
            }

            // Queued workflow records are written only while result is still true, and the outcome
            // of that write becomes the method's final result.
            if (result && workflows.HasVal())
            {
                // 14. 记录审核流程
                var workflowService = _provider.GetService<IWorkflowRecordService>();
                result = await workflowService!.WriteAsync(workflows, cancellationToken).ConfigureAwait(false);
            }
        }

        // False here means the insert, the subject service call, NextAsync or the workflow write
        // reported failure.
        return result;
    }

    /// <summary>
    /// 判断审核是否全部完成
    /// </summary>
    /// <param name="processRepository">审批过程数据库连接</param>
    /// <param name="sceneRepository">审批场景数据库连接</param>
    /// <param name="auditorService">审批人员服务</param>
    /// <param name="sceneId">审批场景ID</param>
    /// <param name="subjectId">审批对象ID</param>
    /// <param name="cancellationToken">取消令牌</param>
    private async Task<bool> IsAuditsCompletedAsync(
        ISqlSugarRepository<AuditProcess> processRepository, ISqlSugarRepository<AuditScene> sceneRepository,
        IAuditorsService auditorService, long sceneId, long subjectId,
        CancellationToken cancellationToken = default)
    {
        // This repeats GetNextAuditorAsync's rejection window and next-step arithmetic, so the two
        // must stay in step or completion and permission checks will disagree.
        DateTime? maxRejectDateTime = await processRepository.AsQueryable()
            .Where(it => it.SceneId == sceneId && it.SubjectId == subjectId)
            .Where(it => it.AuditResult == (int)AuditResult.Reject)
            .OrderByDescending(it => it.CreateTime)
            .Select(it => it.CreateTime)
            .FirstAsync(cancellationToken).ConfigureAwait(false);

        // 查询最新的审核顺序
        var maxSequence = await processRepository.AsQueryable()
            .Where(it => it.SceneId == sceneId && it.SubjectId == subjectId)
            .WhereIF(maxRejectDateTime != null, it => it.CreateTime > maxRejectDateTime)
            .OrderByDescending(it => it.Sequence)
            .Select(it => it.Sequence)
            .FirstAsync(cancellationToken).ConfigureAwait(false);
        var nextSequence = maxSequence + 1;
        if (maxSequence <= 0)
        {
            // With no rows after the latest rejection, the next step falls back to the scene's
            // StartSequence, as in GetNextAuditorAsync.
            nextSequence = await sceneRepository.AsQueryable()
                .Where(it => it.Id == sceneId)
                .Select(it => it.StartSequence)
                .FirstAsync(cancellationToken).ConfigureAwait(false);
        }

        // 检查是否还有更高顺序的审核人
        var auditors = await auditorService.GetListAsync(sceneId, cancellationToken).ConfigureAwait(false);
        // The just-inserted row is already counted in maxSequence. For example, with auditors at
        // 1, 2 and 3, approving step 3 gives nextSequence 4, no auditor is at or above 4, and the
        // flow is complete. As in GetNextAuditorAsync, only rows after the latest rejection are
        // counted. A null auditor list counts as complete.
        return !(auditors is not null && auditors.Any(it => it.Sequence >= nextSequence));
    }

    /// <summary>
    /// 创建默认响应
    /// </summary>
    /// <param name="sign">签名</param>
    /// <param name="sequence">审核顺序</param>
    /// <returns>默认审核检查响应</returns>
    private CheckAuditResponse CreateDefaultResponse(string? sign = "", int sequence = 0)
    {
        // Result is always false here. The sign defaults to an empty string, but the callers that
        // pass one may pass null when no signature was found.
        return new CheckAuditResponse
        {
            Result = false,
            Sequence = sequence,
            Sign = sign
        };
    }

    #endregion
}
