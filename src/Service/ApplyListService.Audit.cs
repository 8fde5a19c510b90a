using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using System.ComponentModel;
using RenneVik.CBP.Client;
using RenneVik.CBP.Request;
using RenneVik.CBP.Response;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Project.Abstraction;
using RenneVik.Project.Response;
using RenneVik.Warehouse.DataAccess;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Dto;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service
{
    /// <summary>
    /// 申领记录服务类
    /// </summary>
    [Audit((long)SubjectType.Apply)]
    public partial class ApplyListService : BaseService, IDynamicApiController, IApplyListService, ITransient, IAuditSubjectService
    {
        #region 列表查询接口部分,不实现基本接口，自行参考原有的接口定义实现对应的接口方法

        /// <summary>
        /// 生领领用笔数
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<int> QueryCountByDateForMaterialApplyListAsync(QueryByPageMaterialApplyListRequest request)
        {
            return _repository.AsQueryable().Where(it => it.DataState == (int)EntityState.Available)
                .WhereIF(request.ProjectId != 0, it => it.ProjectId == request.ProjectId)
                .WhereIF(request.WarehouseId != 0, it => it.WarehouseId == request.WarehouseId)
                .Where(it => (int)it.ApplyState == (int)ApproverState.Default || (int)it.ApplyState == (int)ApproverState.UsageApprover)
                .WhereIF(request.ConstructionSectionId != 0, it => it.ConstructionSectionId == request.ConstructionSectionId)
                .WhereIF(request.AreaId != 0, it => it.AreaId == request.AreaId)
                .WhereIF(request.SectionEngineeringIds != null && request.SectionEngineeringIds.Any(), it => request.SectionEngineeringIds.Contains(it.SectionEngineeringId))
                .CountAsync();
        }

        /// <summary>
        /// 生领领用统计
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<IEnumerable<MaterialsApplyStatResponse>> QueryByPageMaterialApplyListStatAsync(QueryByPageMaterialApplyListRequest request, CancellationToken cancellationToken)
        {
            DateTime dt = DateTime.Now.ToString().DateToDateTime();
            return (await _repository.Db.Union(
                _repository.Db.Queryable<ApplyDetail>().AS($"{nameof(ApplyDetail)}_" + dt.ToString("yyyyMM"))
                .LeftJoin<ApplyList>((ad, al) => ad.ApplyListId == al.Id)
                    .WhereIF(request.StartDate != null, (ad, al) => al.CreateTime > request.StartDate)
                    .WhereIF(request.EndDate != null, (ad, al) => al.CreateTime < request.EndDate)
                    .Where((ad, al) => al.ProjectId == request.ProjectId)
                    .WhereIF(request.ConstructionSectionId != 0, (ad, al) => al.ConstructionSectionId == request.ConstructionSectionId)
                    .WhereIF(request.AreaId != 0, (ad, al) => al.AreaId == request.AreaId)
                    .WhereIF(request.SectionEngineeringIds != null && request.SectionEngineeringIds.Any(), (ad, al) => request.SectionEngineeringIds.Contains(al.SectionEngineeringId))
                    .WhereIF(!string.IsNullOrWhiteSpace(request.KeyWords), (ad, al) => al.CodeName.Contains(request.KeyWords) || al.Position.Contains(request.KeyWords))
                    .Where((ad, al) => ((int)al.ApplyState != (int)ApproverState.NoAudit) && (al.CreateTime > request.StartDate || al.CreateTime < request.EndDate))
                    .Select((ad, al) => new ApplyListItemDto
                    {
                        MaterialId = al.MaterialNameListId,
                        TotalNumber = ad.ApplyNum
                    }),

                _repository.Db.Queryable<ApplyBorrow>().AS($"{nameof(ApplyBorrow)}_" + dt.ToString("yyyyMM"))
                    .InnerJoin<ApplyList>((ab, al) => ab.ApplyListId == al.Id)
                    .WhereIF(request.StartDate != null, (ab, al) => al.CreateTime > request.StartDate)
                    .WhereIF(request.EndDate != null, (ab, al) => al.CreateTime < request.EndDate)
                    .WhereIF(request.ConstructionSectionId != 0, (ab, al) => al.ConstructionSectionId == request.ConstructionSectionId)
                    .WhereIF(request.AreaId != 0, (ab, al) => al.AreaId == request.AreaId)
                    .WhereIF(request.SectionEngineeringIds != null && request.SectionEngineeringIds.Any(), (ab, al) => request.SectionEngineeringIds.Contains(al.SectionEngineeringId))
                    .WhereIF(!string.IsNullOrWhiteSpace(request.KeyWords), (ab, al) => al.CodeName.Contains(request.KeyWords) || al.Position.Contains(request.KeyWords))
                    .Where((ab, al) => al.ProjectId == request.ProjectId)
                    .Where((ab, al) => (int)al.ApplyState != (int)ApproverState.NoAudit)
                    .Select((ab, al) => new ApplyListItemDto
                    {
                        MaterialId = al.MaterialNameListId,
                        TotalNumber = SqlSugar.SqlFunc.ToDecimal(ab.ApplyNum) - SqlSugar.SqlFunc.ToDecimal(ab.ReturnNum)
                    })
            )
            .WhereIF(request.MaterialId != 0, d => d.MaterialId == request.MaterialId)
            .Select(it => new MaterialsApplyStatResponse
            {
                MaterialId = it.MaterialId,
                Quantity = it.TotalNumber
            })
            .MergeTable()
            .OrderBy(it => it.MaterialId)
            .ToListAsync(cancellationToken)
            .ConfigureAwait(false))
            .GroupBy(it => it.MaterialId)
            .Select(grp => new MaterialsApplyStatResponse
            {
                Quantity = grp.Sum(g => g.Quantity),
                MaterialId = grp.Key,
                CategoryId = grp.FirstOrDefault()?.CategoryId ?? 0,
            })
            .ToList();
        }

        /// <summary>
        /// 获取项目待申领物品数据并分页
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<IPagedList<WaitingApplyItemResponse>> GetWaitingApplyItemByPageAsync(WaitingApplyItemRequest request,CancellationToken cancellationToken=default)
        {
            // 用于存储查询结果的列表
            List<WaitingApplyItemResponse> details = new List<WaitingApplyItemResponse>();

            // 用于获取总记录数的变量
            RefAsync<int> count = 0;

            // 初始化分页对象
            PagedList<WaitingApplyItemResponse> pagedList = new();

            // 最终的分页结果
            PagedList<WaitingApplyItemResponse> result;

            // 构造查询表达式
            var expr = Expressionable.Create<WaitingApplyItem>();

            if (User.ProjectId.HasVal())
            {

                // 如果请求中指定了项目ID，则按项目ID过滤
                if (request.ProjectId.HasVal()) expr.And(it => it.ProjectId == request.ProjectId);
                else expr.And(it => it.ProjectId == User.ProjectId );
            }

            if (request.KeyWords.HasVal())
            {
                expr.And(it => it.MaterialInfo.CodeName.Contains(request.KeyWords!) || it.MaterialInfo.Model.Contains(request.KeyWords!) || it.MaterialInfo.Unique!.Contains(request.KeyWords!) || it.Position.Contains(request.KeyWords!));
            }

            // 执行分页查询
            details = await _repository.Db.Queryable<WaitingApplyItem>()
                  .Includes(it => it.MaterialInfo)
                  .Where(it => it.IsCreate == false && it.IsCheck == false)
                  .Where(expr.ToExpression())
                  .OrderBy(it => it.Id)
                  .Select(it => new WaitingApplyItemResponse()
                  {
                      Id = it.CompoundId,
                      ApplyPersonNotifyId = it.ApplyPersonNotifyId,
                      MaterialInfo = it.MaterialInfo,
                      Position = it.Position,
                      NeedDate = it.NeedDate,
                      Num = it.Num,
                      Number = it.CompoundId.ToString(),
                  })
                  .ToPageListAsync(request.Page, request.PageSize, count, cancellationToken);

            // 获取总记录数
            pagedList.TotalCount = count;

            // 构造分页结果
            result = new PagedList<WaitingApplyItemResponse>()
            {
                TotalCount = pagedList.TotalCount,
                ListJson = details,
                PageSize = request.PageSize,
                PageIndex = request.Page
            };

            // 返回最终的分页结果
            return result;
        }

        // InitiateMaterialAsync stands twice; the fuller copy in ApplyListService.cs (route StartNewAudit) is built, this one stays out of the build.
#if DUPLICATE_MEMBER
        /// <summary>
        /// 发起申领
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<bool> InitiateMaterialAsync(InitiateMaterialRequest request, CancellationToken cancellationToken = default)
        {

            var waitingMaterialIds = await _WaitingApplyItemRepository.AsQueryable()
                .Where(it => request.WaitingMaterialIds.Contains(it.Id))
                .Select(it => it.Id)
                .ToListAsync(cancellationToken)
                .ConfigureAwait(false);

            var @object = request.Adapt<ApplyList>();
            var id = Yitter.IdGenerator.YitIdHelper.NextId();
           // 申领状态（ # 1=待取用人确认, 2=待审批人审批 , 3=取用人已拒绝, 4=审批人已拒绝, 5=取用人信息已变更待审批人审核, 6=已完成）
            @object.ApplyState= request.AuditState == ApprovalProcess.Approver ? 2 : 1;
            @object.IsWaitingApply = true;

            @object.Id = id;
            var list = new List<ApplyList>() {
                @object
            };
            await _WaitingApplyItemRepository.UpdateAsync(it => new() { IsCreate = true }, it => waitingMaterialIds.Contains(it.Id), cancellationToken).ConfigureAwait(false);
            return await _repository.InsertRangeAsync(list, cancellationToken).ConfigureAwait(false);
        }
#endif

        public async Task<bool> UpdateApplyStatusAsync(long applyId,bool isRejected, CancellationToken cancellationToken = default)
        {
            // 1. 获取上层流程ID
            var outerId = await _repository.AsQueryable()
                .Where(it => it.Id == applyId)
                .Select(it => it.OuterId)
                .FirstAsync(cancellationToken)
                .ConfigureAwait(false);

            var result = true;

            // 2. 检查上层流程是否存在且为数字
            if (outerId.HasVal() && outerId.IsNumeric())
            {
                result = false;

                // 3. 获取流程客户端并检查是否存在
                var client = _provider.GetService<IRawMaterialRrequisitionClient>();
                if (client != null)
                {
                    // 4. 调用客户端方法更新流程状态
                    result = await client.ChangeStatusAsync(new ChangeStatusRequest
                    {
                        productionBatchId = outerId.ToLong(),
                        // 5. 根据条件设置申请状态
                        ApplicationStatus = isRejected ? ApplicationStatus.Reject : ApplicationStatus.Pass
                    }, cancellationToken).ConfigureAwait(false);
                }

            }
            return result;
        }
        #endregion 列表查询接口部分

        #region 流程接口实现部分

        /// <summary>
        /// 拒绝审批操作
        /// </summary>
        /// <remarks>
        /// 领用模块拒绝审批时将通知领用人进行整改，所以要求填写理由，业务理由由前端传入字符串调用不同接口传递
        /// </remarks>
        /// <param name="request">包含审核结果、ID和理由的请求对象</param>
        /// <returns>返回审批是否成功的结果和变更后的状态</returns>
        public async Task<(bool, int)> RejectAuditAsync(RejectAuditRequest request, CancellationToken cancellationToken = default)
        {
            // 操作人ID无效时使用当前登录用户
            if (request.UserId <= 0) request.UserId = User?.UserId ?? 0;

            // 已进入审批人审批及之后环节的记录不允许拒绝
            if (await _repository.IsAnyAsync(it => it.Id == request.Id && (int)it.ApplyState >= (int)ApplyStatus.WaitingApprover, cancellationToken)) throw Oops.Oh(ErrorCode.err123);

            var userId =request.UserId.ToString();
            // 当前状态值
            var status = ApplyStatus.Rejected;
            // 更新审批对象的状态、理由和批准人
            if (!await _repository.AsUpdateable()
                .SetColumns(it => it.AuditNum == request.AuditNum)
              .SetColumns(it => it.AuditResult == (int)InspectionResult.Reject)
              .SetColumns(it => it.AuditReason == request.Remark)
              .SetColumns(it => it.AuditSignUrl == request.Sign)
              .SetColumns(it => (int)it.ApplyState == (int)status)
              .SetColumns(it => it.WarehouseAuditUserId == userId)
              .Where(it => it.Id == request.Id)
              .ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false))
                return (false, (int)status);

            // 调用WriteProcessAsync方法至审核环节
            if (!await this.WriteProcessAsync(request, status, cancellationToken).ConfigureAwait(false)) return (false, (int)status);
            //恢复对应物资库存(解锁)
            if (!await UnlockInventoryAsync(request.Id, cancellationToken)) return (false, (int)status);
            //发送拒绝通知消息
            IMessageService? messageService = _provider.GetRequiredService<IMessageService>();
            if (!await messageService.SendMsg4TakeAuditRejectedAsync(new SendRejectedMessageRequest
            {
                Ids = new[] { request.Id },
                ProjectId = User?.ProjectId??0,
                AuditId = request.UserId ?? 0,
                AuditName = request.UserName,
                Reason = request.Remark,

            }, cancellationToken).ConfigureAwait(false))
                return (false, (int)status);

            var flag = await UpdateApplyStatusAsync(request.Id, true, cancellationToken).ConfigureAwait(false);

            // 返回审批成功和变更后的状态
            return (flag, (int)status);
        }

        /// <summary>
        /// 获取下一个审核环节,配合起 审核工作流引擎使用
        /// </summary>
        /// <remarks>
        /// 特殊情况:领用模块审核流程中，内容被拒绝后，将回退至待审批环节重新执行审批流程
        /// </remarks>
        /// <param name="request">流程节点需要的审批对象参数，配合起 审核工作流引擎使用</param>
        /// <returns></returns>
        public async Task<(bool, int)> NextAuditAsync(NextAuditRequest request, CancellationToken cancellationToken = default)
        {
            // 更新申领记录的审核信息
            var @object = await _repository.AsUpdateable()
                .SetColumns(it => it.AuditNum == request.AuditNum)
              .SetColumns(it => it.AuditSignUrl == request.Sign)//领用人审核时如果状态是已完成则是签名迁移到warehouseAuditSignUrl中
              .SetColumns(it => it.WarehouseAuditSignUrl == (request.AuditState == ApprovalProcess.Agreed ? request.Sign : null))
              .SetColumns(it => it.WarehouseAuditUserId == (request.AuditState == ApprovalProcess.Agreed ? request.UserId.ToString() : null))
              .SetColumns(it => it.ApproverAuditSignUrl == (request.AuditState != ApprovalProcess.Agreed ? request.Sign : null))
              .SetColumns(it => (int)it.ApplyState == (int)request.AuditState)
              .Where(it => it.Id == request.OuterId)
              .ExecuteCommandAsync(cancellationToken)
              .ConfigureAwait(false);
            // 更新指令状态
            if (@object > 0 && request.AuditState == ApprovalProcess.Rejected)
            {
                long applyId = request.OuterId;
                await Task.Factory.StartNew(async () => await UpdateApplyStatusAsync(applyId, request.AuditState == ApprovalProcess.Rejected, cancellationToken).ConfigureAwait(false)).Unwrap();
            }
            return (@object>0,(int)request.AuditState);
        }
        #endregion 流程接口实现部分
    }
}
