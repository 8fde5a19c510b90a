using DotNetCore.CAP;
using SqlSugar;
using System.Linq.Expressions;
using RenneVik.Authentification.Abstraction;
using RenneVik.Caching.Abstractions;
using RenneVik.CBP.Abstraction;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Labor.Abstraction;
using RenneVik.Project.Abstraction;
using RenneVik.Warehouse.Abstraction;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 申领记录服务类
/// </summary>
[Description("申领记录服务类")]
[DisplayName("申领记录服务类")]
[Audit((long)SubjectType.Apply)]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
public partial class ApplyListService: BaseService, IApplyListService
{
    private readonly IServiceProvider _provider;
    private readonly ISqlSugarRepository<ApplyList> _repository;
    private readonly ISqlSugarRepository<ApplyObject> _applyObjectRepository;
    private readonly ISqlSugarRepository<OutRecord> _outRecordRepository;
    private readonly ISqlSugarRepository<ApplyListProcess> _processRepository;    
    private readonly IUserManager _userManager;
    private readonly ICapPublisher _capPublisher;    
    private readonly ILogger _logger;

    /// <summary>
    /// 我的申领详情
    /// </summary>
    /// <param name="id"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "GetDetail")]
    [HttpGet]
    [DisplayName("我的申领详情")]
    public async Task<ApplyListDetailResponse> GetDetailAsync([FromQuery] long id, CancellationToken cancellationToken = default)
    {
        var model = await _repository.GetByIdAsync(id, cancellationToken);
        if (model.IsEmpty())
        {
            return null;
        }
        var result = model.Adapt<ApplyListDetailResponse>();
        result.Pics = model.ApplyPics.IsEmpty() ? null : model.ApplyPics.Split(WHConst.ApplyPicSplit).Where(it => it.HasVal()).ToArray();

        #region 领取对象信息

        if (result.IsCollect)
        {
            var _applyObject = await _applyObjectRepository.AsQueryable().Where(it => it.ApplyListId == id).ToListAsync(cancellationToken).ConfigureAwait(false);
            result.UserApplies = _applyObject.Where(it => it.TypeId == 2).Select(it => new UserApplyResponse()
            {
                UserId = it.CollectId.ToLong(),
                UserName = it.CollectName,
                ApplyNum = it.ApplyNum
            });
            result.TeamApplies = _applyObject.Where(it => it.TypeId == 1).Select(it => new TeamApplyResponse()
            {
                TeamId = it.CollectId.ToLong(),
                TeamName = it.CollectName,
                ApplyNum = it.ApplyNum
            });
        }
        #endregion
        return result;
    }

