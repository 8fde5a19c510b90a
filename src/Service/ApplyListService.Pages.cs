/*
 * Implements part of the requisition-record service: it creates purchase records in bulk, lists
 * requisition records in pages, corrects a record's quantity or usage, and runs the private steps
 * behind a single requisition. Each paged query joins the record to its material name row and
 * material type row, applies optional filters, sorts, and fills a RefAsync total through
 * ToPageListAsync before wrapping the page in a PagedList. Changing a collect-type quantity moves
 * the difference between available and locked stock in RealTimeSummary, then updates the matching
 * LockRealtime row. DoApplyAsync chains creation, process detail, stock locking, and then
 * auto-pass, audit start or a message, and returns null at the first failing step.
 */
using System.ComponentModel;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using SqlSugar;
using RenneVik.Constants;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// Warehouse应用----申领记录服务类
/// </summary>
public partial class ApplyListService : BaseService, IApplyListService, IDynamicApiController
{
    /// <summary>
    /// 批量新增物料采购记录
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("批量新增物料采购记录")]
    [ApiDescriptionSettings(Name = "batchAddPurchase")]
    [HttpPost, UnitOfWork]
    public async Task<bool> BatchAddPurchaseAsync(IEnumerable<BaseAddApplyRequest> request, CancellationToken cancellationToken = default)
    {
        // Validation covers the whole batch before any record is added: a null or empty request,
        // or any item with a non-positive MaterialNameListId, fails the whole call with Data02.
        if (!request.HasVal() || request.Any(f => f.MaterialNameListId <= 0L))
            throw ErrorCode.Data02.ToOops();
        AddApplyRequest _req = null;
        foreach (var item in request)
        {
            // Each item is mapped to a full AddApplyRequest, and the two flags are then
            // overwritten, so caller-supplied values for AutoStartAudit and IsCollect have no
            // effect here.
            _req = item.Adapt<AddApplyRequest>();
            _req.AutoStartAudit = true;
            _req.IsCollect = false;
            // A failing item throws instead of returning false, so the loop stops there and true
            // is returned only when every item was added.
            if (!await AddApplyAsync(_req, cancellationToken))
                throw L.Get("Add_Purchase_Fail", "新增物料采购记录失败").ToOops();
        }
        return true;
    }
    /// <summary>
    /// 批量发起申领
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("批量发起申领")]
    [NonAction]
    public async Task<bool> SetApplyMaterialAsync(WaitingOutRecordAddRequest request, CancellationToken cancellationToken = default)
    {
        // The method is marked NonAction, so it is not exposed as an endpoint and is only callable
        // from code. A missing record throws instead of returning false.
        ApplyList _mod = await _repository.GetByIdAsync(request.ApplyListId, cancellationToken).ConfigureAwait(false);
        if (!_mod.HasVal())
            throw string.Format(L.Get("Record_Does_Not_Exist", "{0}记录不存在"), "物料申领").ToOops();
        // The outbound quantity may equal the approved quantity but not exceed it; for example,
        // with AuditNum 5, a Num of 5 passes and 6 throws.
        if (request.Num > _mod.AuditNum)
            throw L.Get("OutRecordServiceImpl_FailApplyNum", "出库数量不能大于审批数量").ToOops();
        _mod.Usage = request.Usage;
        // UseById is stored in its string form.
        _mod.UseById = request.UseById.ToString();
        _mod.UseBy = request.UseBy;
        // UpdateColumns limits the write to the three fields set above. True means at least one
        // row was affected.
        return await _repository.AsUpdateable(_mod).UpdateColumns(it => new { it.Usage, it.UseBy, it.UseById }).ExecuteCommandAsync(cancellationToken).ConfigureAwait(false) > 0;
    }


    /// <summary>
    /// 分页获取仓库审核列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns>GetAuditAppliesResponse</returns>
    [DisplayName("分页获取仓库审核列表")]
    [ApiDescriptionSettings(Name = "AuditApplies")]
    [HttpPost]
    public async Task<IPagedList<AuditAppliesResponse>> GetAuditAppliesAsync(GetAuditAppliesRequest request, CancellationToken cancellationToken = default)
    {
        // ToPageListAsync fills this with the count of all rows that match the filters, not only
        // the rows on the returned page.
        RefAsync<int> _total = 0;
        // The inner joins drop any record whose material name row or material type row is missing.
        // Only records in the Audit state are listed. The month filter applies only when the month
        // is above zero, and each text filter is trimmed and skipped when empty, matching by
        // substring.
        var result = await _repository.AsQueryable()
            .InnerJoin<MaterialNameList>((a, m) => m.Id == a.MaterialNameListId)
        .InnerJoin<MaterialType>((a, m, t) => t.Id == m.MaterialTypeId)
            .Where((a) => a.ApplyState == ApplyStatus.Audit)
            .WhereIF(request.Month.HasValue && request.Month.Value > 0, a => a.Month == request.Month.Value)
            .WhereIF(!request.CreateUserName.IsEmpty(), a => SqlFunc.Contains(a.CreateUserName, request.CreateUserName.Trim()))
            .WhereIF(!request.MaterialName.IsEmpty(), (a, m) => SqlFunc.Contains(m.Name, request.MaterialName.Trim()))
            .WhereIF(!request.Code.IsEmpty(), (a, m) => SqlFunc.Contains(m.Code, request.Code.Trim()))
            .OrderByDescending(a => a.Id)
            .Select((a, m, t) => new AuditAppliesResponse
            {
                Id = a.Id,
                ApplyType = a.ApplyType,
                ApplyState = a.ApplyState,
                ApplyNum = a.ApplyNum,
                AuditNum = a.AuditNum,
                OutNum = a.OutNum,
                Code = m.Code,
                Name = m.Name,
                UnitName = m.UnitName,
                Usage = a.Usage,
                TypeName = t.Name,
                HopeArriveTime = a.HopeArriveTime,
                CreateUserName = a.CreateUserName,
                TakeUserTeamId = a.TakeUserTeamId,
                TakeUserTeamName = a.TakeUserTeamName,
                PhotoUrl = m.PhotoUrl
            }).ToPageListAsync(request.Page, request.Size, _total, cancellationToken);
        // Page and PageSize repeat the request's values; Total comes from the count filled during
        // the query.
        return new PagedList<AuditAppliesResponse>()
        {
            Items = result,
            Page = request.Page,
            PageSize = request.Size,
            Total = _total
        };
    }

    /// <summary>
    /// 分页获取待出库列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns>GetWaitingApplyItemsAsync</returns>
    [DisplayName("分页获取待出库列表")]
    [ApiDescriptionSettings(Name = "waitingOutList")]
    [HttpPost]
    public async Task<IPagedList<WaitingApplyItemResponse>> GetWaitingApplyItemsAsync(WaitingApplyItemRequest request, CancellationToken cancellationToken = default)
    {
        // Unlike the audit list, no state is fixed here; State filters only when supplied, so an
        // empty request spans every state.
        RefAsync<int> _total = 0;
        // Rows are sorted newest month first, then by Id descending. The projection carries
        // LocationItems so that the location descriptions can be built afterward.
        var items = await _repository.AsQueryable()
        .InnerJoin<MaterialNameList>((a, m) => m.Id == a.MaterialNameListId)
        .InnerJoin<MaterialType>((a, m, t) => t.Id == m.MaterialTypeId)
        .WhereIF(request.Month.HasValue && request.Month.Value > 0, a => a.Month == request.Month.Value)
        .WhereIF(!request.MaterialName.IsEmpty(), (a, m) => SqlFunc.Contains(m.Name, request.MaterialName.Trim()))
        .WhereIF(!request.Code.IsEmpty(), (a, m) => SqlFunc.Contains(m.Code, request.Code.Trim()))
        .WhereIF(!request.CreateUserName.IsEmpty(), (a, m, t) => SqlFunc.Contains(a.CreateUserName, request.CreateUserName.Trim()))
        .WhereIF(request.State.HasValue, (a) => a.ApplyState == request.State.Value)
        .OrderByDescending(a => a.Month).OrderByDescending(a => a.Id)
        .Select((a, m, t) => new WaitingApplyItemResponse
        {
            Id = a.Id,
            ApplyType = a.ApplyType,
            ApplyState = a.ApplyState,
            ApplyNum = a.ApplyNum,
            AuditNum = a.AuditNum,
            OutNum = a.OutNum,
            Code = m.Code,
            Name = m.Name,
            UnitName = m.UnitName,
            Usage = a.Usage,
            TypeName = t.Name,
            HopeArriveTime = a.HopeArriveTime,
            CreateUserName = a.CreateUserName,
            TakeUserTeamId = a.TakeUserTeamId,
            TakeUserTeamName = a.TakeUserTeamName,
            Month = a.Month,
            Year = a.Year,
            IsCurrenyMonth = a.IsCurrenyMonth,
            LocationItems = a.LocationItems,
            LocationItemsWithName= a.LocationItemsWithName
        }).ToPageListAsync(request.Page, request.Size, _total, cancellationToken);
        // Location descriptions are looked up after paging, so only the items on the current page
        // are sent to the location service; the list is changed in place.
        await FullLocationAsync(items, cancellationToken);
        return new PagedList<WaitingApplyItemResponse>()
        {
            Items = items,
            Page = request.Page,
            PageSize = request.Size,
            Total = _total
        };
    }    
    /// <summary>
    /// 依据状态获取整个项目的申领记录
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("依据状态获取整个项目的申领记录")]
    [ApiDescriptionSettings(Name = "getApplyListByState")]
    [HttpPost]
    public async Task<IPagedList<AppApplyListVoResponse>> GetApplyListByStateAsync(ApplyStatusParamRequest request, CancellationToken cancellationToken = default)
    {
        // Same filters and ordering as the waiting-out list, but the projection adds the purchase,
        // arrival, entry and outbound times and the user fields. Location descriptions are not
        // filled here.
        RefAsync<int> _total = 0;
        var items = await _repository.AsQueryable()
        .InnerJoin<MaterialNameList>((a, m) => m.Id == a.MaterialNameListId)
        .InnerJoin<MaterialType>((a, m, t) => t.Id == m.MaterialTypeId)
        .WhereIF(request.Month.HasValue && request.Month.Value > 0, a => a.Month == request.Month.Value)
        .WhereIF(!request.MaterialName.IsEmpty(), (a, m) => SqlFunc.Contains(m.Name, request.MaterialName.Trim()))
        .WhereIF(!request.Code.IsEmpty(), (a, m) => SqlFunc.Contains(m.Code, request.Code.Trim()))
        .WhereIF(!request.CreateUserName.IsEmpty(), (a, m, t) => SqlFunc.Contains(a.CreateUserName, request.CreateUserName.Trim()))
        .WhereIF(request.State.HasValue,(a) => a.ApplyState == request.State.Value)
        .OrderByDescending(a => a.Month).OrderByDescending(a => a.Id)
        .Select((a, m, t) => new AppApplyListVoResponse
        {
            Id = a.Id,
            PurchaseNum = a.PurchaseNum,
            ApplyType = a.ApplyType,
            ApplyState = a.ApplyState,
            ApplyNum = a.ApplyNum,
            AuditNum = a.AuditNum,
            OutNum = a.OutNum,
            Code = m.Code,
            Name = m.Name,
            UnitName = m.UnitName,
            Usage = a.Usage,
            TypeName = t.Name,
            UseBy = a.UseBy,
            UseById = a.UseById,
            HopeArriveTime = a.HopeArriveTime,
            IsCollect = a.IsCollect,
            BuyBy = a.BuyBy,
            PlanPurchaseTime = a.PlanPurchaseTime,
            ActualPurchaseTime = a.ActualPurchaseTime,
            ArrivalTime = a.ArrivalTime,
            EntryTime = a.EntryTime,
            OutTime = a.OutTime,
            CreateUserName = a.CreateUserName,
            TakeUserTeamId = a.TakeUserTeamId,
            TakeUserTeamName = a.TakeUserTeamName,
            PhotoUrl = m.PhotoUrl,
            CreateTime = a.CreateTime,
            Month = a.Month,
            Year = a.Year,
            IsCurrenyMonth = a.IsCurrenyMonth,
        }).ToPageListAsync(request.Page, request.Size, _total, cancellationToken);
        return new PagedList<AppApplyListVoResponse>()
        {
            Items = items,
            Page = request.Page,
            PageSize = request.Size,
            Total = _total
        };
    }    

    /// <summary>
    /// 发起审核页面--查询列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("发起审核页面--查询列表")]
    [ApiDescriptionSettings(Name = "queryAllNew")]
    [HttpPost]
    public async Task<IPagedList<ApplyAllNewVoResponse>> QueryApplyAllNewAsync(ApplyAllNewQueryParamRequest request, CancellationToken cancellationToken = default)
    {
        // Only records still in the Apply state are listed, meaning those not yet sent for audit.
        RefAsync<int> _total = 0;
        var items = await _repository.AsQueryable()
        .InnerJoin<MaterialNameList>((a, m) => m.Id == a.MaterialNameListId)
        .InnerJoin<MaterialType>((a, m, t) => t.Id == m.MaterialTypeId)
        .Where(a => a.ApplyState == ApplyStatus.Apply)
        .WhereIF(request.Month.HasValue && request.Month.Value > 0, a => a.Month == request.Month.Value)
        .WhereIF(!request.CreateUserName.IsEmpty(), a => SqlFunc.Contains(a.CreateUserName, request.CreateUserName.Trim()))
        .WhereIF(!request.MaterialName.IsEmpty(), (a, m) => SqlFunc.Contains(m.Name, request.MaterialName.Trim()))
        .WhereIF(!request.Code.IsEmpty(), (a, m) => SqlFunc.Contains(m.Code, request.Code.Trim()))
        .OrderByDescending(a => a.Id)
        .Select((a, m, t) => new ApplyAllNewVoResponse
        {
            Id = a.Id,
            Code = m.Code,
            TypeName = t.Name,
            Name = m.Name,
            UnitName = m.UnitName,
            ApplyType = a.ApplyType,
            ApplyNum = a.ApplyNum,
            AuditNum = a.AuditNum,
            ApplyState = a.ApplyState,
            Usage = a.Usage,
            UseBy = a.UseBy,
            HopeArriveTime = a.HopeArriveTime,
            CreateUserName = a.CreateUserName,
            TakeUserTeamId = a.TakeUserTeamId,
            TakeUserTeamName = a.TakeUserTeamName,
            CreateTime = a.CreateTime,
            PhotoUrl = m.PhotoUrl
        }).ToPageListAsync(request.Page, request.Size, _total, cancellationToken);
        return new PagedList<ApplyAllNewVoResponse>()
        {
            Items = items,
            Page = request.Page,
            PageSize = request.Size,
            Total = _total
        };
    }

    /// <summary>
    /// 修正申领数量
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("修正申领数量")]
    [ApiDescriptionSettings(Name = "ApplyNum")]
    [HttpPost, UnitOfWork]
    public async Task<bool> SetApplyNumAsync([FromBody] KeyValuePair<long, decimal> request, CancellationToken cancellationToken = default)
    {
        // The key must be a positive record id and the new quantity must be above zero.
        if (!request.HasVal() || request.Key <= 0)
            throw ErrorCode.Data02.ToOops();
        if (request.Value <= 0)
            throw L.Get("Required_ApplyNum", "申领数量必须大于零").ToOops();
        var _mod = await _repository.GetByIdAsync(request.Key, cancellationToken).ConfigureAwait(false);
        if (!_mod.HasVal())
            throw ErrorCode.Data06.ToOops();
        // An unchanged quantity returns true before the state check, so resending the same value
        // succeeds even for a record that has left the Apply state.
        if (_mod.ApplyNum == request.Value)
            return true;
        // Only records still in the Apply state may change quantity; any other state is reported
        // as stale page data.
        if (_mod.ApplyState != ApplyStatus.Apply)
            throw L.Get("ApplyListServiceImpl_Expired", "页面数据已过期，请刷新页面后重试！").ToOops();

        // For a collect-type record, stock was already locked when the record was created, so the
        // change is applied as a difference. For example, going from 10 to 13 gives diffNum 3:
        // AvailableNum must be at least 3, then it drops by 3 and LockNum rises by 3. Going from
        // 10 to 7 gives -3, skips the stock check, and returns 3 to available.
        if (_mod.ApplyType == ApplyType.Collect)
        {
            var _summaryRepository = _provider.GetRequiredService<ISqlSugarRepository<RealTimeSummary>>();
            var _summaryModel = await _summaryRepository.AsQueryable().Where(g => g.MaterialNameListId == _mod.MaterialNameListId).FirstAsync(cancellationToken).ConfigureAwait(false);
            decimal diffNum = request.Value - _mod.ApplyNum;
            if (diffNum > 0 && _summaryModel.AvailableNum < diffNum)
                throw L.Get("Remaining_Inventory_Insufficient", "剩余库存不够，请重新填写数量！").ToOops();
            _summaryModel.AvailableNum -= diffNum;
            _summaryModel.LockNum += diffNum;
            bool _updateSumOk = await _summaryRepository.AsUpdateable(_summaryModel)
            .UpdateColumns(it => new { it.AvailableNum, it.LockNum }).ExecuteCommandAsync(cancellationToken).ConfigureAwait(false) > 0;
            // The lock row is updated only if the summary update affected a row. A false from
            // either step returns false before ApplyNum is written.
            if (_updateSumOk)
                _updateSumOk = await SetApplyListLockNumAsync(_mod.Id, request.Value, cancellationToken) == true;
            if (!_updateSumOk)
                return false;
        }
        // The record's quantity is written last, after any stock and lock adjustment, and only the
        // ApplyNum column is updated.
        _mod.ApplyNum = request.Value;
        return await _repository.AsUpdateable(_mod)
            .UpdateColumns(it => it.ApplyNum).ExecuteCommandAsync(cancellationToken).ConfigureAwait(false) > 0;
    }
    /// <summary>
    /// 修正用途信息
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("修正用途信息")]
    [ApiDescriptionSettings(Name = "Usage")]
    [HttpPost]
    public async Task<bool> SetUsageAsync([FromBody] KeyValuePair<long, string> request, CancellationToken cancellationToken = default)
    {
        // The key must be a positive record id, and a missing record throws Data06.
        if (!request.HasVal() || request.Key <= 0)
            throw ErrorCode.Data02.ToOops();
        var _mod = await _repository.GetByIdAsync(request.Key, cancellationToken).ConfigureAwait(false);
        if (!_mod.HasVal())
            throw ErrorCode.Data06.ToOops();
        // The comparison is ordinal and case-sensitive on the trimmed value. An identical value
        // returns true without a write.
        if (string.Equals(_mod.Usage, request.Value.Trim())) return true;
        _mod.Usage = request.Value.Trim();
        return await _repository.AsUpdateable(_mod)
            .UpdateColumns(it => it.Usage).ExecuteCommandAsync(cancellationToken).ConfigureAwait(false) > 0;
    }


    /// <summary>
    /// 更新申领记录锁定数量
    /// </summary>
    /// <param name="applyId"></param>
    /// <param name="applyNum"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<bool> SetApplyListLockNumAsync(long applyId, decimal applyNum, CancellationToken cancellationToken = default)
    {
        // This looks up the lock row created for this record, matched by OriginId and the
        // Application event type. When no such row exists the method returns true, so a missing
        // lock row does not fail the quantity change.
        var _lockRealRepository = _provider.GetRequiredService<ISqlSugarRepository<LockRealtime>>();
        var _lockModel = await _lockRealRepository.AsQueryable().Where(g => g.OriginId == applyId && g.EventType == EventType.Application).FirstAsync(cancellationToken).ConfigureAwait(false);
        if (!_lockModel.HasVal()) return true;
        // Num is set to the new total quantity rather than the difference; in the 10 to 13
        // example, the lock row becomes 13.
        _lockModel.Num = applyNum;
        return await _lockRealRepository.AsUpdateable(_lockModel)
              .UpdateColumns(it => it.Num).ExecuteCommandAsync(cancellationToken) > 0;
    }

    /// <summary>
    /// 填充库位描述信息
    /// </summary>
    /// <param name="items"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<List<WaitingApplyItemResponse>> FullLocationAsync(List<WaitingApplyItemResponse> items, CancellationToken cancellationToken = default)
    {
        // Only items that have LocationItems are sent, each paired with its record Id so the
        // results can be matched back.
        var _result = await _provider.GetRequiredService<ILocationService>().GetLocationDescAsync(items.Where(g => g.LocationItems.HasVal()).Select(s =>
        new ValueText<long, List<LocationItem>>
        {
            Value = s.Id,
            Text = s.LocationItems
        }).ToList(), cancellationToken);
        // When the location service returns nothing, the items are returned unchanged and keep
        // their previous description values.
        if (!_result.HasVal()) return items;
        // Each result is paired with every item that has the same Id. Results with empty text are
        // skipped, and the description list is stored as a JSON string using the cache serializer
        // settings.
        foreach (var (result, item) in _result.Where(g => g.Text.HasVal()).SelectMany((result) => items.Where((g) => g.Id == result.Value), (result, item) => (result, item)))
        {
            item.RealTimeLocationDescJSONStrWithName = JsonConvert.SerializeObject(result.Text, JsonConstant.CacheSerializerSettings);
        }
        return items;
    }   

    /// <summary>
    /// 具体的申领操作
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<ApplyList> DoApplyAsync(AddApplyRequest request, CancellationToken cancellationToken = default)
    {
        // One summary repository is resolved and shared by AddAsync, SetSummaryAsync and
        // AutoPassBusinessProcessAsync. AddAsync returns the new record together with the stock
        // summary it affected, and a null for either stops the flow.
        var _summaryRepository = _provider.GetRequiredService<ISqlSugarRepository<RealTimeSummary>>();
        var (_model, _newsummary) = await AddAsync(_summaryRepository, request, cancellationToken);
        if (_model == null || _newsummary == null)
        {
            _logger.LogWarning("新增物料申领失败");
            return null;
        }
        // A process-detail entry is inserted for every new record before any type-specific step.
        // Each failure from here on logs a warning with the record Id and returns null, and the
        // steps that completed before it are not undone by this method.
        if (!await InsertApplyProcessAsync(_model, cancellationToken))
        {
            _logger.LogWarning("添加物料审核流程明细失败,申领记录ID={Id}", _model.Id);
            return null;
        }              
        // Only collect-type records reserve stock: the summary is adjusted by the requested
        // quantity first, and then the lock row that the quantity-change path later updates is
        // added.
        if (_model.ApplyType == ApplyType.Collect)
        {
            if (!await SetSummaryAsync(_summaryRepository, _newsummary, request.ApplyNum, cancellationToken))
            {
                _logger.LogWarning("更新物资库存信息失败,申领记录ID={Id}", _model.Id);
                return null;
            }

            if (!await AddLockRealTimeAsync(_model, cancellationToken))
            {
                _logger.LogWarning("添加实时锁定数据失败,申领记录ID={Id}", _model.Id);
                return null;
            }
        }
        // 业务流程：采购入库+直接申领、采购入库不直接申领、采购入库 + 清理掉
        // 采集：审核
        if (request.AutoPass)
        {
            // Auto-pass takes precedence: when AutoPass and AutoStartAudit are both set, only the
            // auto-pass processing runs and no audit record is created.
            if (!await AutoPassBusinessProcessAsync(_summaryRepository, _model, _newsummary, cancellationToken))
            {
                _logger.LogWarning("处理自动审核通过的相关业务数据失败,申领记录ID={Id}", _model.Id);
                return null;
            }
        }
        else if (request.AutoStartAudit)
        {
            // The audit is started for a one-element list that holds just this record.
            if (!await AddNewAuditAsync(new List<ApplyList>(1) { _model }, cancellationToken))
            {
                _logger.LogWarning("创建审核记录数据失败,申领记录ID={Id}", _model.Id);
                return null;
            }
        }
        //回调消息添加
        if (!request.AutoPass && !request.AutoStartAudit)
        {
            // The message is sent only when neither auto-pass nor auto-start audit applies. Its
            // result is not checked, so the record is returned either way.
            var _msg = _provider.GetRequiredService<IMessageService>();
            await _msg.SendMsg4TakeMaterialAsync(_model.Id, cancellationToken).ConfigureAwait(false);
        }
        return _model;
    }
}