    /// <summary>
    /// 获取指定外部ID+物料ID的审核状态
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "GetOuterAudit")]
    [HttpPost]
    [DisplayName("获取指定外部ID+物料ID的审核状态")]
    [NonAction]
    public Task<ApplyListResponse> GetOuterAuditAsync(ValueText<string, long> request, CancellationToken cancellationToken = default)
    {
        return _repository.AsQueryable().Where(g => g.OuterId == request.Value && g.MaterialNameListId == request.Text).Select<ApplyListResponse>().FirstAsync(cancellationToken);
    }

    /// <summary>
    /// 获取关联部分的物料统计
    /// </summary>
    /// <param name="dt"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "useByDayStat")]
    [HttpGet]
    [DisplayName("获取关联部分的物料统计")]
    [NonAction]
    public async Task<IEnumerable<MaterialsApplyStatResponse>> GetUseByDayStatAsync(DateTime dt, CancellationToken cancellationToken = default)
    {
        var _projectId = (await _userManager.GetCurrentProjectAsync().ConfigureAwait(false)).Id;
        //按照日期获取
        var _data = await _repository.AsQueryable().LeftJoin<MaterialNameList>((it, m) => it.MaterialNameListId == m.Id).Where((it, m) => it.ProjectId == _projectId && it.ApplyTime.Date == dt.Date &&
                     SqlFunc.SqlIn(it.ApplyState, ApplyStatus.PartIssued, ApplyStatus.AllIssued)
                   ).OrderBy((it, m) => new { it.ApplyTime }).Select((it, m) => new
                   {
                       it.MaterialCode,
                       it.MaterialName,
                       it.MaterialSpec,
                       it.MaterialFixedCode,
                       MaterialUnit = m.UnitName,
                       it.ApplyNum
                   }).ToListAsync();
        return _data.GroupBy(g => new
        {
            g.MaterialCode,
            g.MaterialName,
            g.MaterialSpec,
            g.MaterialFixedCode,
            g.MaterialUnit
        }).Select(g => new MaterialsApplyStatResponse()
        {
            MaterialCode = g.Key.MaterialCode,
            MaterialName = g.Key.MaterialName,
            MaterialSpec = g.Key.MaterialSpec,
            MaterialFixedCode = g.Key.MaterialFixedCode,
            MaterialUnit = g.Key.MaterialUnit,
            ApplyNum = g.Sum(s => s.ApplyNum)
        });
    }

    /// <summary>
    /// 以人为单位进行物料申领
    /// </summary>
    /// <param name="requests"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [UnitOfWork]
    [ApiDescriptionSettings(Name = "applyByPerson")]
    [HttpPost]
    [DisplayName("以人为单位进行物料申领")]
    public async Task<bool> PersonApplyAsync(IEnumerable<MaterialApplyRequest> requests, CancellationToken cancellationToken = default)
    {
        if (!requests.HasVal() || requests.Any(g => !g.ApplyObjects.HasVal() || g.ApplyObjects.Any(f => f.UserId <= 0 || f.UserName.IsEmpty())))
        {
            throw Oops.Oh(ErrorCode.D0000);
        }
        return await ApplyAsync(requests, cancellationToken);
    }

    /// <summary>
    /// 以班组为单位进行物料申领
    /// </summary>
    /// <param name="requests"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [UnitOfWork]
    [ApiDescriptionSettings(Name = "applyByTeam")]
    [HttpPost]
    [DisplayName("以班组为单位进行物料申领")]
    public async Task<bool> TeamApplyAsync(IEnumerable<MaterialApplyRequest> requests, CancellationToken cancellationToken = default)
    {
        if (!requests.HasVal() || requests.Any(g => !g.ApplyObjects.HasVal() || g.ApplyObjects.Any(f => f.TeamId <= 0 || f.TeamName.IsEmpty())))
        {
            throw Oops.Oh(ErrorCode.D0000);
        }

        //不匹配则清除（防止将前端的值转递到后端）
        if (requests.Any(g => g.ApplyObjects.Any(f => f.UserId > 0 || !f.UserName.IsEmpty())))
        {
            foreach (var f in requests.SelectMany(item => item.ApplyObjects.Where(f => !f.UserName.IsEmpty() || f.UserId > 0), (item, obj) => obj))
            {
                f.UserId = 0; f.UserName = string.Empty;
            }
        }
        return await ApplyAsync(requests, cancellationToken);
    }

    // WithdrawAsync stands twice; the fuller copy in ApplyListService.Withdraw.cs is built, this one stays out of the build.
#if DUPLICATE_MEMBER
    /// <summary>
    /// 撤销申领
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    [UnitOfWork]
    [ApiDescriptionSettings(Name = "Withdraw")]
    [HttpPost]
    [DisplayName("撤销申领")]
    public async Task<bool> WithdrawAsync(WithdrawApplyListRequest request, CancellationToken cancellationToken = default)
    {
        var _model = await _repository.GetByIdAsync(request.ApplyId, cancellationToken).ConfigureAwait(false);
        if (_model.IsEmpty())
        {
            throw Oops.Oh(ErrorCode.W2035);
        }
        if ((int)ApplyStatus.RejectReview != (int)_model.ApplyState && (int)ApplyStatus.InitiateReview != (int)_model.ApplyState)
        {
            throw Oops.Oh(ErrorCode.W2011);
        }

        //发起申领审核驳回
        _model.PreviousIdList = string.Empty;
        _model.PreviousNameList = string.Empty;

        if (!await _repository.AsUpdateable(_model).UpdateColumns(it => new {
            it.PreviousIdList, it.PreviousNameList
        }).ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false))
        {
            return false;
        }
        var _args = new InsertNucleusRequest(request.ApplyId, UpperAction.Withdraw, request.Remark);
        return await InsertNucleusAsync(_args).ConfigureAwait(false);
    }
#endif

    /// <summary>
    /// 发起提料
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    [UnitOfWork]
    [ApiDescriptionSettings(Name = "StartNewAudit")]
    [HttpPost]
    [DisplayName("发起提料")]
    public async Task<bool> InitiateMaterialAsync(InitiateMaterialRequest request, CancellationToken cancellationToken = default)
    {
        //获取负责人信息
        var nuclei = await FilterNucleusByPathAsync(request.Path).ConfigureAwait(false);
        if (nuclei.IsEmpty())
        {
            throw Oops.Oh(ErrorCode.W2027);
        }
        var _model = await _repository.GetByIdAsync(request.ApplyId, cancellationToken).ConfigureAwait(false);
        if (_model.IsEmpty())
        {
            throw Oops.Oh(ErrorCode.W2035);
        }
        if (!await CheckApplyManagerAsync(_model, ApplyStatus.RejectInitiate).ConfigureAwait(false))
        {
            throw Oops.Oh(ErrorCode.D1002);
        }
        if ((int)ApplyStatus.RejectInitiate != (int)_model.ApplyState)
        {
            throw Oops.Oh(ErrorCode.W2012, _model.ApplyState.ToDescription()); ;
        }

        _model.Path = request.Path;
        _model.IsCollect = request.IsCollect;
        if (!await _repository.AsUpdateable(_model).UpdateColumns(it => new { it.IsCollect, it.Path }).ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false))
        {
            return false;
        }

        var _objectCount = await _applyObjectRepository.AsQueryable().Where(it => it.ApplyListId == _model.Id).CountAsync().ConfigureAwait(false);
        if (_objectCount > 0 || (request.UserObjects.Count() + request.TeamObjects.Count()) > 0)
        {
            if (_objectCount > 0 && !await _applyObjectRepository.AsDeleteable().Where(it => it.ApplyListId == _model.Id).ExecuteCommandHasChangeAsync().ConfigureAwait(false))
            {
                throw Oops.Oh(ErrorCode.W2033, request.ApplyId);
            }
            var _userList = request.UserObjects.Select(it => new ApplyObject()
            {
                ApplyListId = _model.Id,
                ApplyNum = it.ApplyNum,
                CollectName = it.UserName,
                CollectId = it.UserId.ToString(),
                TypeId = 2,
            });
            var _teamList = request.TeamObjects.Select(it => new ApplyObject()
            {
                ApplyListId = _model.Id,
                ApplyNum = it.ApplyNum,
                CollectName = it.TeamName,
                CollectId = it.TeamId.ToString(),
                TypeId = 1,
            });
            if (!await _applyObjectRepository.InsertRangeAsync(_userList.Concat(_teamList)).ConfigureAwait(false))
            {
                throw Oops.Oh(ErrorCode.W2034, request.ApplyId);
            }
        }

        if (await InsertApplyProcessAsync(_model, cancellationToken))
        {
            return await HandleFlowAsync(FlowType.ApprovalFlow, _model, 2, nuclei, request.Remark, "");
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// 拒绝发起提料
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    [UnitOfWork]
    [ApiDescriptionSettings(Name = "Reject")]
    [HttpPost]
    [DisplayName("拒绝发起提料")]
    public async Task<bool> RejectApplyAsync(RejectApplyListRequest request, CancellationToken cancellationToken = default)
    {
        //获取负责人信息
        var _current = await _currentNucleusService.GetCurrentNucleusAsync(SubjectType, SubjectTypeAction.ApplyIssued).ConfigureAwait(false);
        if (_current == null)
        {
            throw Oops.Oh(ErrorCode.W2043);
        }

        if (!await _currentNucleusService.IsNucleusLeaderAsync(_current, _userManager.UserId, cancellationToken).ConfigureAwait(false))
        {
            throw Oops.Oh(ErrorCode.W2013);
        }

        //获取负责人信息
        var _other = await _currentNucleusService.GetNextAsync(_current, SubjectTypeAction.InitiateReview, cancellationToken).ConfigureAwait(false);
        if (_other == null)
        {
            throw Oops.Oh(ErrorCode.W2043);
        }
        var _model = await _repository.GetByIdAsync(request.ApplyId, cancellationToken).ConfigureAwait(false);
        if (_model.IsEmpty())
        {
            throw Oops.Oh(ErrorCode.W2035);
        }
        if ((int)ApplyStatus.UnderReview != (int)_model.ApplyState)
        {
            throw Oops.Oh(ErrorCode.W2014, _model.ApplyState.ToDescription());
        }

        //设置下一审核ID,下一审核人
        _model.NextIdList = _other.Id;
        _model.NextNameList = _other.NucleusName;

        //设置上一审核人ID，上一审核人
        _model.PreviousIdList = string.Empty;
        _model.PreviousNameList = _current.Leaders;

        //单据状态变为拒绝发起
        _model.ApplyState = ApplyStatus.RejectInitiate;

        if (!await _repository.AsUpdateable(_model).UpdateColumns(it => new
        {
            it.ApplyState,
            it.PreviousIdList,
            it.PreviousNameList,
            it.NextIdList,
            it.NextNameList
        }).ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false))
        {
            return false;
        }

        var _args = new InsertNucleusRequest(request.ApplyId, UpperAction.RejectInitiate, request.Remark);
        return await InsertNucleusAsync(_args).ConfigureAwait(false);
    }

    /// <summary>
    /// 校验该记录是否可以被审核
    /// </summary>
    /// <param name="id"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [NonAction]
    public Task<bool> CheckAsync(long id, CancellationToken cancellationToken = default)
    {
        return _repository.IsAnyAsync(it => it.Id == id && (int)it.ApplyState <= (int)ApplyStatus.Appling, cancellationToken);
    }

    /// <summary>
    /// 审核驳回
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [NonAction]
    public async Task<(bool, int)> RejectAsync(RejectAuditRequest request, CancellationToken cancellationToken = default)
    {
        //审核模块工作流参数
        WorkFlow _wf = new()
        {
            OriginId = request.OriginId,
            BillCode = request.OriginCode,
            SubjectType = request.SubjectType,
            SubjectTypeAction = request.SubjectTypeAction,
            Remark = request.ApprovalRemark,
            Status = NucleusStatus.RejectReview
        };
        //流程服务类
        IFlowableService flowService = _provider.GetRequiredService<IFlowableService>();
        //向下级驳回
        var _mu = await flowService.DownloadReviewAsync(_wf).ConfigureAwait(false);
        if (_mu == null)
        {
            throw Oops.Oh(ErrorCode.D1002);
        }

        //获取申领记录详情
        var _bm = await _repository.GetByIdAsync(request.OriginId, cancellationToken).ConfigureAwait(false);
        if (_bm.HasVal())
        {
            //判断申领记录的申领状态是否为待审核
            if ((int)_bm.ApplyState == (int)ApplyStatus.UnderReview)
            {
                //设置条件
                Expression<Func<ApplyList, bool>> _expression = _ => _.Id == _bm.Id;

                //如果节点为 else 节点
                if (_mu.Distinguish == 2)
                {
                    //设置 发起提料 的单据状态
                    _bm.ApplyState = ApplyStatus.RejectInitiate;
                }

                //获取单据最新数据
                var _t = await _repository.GetByIdAsync(request.OriginId, cancellationToken).ConfigureAwait(false);
                if (_mu.Level != _t.NucleusLevel) { return (false, -1); }

                //执行更新
                if (!await _repository.AsUpdateable(_bm).UpdateColumns(expression: _ => _.ApplyState).Where(_expression).ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false))
                {
                    return (false, -2);
                }
            }
        }

        //返回
        return (true, _mu.Distinguish);
    }

    /// <summary>
    /// 审核同意
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [NonAction]
    public async Task<(bool, int)> AgreeAsync(AgreeAuditRequest request, CancellationToken cancellationToken = default)
    {
        //审核模块工作流参数
        WorkFlow _wf = new()
        {
            OriginId = request.OriginId,
            BillCode = request.OriginCode,
            SubjectType = request.SubjectType,
            SubjectTypeAction = request.SubjectTypeAction,
            Remark = request.ApprovalRemark,
            Status = NucleusStatus.ApprovalSuccess
        };
        //流程服务类
        IFlowableService flowService = _provider.GetRequiredService<IFlowableService>();
        //向下级审批
        (var _cf, var _mu) = await flowService.DownloadAgreeAsync(_wf, false).ConfigureAwait(false);
        if (_mu == null)
        {
            throw Oops.Oh(ErrorCode.D3000);
        }
        if (_mu.Status == NucleusStatus.UnderReview)
        {
            //获取申领记录详情
            var _bm = await _repository.GetByIdAsync(request.OriginId, cancellationToken).ConfigureAwait(false);
            if (_bm.HasVal())
            {
                //判断申领记录的申领状态是否为待审核
                if ((int)_bm.ApplyState == (int)ApplyStatus.UnderReview)
                {
                    //设置条件
                    Expression<Func<ApplyList, bool>> _expression = _ => _.Id == _bm.Id;

                    //如果节点为 else 节点
                    if (_mu.Distinguish == 2)
                    {
                        //设置 实体单据 的单据状态
                        _bm.ApplyState = ApplyStatus.Physical;
                    }
                    else
                    {
                        //获取单据最新数据
                        var _t = await _repository.GetByIdAsync(request.OriginId, cancellationToken).ConfigureAwait(false);
                        if (_mu.Level < _t.NucleusLevel) { return (true, -1); }
                    }

                    //执行更新
                    if (!await _repository.AsUpdateable(_bm).UpdateColumns(expression: _ => _ApplyUpdate(_, _mu.Distinguish)).Where(_expression).ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false))
                    {
                        return (false, -2);
                    }
                }
            }
        }

        //返回
        return (true, _mu.Distinguish);
    }

    /// <summary>
    /// 向下级审批
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [NonAction]
    public async Task<(bool, int)> NextAsync(NextAuditRequest request, CancellationToken cancellationToken = default)
    {
        //申领批准-向下级审批
        WorkFlow _wf = new()
        {
            OriginId = request.OriginId,
            BillCode = request.OriginCode,
            SubjectType = request.SubjectType,
            SubjectTypeAction = request.SubjectTypeAction,
            Remark = request.ApprovalRemark,
            Status = NucleusStatus.XApprovalSuccess
        };
        //流程服务类
        IFlowableService flowService = _provider.GetRequiredService<IFlowableService>();
        //向下级审批
        (var _cf, var _mu) = await flowService.DownloadAgreeAsync(_wf).ConfigureAwait(false);
        if (_mu == null)
        {
            throw Oops.Oh(ErrorCode.D3000);
        }
        if (_mu.Status == NucleusStatus.UnderReview)
        {
            //获取申领记录详情
            var _bm = await _repository.GetByIdAsync(request.OriginId, cancellationToken).ConfigureAwait(false);
            if (_bm.HasVal())
            {
                //判断申领记录的申领状态是否为待审核
                if ((int)_bm.ApplyState == (int)ApplyStatus.UnderReview)
                {
                    //设置条件
                    Expression<Func<ApplyList, bool>> _expression = _ => _.Id == _bm.Id;

                    //如果节点为 else 节点
                    if (_mu.Distinguish == 2)
                    {
                        //设置 实体单据 的单据状态
                        _bm.ApplyState = ApplyStatus.Physical;
                    }
                    else
                    {
                        //获取单据最新数据
                        var _t = await _repository.GetByIdAsync(request.OriginId, cancellationToken).ConfigureAwait(false);
                        if (_mu.Level < _t.NucleusLevel) { return (true, -1); }
                    }

                    //执行更新
                    if (!await _repository.AsUpdateable(_bm).UpdateColumns(expression: _ => _ApplyUpdate(_, _mu.Distinguish)).Where(_expression).ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false))
                    {
                        return (false, -2);
                    }
                }
            }
        }

        //返回
        return (true, _mu.Distinguish);
    }

    [NonAction]
    [DisplayName("修改申请记录状态为已经出库")]
    public async Task<bool> SetApplyOutAsync(long applyListId, decimal outNum, CancellationToken cancellationToken = default)
    {
        ApplyList _model = await _repository.GetByIdAsync(applyListId, cancellationToken).ConfigureAwait(false);
        if (!_model.HasVal() || _model.ApplyState == ApplyStatus.AllIssued)
        {
            //领用记录不存在或者该领取记录已经全部领取完了
            return true;
        }
        _model.ApplyState = ApplyStatus.AllIssued;
        if (await _repository.AsUpdateable(_model).UpdateColumns(it => it.ApplyState).ExecuteCommandAsync(cancellationToken).ConfigureAwait(false) <= 0)
        {
            return false;
        }

        //记录领用流程情况
        if (!await InsertApplyProcessAsync(_model, cancellationToken))
        {
            _logger.LogWarning("添加申领流程明细失败，申领ID={Id}", applyListId);
        }

        //同时修改实时库存锁定数量
        if (!await SetRealTimeSummaryAsync(_model.MaterialNameListId, _model.ApplyNum, cancellationToken))
        {
            _logger.LogWarning("修正库存锁定数量失败，物料ID={Id}", _model.MaterialNameListId);
        }
        //同时删除实时锁定数据
        if (!await UnlockApplyListByOriginId(_model.Id, cancellationToken))
        {
            _logger.LogWarning("删除实时锁定数据失败，申领ID={Id}", _model.Id);
        }
        if (_model.IsCollect && !_model.UseById.IsEmpty() && !"0".Equals(_model.UseById))
        {
            //修改全量统计使用量统计
            if (_model.AuditNum.HasValue && _model.AuditNum.Value > 0)
            {
                await _capPublisher.PublishAsync("RenneVik.Warehouse.MaterialNameList:SysncMaterial", new BaseSyncMaterialRequest()
                {
                    ProjectId = _model.ProjectId,
                    BMMId = _model.UseById.ToLong(),
                    MaterialId = _model.MaterialNameListId,
                    Quantity = outNum,
                    StatDate = DateTime.Now
                }, cancellationToken: cancellationToken);
            }
        }
        return true;
    }

    /// <summary>
    /// 标记该申领已经被点击
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    [ApiDescriptionSettings(Name = "markApplyClicked")]
    [HttpPost]
    [DisplayName("App--申领详情--点击申领事件")]
    public async Task<bool> MarkApplyClickedAsync(KeyOutRecordRequest request, CancellationToken cancellationToken = default)
    {
        if (!request.HasVal() || request.Id <= 0)
        {
            throw Oops.Oh(ErrorCode.D0000);
        }

        ApplyList _p = await _repository.GetByIdAsync(request.Id, cancellationToken).ConfigureAwait(false);
        if (!_p.HasVal())
        {
            throw Oops.Oh(ErrorCode.W2015);
        }

        //判断是否是允许的状态
        if (_p.ApplyState != ApplyStatus.InStock)
        {
            throw Oops.Oh(L.Get("Apply_Not_InStock", "申请未入库，不能执行该操作！"));
        }

        //标记已点击
        if (_p.ApplyClicked != 1)
        {
            _p.ApplyClicked = 1;
            if (!await _repository.AsUpdateable(_p).UpdateColumns(it => it.ApplyClicked).ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false))
            {
                return false;
            }
        }

        //拿到次物料在该入库明细中唯一的一条未出库数据
        PurchaseDeepen _pd = await _provider.GetRequiredService<ISqlSugarRepository<PurchaseDeepen>>().AsQueryable().Where(it => it.ApplyListId == request.Id && it.ApplyState == ApplyStatus.InStock).FirstAsync(cancellationToken).ConfigureAwait(false);
        if (!_pd.HasVal())
        {
            throw Oops.Oh(L.Get("Apply_Not_InStock", "申请未入库，不能执行该操作！"));
        }
        //发起申领         
        var _addApply = new AddApplyRequest();
        _addApply.MaterialNameListId = _p.MaterialNameListId;
        _addApply.ApplyNum = _pd.RealPurchaseNum ?? _pd.AuditPurchaseNum ?? 0;
        _addApply.Usage = _p.Usage;
        _addApply.HopeArriveTime = _p.HopeArriveTime ?? DateTime.Now;
        _addApply.AutoStartAudit = true;
        _addApply.IsCollect = _p.IsCollect;
        _addApply.OuterId = _p.OuterId;
        _addApply.UseBy = _p.UseBy;
        _addApply.UseById = _p.UseById;
        _addApply.TakeUserTeamId = _p.TakeUserTeamId;
        _addApply.TakeUserTeamName = _p.TakeUserTeamName;

        return await AddApplyAsync(_addApply, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// 发起申领
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    [DisplayName("发起申领")]
    [ApiDescriptionSettings(Name = "addApply")]
    [HttpPost]
    [UnitOfWork]
    public async Task<bool> AddApplyAsync(AddApplyRequest request, CancellationToken cancellationToken = default)
    {
        if (!request.HasVal() || request.MaterialNameListId <= 0)
        {
            throw Oops.Oh(ErrorCode.D0000);
        }
        request.IsApplyTask = true;
        return (await DoApplyAsync(request, cancellationToken).ConfigureAwait(false)).HasVal();
    }

    /// <summary>
    /// 批量新增物料申领
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    [DisplayName("批量新增物料申领")]
    [ApiDescriptionSettings(Name = "batchAddApply")]
    [HttpPost]
    [UnitOfWork]
    public async Task<bool> BatchAddApplyAsync(IEnumerable<AddApplyRequest> request, CancellationToken cancellationToken = default)
    {
        if (!request.HasVal() || request.Any(f => f.MaterialNameListId <= 0))
        {
            throw Oops.Oh(ErrorCode.D0000);
        }

        foreach (var item in request)
        {
            item.IsApplyTask = true;
            if (!await AddApplyAsync(item, cancellationToken))
            {
                throw Oops.Oh(L.Get("Add_Apply_Fail", "新增物料申领记录失败"));
            }
        }
        return true;
    }

    /// <summary>
    /// 新增物料采购记录
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    [DisplayName("新增物料采购记录")]
    [ApiDescriptionSettings(Name = "addPurchase")]
    [HttpPost]
    [UnitOfWork]
    public async Task<bool> AddPurchaseAsync(BaseAddApplyRequest request, CancellationToken cancellationToken = default)
    {
        if (!request.HasVal() || request.MaterialNameListId <= 0)
        {
            throw Oops.Oh(ErrorCode.D0000);
        }
        var _addApply = request.Adapt<AddApplyRequest>();
        _addApply.AutoStartAudit = true;
        _addApply.IsCollect = false;
        return (await DoApplyAsync(_addApply, cancellationToken).ConfigureAwait(false)).HasVal();
    }

    // RenewAsync stands twice; the fuller copy in ApplyListService.Renew.cs is built, this one stays out of the build.
#if DUPLICATE_MEMBER
    /// <summary>
    /// 重新申领
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    [UnitOfWork]
    [DisplayName("重新领取")]
    [ApiDescriptionSettings(Name = "Renew")]
    [HttpPost]
    public async Task<bool> RenewAsync(RenewRequest request, CancellationToken cancellationToken = default)
    {
        var _model = await _repository.GetByIdAsync(request.ApplyId, cancellationToken).ConfigureAwait(false);
        if (_model.IsEmpty())
        {
            throw Oops.Oh(ErrorCode.W2035);
        }

        var _args = new InsertNucleusRequest(request.ApplyId, (int)ApplyStatus.Efficiented == (int)_model.ApplyState ? UpperAction.InStockAgain : UpperAction.Renew, request.Remark);
        if (await InsertNucleusAsync(_args).ConfigureAwait(false) && request.Number > 0)
        {
            var _out = new OutRecord()
            {
                ApplyListId = _model.Id,
                CollectName = _userManager.UserName,
                CollectId = _userManager.UserId.ToString(),
                OutNum = request.Number,
                OutTime = DateTime.Now,
                OutRemark = request.Remark,
            };
            return await _outRecordRepository.InsertAsync(_out).ConfigureAwait(false);
        }
        return true;
    }
#endif

    /// <summary>
    /// 确认领取
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [UnitOfWork]
    [DisplayName("确认领取")]
    [ApiDescriptionSettings(Name = "TakeConfirm")]
    [HttpPost]
    public async Task<bool> TakeConfirmAsync(TakeConfirmRequest request, CancellationToken cancellationToken = default)
    {
        var _model = await _repository.GetByIdAsync(request.ApplyId, cancellationToken).ConfigureAwait(false);
        if (_model.IsEmpty())
        {
            throw Oops.Oh(ErrorCode.W2035);
        }

        var _args = new InsertNucleusRequest(request.ApplyId, UpperAction.ConfirmToTake, request.Remark);
        return await InsertNucleusAsync(_args).ConfigureAwait(false);
    }

    /// <summary>
    /// 根据申领ID 获取对应的领用人/班组列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("根据申领ID 获取对应的领用人/班组列表")]
    [ApiDescriptionSettings(Name = "ApplyObjectItems")]
    [HttpPost]
    public async Task<IEnumerable<ApplyNumResponse>> GetApplyObjectAsync([FromBody] KeyValuePair<long, bool> request, CancellationToken cancellationToken = default)
    {
        var _data = await _applyObjectRepository.AsQueryable().Where(it => it.ApplyListId == request.Key && it.TypeId == (request.Value ? 2 : 1)).Select<ApplyNumResponse>().ToListAsync(cancellationToken).ConfigureAwait(false);
        //拿到已经撤销的记录
        var _cancel = await _outRecordRepository.AsQueryable().Where(it => it.ApplyListId == request.Key && it.IsCancel).Select(it => new
        {
            it.CollectId,
            it.OutNum
        }).ToListAsync(cancellationToken).ConfigureAwait(false);
        if ((request.Value && (from m in _data
                               where !(from j in _cancel
                                       where j.CollectId == m.UseById && j.OutNum >= m.ApplyNum
                                       select j.CollectId).Contains(m.UseById)
                               select m).Any()) ||
           (!request.Value && (from m in _data
                               where !(from j in _cancel
                                       where j.CollectId == m.TakeUserTeamId && j.OutNum >= m.ApplyNum
                                       select j.CollectId).Contains(m.TakeUserTeamId)
                               select m).Any()))
        {
            return _data;
        }
        else
        {
            return (await _repository.AsSugarClient().Queryable<OutRecord>().Where(it => it.ApplyListId == request.Key && !it.IsCancel).Select<ApplyNumResponse>().ToListAsync(cancellationToken));
        }
    }
    #region AuditSubject相关接口

    /// <inheritdoc cref="IAuditSubjectService.SubjectType"/>
    public virtual SubjectType SubjectType => SubjectType.Issuance;

    /// <inheritdoc cref="IAuditSubjectService.StatusType"/>
    public virtual Type StatusType => typeof(ApplyStatus);
    #endregion
}
