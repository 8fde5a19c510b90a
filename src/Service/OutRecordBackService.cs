/*
 * Records stock returns against earlier outbound records, and exposes paged, list, get, set, sync
 * and delete endpoints for those return rows. A single return first raises the out record's
 * cumulative returned count and inserts a return row. It then passes that row to the real-time
 * detail service and finally passes the value change to the statistics service, in that order,
 * because each step uses the result of the one before. The per-user entry splits one quantity
 * across a user's open apply-out records and runs the single-return path once for each. The paged
 * listing joins out record, material and material type, then asks the location service to render
 * location text.
 */
using System.ComponentModel;
using Mapster;
using Microsoft.AspNetCore.Mvc;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 退库记录服务类
/// </summary>
[Description("退库记录服务类")]
[DisplayName("退库记录服务类")]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
public class OutRecordBackService : BaseService, IOutRecordBackService
{
    /// <summary>
    /// Used to resolve the location, real-time detail, statistics and summary services at call time
    /// instead of through the constructor.
    /// </summary>
    private readonly IServiceProvider _provider;
    private readonly ISqlSugarRepository<OutRecordBack> _repository;
    private readonly ISqlSugarRepository<OutRecord> _outRecordRepository;
    private readonly ILogger _logger;

    public OutRecordBackService(IServiceProvider provider, ISqlSugarRepository<OutRecordBack> repository,
        ILogger<OutRecordBackService> logger, ISqlSugarRepository<OutRecord> outRecordRepository) : base(provider)
    {
        _provider = provider;
        _repository = repository;
        _outRecordRepository = outRecordRepository;
        _logger = logger;
    }

    /// <summary>
    /// 新增退库
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("新增退库")]
    [ApiDescriptionSettings(Name = "addBack")]
    [HttpPost]
    [UnitOfWork]
    public async Task<bool> AddBackAsync(OutRecordBackAddRequest request, CancellationToken cancellationToken = default)
    {
        // A target out record and a positive quantity are both required; zero or negative values
        // are rejected before any database work.
        if (request.OutRecordId <= 0 || request.Num <= 0)
            throw Oops.Oh(ErrorCode.SYSTEM_PARAM_NOT_VALID);

        var _po = await AddAsync(request, cancellationToken);
        // A null in either tuple slot means the out record update or the return row insert wrote
        // nothing.
        if (_po is { Item1: null } or { Item2: null })
        {
            _logger.LogWarning("新增退库信息失败");
            throw Oops.Oh("新增退库信息失败");
        }

        // Passes the new row, which carries its Id from the insert, and the out record's material
        // id, so stock detail is adjusted only after the return row exists.
        if (!await AddDetailAsync(_po.Item1, _po.Item2.MaterialNameListId, cancellationToken))
        {
            _logger.LogWarning("根据退库记录更新库存明细失败");
            throw Oops.Oh("根据退库记录更新库存明细失败");
        }

        // A failure here is only logged. The return row and stock detail already written are kept,
        // and the method still reports success.
        if (!await SetRealTimeStatAsync(_po.Item2, cancellationToken))
        {
            _logger.LogWarning("修正退库统计信息失败");
        }

        return true;
    }

    /// <summary>
    /// 根据申领人员进行退库（请确认使用）
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("根据申领人员进行退库操作")]
    [ApiDescriptionSettings(Name = "AddBackByApplyUser")]
    [HttpPost]
    [UnitOfWork]
    public async Task<bool> AddBackByApplyUserAsync(OutRecordBackByApplyUserAddRequest request,
        CancellationToken cancellationToken = default)
    {
        // Same checks as AddBackAsync, but keyed by the taking user instead of a single out
        // record.
        if (request.ApplyUserId <= 0 || request.Num <= 0)
            throw Oops.Oh(ErrorCode.SYSTEM_PARAM_NOT_VALID);

        // 1. 查找申领人员领到的出库记录，按物料ID过滤且未退库完的记录
        var applyUserId = request.ApplyUserId.ToString();
        // Candidates are only apply-out records taken by this user for this material that still
        // have unreturned quantity. They are ordered newest first, so the most recent issues
        // absorb the return before older ones.
        var outRecords = await _outRecordRepository.AsQueryable()
            .Where(it => (int)it.Type == (int)OutboundType.ApplyOut
                         && it.TakeUserId == applyUserId
                         && it.MaterialNameListId == request.MaterialNameListId
                         && it.Num > it.TotalBackNum)
            .OrderByDescending(it => it.CreateTime)
            .ToListAsync(cancellationToken);

        // With no open record the request fails outright instead of returning a partial result.
        if (!outRecords.Any())
            throw Oops.Oh(string.Format(L.Get("Record_Does_Not_Exist", "{0}记录不存在"), "出库"));

        // 2. 计算需要退库的总数量
        var remainingBackNum = request.Num;
        // Location quantities are consumed in order across the split returns. The last entry takes
        // whatever is left of each part.
        var locItems = !request.LocationDesc.HasVal()
            ? []
            : JsonSerializer.Deserialize<List<SimpleLocationItem>>(request.LocationDesc,
                JsonConstant.CacheSerializerOptions);

        // Defaults to an empty JSON array, which is also what each record gets when the request
        // carries no location items.
        var backLocationDesc = "[]";
        // 3. 依次退库每条出库记录
        foreach (var outRecord in outRecords)
        {
            if (remainingBackNum <= 0)
                break;

            // Example: an out record of 10 with 7 already returned can take 3. If 5 remain to
            // return, backNum is 3, and 2 carry on to the next record.
            var canBackNum = outRecord.Num - outRecord.TotalBackNum;
            var backNum = Math.Min(canBackNum, remainingBackNum);

            if (locItems.HasVal())
            {
                var partItems = new List<SimpleLocationItem>();
                var partLeft = backNum;
                // Walks the shared location list and subtracts what it takes from locItems, so a
                // later out record starts where this one stopped. Example: locations [A:3, B:5]
                // and records able to take 4 then 2. The first record gets A:3 and B:1; the second
                // skips A, now 0, and gets B:2.
                for (var i = 0; i < locItems.Count && partLeft > 0; i++)
                {
                    // Copies the item so that setting part.Num does not change the shared entry
                    // before its own subtraction below.
                    var part = locItems[i].Adapt<SimpleLocationItem>();
                    // An entry that is not the last gives the smaller of its own remaining amount
                    // and partLeft.
                    part.Num = i == locItems.Count - 1 || locItems[i].Num > partLeft ? partLeft : locItems[i].Num;
                    // Entries already used up give 0 and are skipped, which keeps them out of the
                    // serialized part.
                    if (part.Num <= 0)
                        continue;
                    locItems[i].Num -= part.Num;
                    partLeft -= part.Num;
                    partItems.Add(part);
                }
                // Each out record gets only the slice of locations that matches its own quantity,
                // serialized back to JSON.
                backLocationDesc = JsonSerializer.Serialize(partItems, JsonConstant.CacheSerializerOptions);
            }
            else
            {
                backLocationDesc = "[]";
            }

            // Each slice becomes an ordinary single-record return, so all validation, totals and
            // stock updates of AddBackAsync apply per out record.
            var backAddRequest = new OutRecordBackAddRequest
            {
                OutRecordId = outRecord.Id,
                Num = backNum,
                LocationDesc = backLocationDesc,
                Remark = $"根据申领人员退库: {request.ApplyUserId}, 物料ID: {request.MaterialNameListId}"
            };

            // When there is a current user, the return is attributed to them; otherwise the back
            // user fields are left unset.
            if (User != null)
            {
                backAddRequest.BackUserId = User.UserId.ToString();
                backAddRequest.BackUserName = User.RealName;
            }

            // Any exception thrown inside AddBackAsync propagates and stops the loop.
            var backResult = await AddBackAsync(backAddRequest, cancellationToken);
            if (!backResult)
            {
                _logger.LogWarning($"为出库记录 {outRecord.Id} 执行退库操作失败");
                throw Oops.Oh($"为出库记录 {outRecord.Id} 执行退库操作失败");
            }

            remainingBackNum -= backNum;
        }

        // If the user's open records together hold less than the requested quantity, this throws
        // after the loop, even though earlier slices were already passed to AddBackAsync.
        if (remainingBackNum > 0)
            throw Oops.Oh($"退库失败，可退库数量不足。还需退库数量: {remainingBackNum}");

        _logger.LogInformation($"根据申领人员退库操作成功，总计退库数量: {request.Num}");
        return true;
    }

    /// <summary>
    /// 分页获取退库流水
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("分页获取退库流水")]
    [ApiDescriptionSettings(Name = "Page")]
    [HttpPost]
    public async Task<IPagedList<OutBackListVoResponse>> GetPagedListAsync(OutRecordBackPageRequest request,
        CancellationToken cancellationToken = default)
    {
        // Filled by ToPageListAsync with the total row count across all pages.
        RefAsync<int> _total = 0;

        // Inner joins drop return rows whose out record, material or material type is missing. The
        // month filter compares the yyyyMM text of the creation time with that of Month, so it
        // matches every row created in that calendar month.
        List<OutBackListVoResponse> _items = await _repository.AsQueryable()
            .InnerJoin<OutRecord>((b, o) => o.Id == b.OutRecordId)
            .InnerJoin<MaterialNameList>((b, o, m) => m.Id == o.MaterialNameListId)
            .InnerJoin<MaterialType>((b, o, m, t) => t.Id == m.MaterialTypeId)
            .WhereIF(request.Month.HasValue, b => b.CreateTime.ToString("yyyyMM") == request.Month.Value.ToString("yyyyMM"))
            .WhereIF(!request.MCode.IsEmpty(), (b, o, m) => SqlFunc.Contains(m.Code, request.MCode.Trim()))
            .WhereIF(!request.MName.IsEmpty(), (b, o, m) => SqlFunc.Contains(m.Name, request.MName.Trim()))
            .WhereIF(!request.MSize.IsEmpty(), (b, o, m) => SqlFunc.Contains(m.MSize, request.MSize.Trim()))
            .OrderByDescending(b => b.Id)
            .Select((b, o, m, t) => new OutBackListVoResponse
            {
                Id = b.Id,
                OutRecordId = o.Id,
                MCode = m.Code,
                MName = m.Name,
                MSize = m.MSize,
                UnitName = m.UnitName,
                MTypeName = t.Name,
                OutTo = o.OutTo,
                OutTime = o.OutTime,
                OutNum = o.Num,
                OutAfterNum = o.AfterNum,
                OutLocationDesc = o.LocationDesc,
                TakeUserName = o.TakeUserName,
                UseBy = o.UseBy,
                CreateTime = b.CreateTime,
                Num = b.Num,
                AfterNum = b.AfterNum,
                LocationDesc = b.LocationDesc,
                BackUserName = b.BackUserName,
                Remark = b.Remark
            })
            .ToPageListAsync(request.Page, request.Size, _total, cancellationToken).ConfigureAwait(false);

        // Rendering locations needs a call to the location service, so it is skipped when no row
        // on the page has either list.
        if (_items.Any(g => g.LocationItems.HasVal() || g.OutLocationItems.HasVal()))
        {
            await FullLocationAsync(_items, cancellationToken);
        }

        return new PagedList<OutBackListVoResponse>
        {
            Items = _items,
            Page = request.Page,
            PageSize = request.Size,
            Total = _total
        };
    }

    /// <summary>
    /// Fills LocationShowTxt and OutLocationShowTxt in place for the rows of a page. Each list is
    /// sent to the location service keyed by the row's Id, and results are matched back to rows by
    /// that Id. Each location is shown as Name(Num) joined by semicolons, for example
    /// "A1(3);B2(2)". An entry named "unknown" shows its Id in the brackets instead of the
    /// quantity.
    /// </summary>
    private async Task FullLocationAsync(List<OutBackListVoResponse?> items,
        CancellationToken cancellationToken = default)
    {
        var _service = _provider.GetRequiredService<ILocationService>();
        if (items.Any(g => g.LocationItems.HasVal()))
        {
            var results = await _service
                .GetLocationDescAsync(items.Where(g => g.LocationItems.HasVal()).Select(s => new ValueText<long, List<LocationItem>>
                {
                    Value = s.Id,
                    Text = s.LocationItems
                }).ToList(), cancellationToken);

            // An empty or missing result leaves LocationShowTxt unset and moves on to the out
            // locations.
            if (results.HasVal())
            {
                // Pairs each non-empty result with every row that has the same Id.
                foreach (var (result, item) in results.Where(g => g.Text.HasVal()).SelectMany(result => items.Where(g => g.Id == result.Value), (result, item) => (result, item)))
                {
                    var locations = result.Text;
                    item.LocationShowTxt = string.Join(";",
                        locations!.Select(s => $"{s.Name}({("unknown".Equals(s.Name) ? s.Id : s.Num)})"));
                }
            }
        }

        // The out-side locations are resolved in a second, separate call, using the same key and
        // the same format.
        if (!items.Any(g => g.OutLocationItems.HasVal()))
            return;

        var results2 = await _service
            .GetLocationDescAsync(items.Where(g => g.OutLocationItems.HasVal()).Select(s => new ValueText<long, List<LocationItem>>
            {
                Value = s.Id,
                Text = s.OutLocationItems
            }).ToList(), cancellationToken);

        if (!results2.HasVal())
            return;

        foreach (var (result, item) in results2.Where(g => g.Text.HasVal()).SelectMany(result => items.Where(g => g.Id == result.Value), (result, item) => (result, item)))
        {
            var locations = result.Text;
            item.OutLocationShowTxt = string.Join(";",
                locations!.Select(s => $"{s.Name}({("unknown".Equals(s.Name) ? s.Id : s.Num)})"));
        }
    }

    /// <summary>
    /// 领用出库退库
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<(OutRecordBack? Item1, SetRealTimeMaterialDetailRequest? Item2)> AddAsync(
        OutRecordBackAddRequest request,
        CancellationToken cancellationToken = default)
    {
        // The out record must exist before anything is written.
        var _outRecord = await _outRecordRepository.GetByIdAsync(request.OutRecordId).ConfigureAwait(false);
        if (!_outRecord.HasVal())
            throw Oops.Oh(string.Format(L.Get("Record_Does_Not_Exist", "{0}记录不存在"), "出库"));

        // Rejects a single return larger than the original outbound quantity; the cumulative check
        // below also covers repeated returns.
        if (request.Num > _outRecord.Num)
            throw Oops.Oh(L.Get("OutRecord_FailNum", "退库数量不能大于出库数量"));

        // Example: out Num 10, TotalBackNum 8 and a request of 3. The total becomes 11 and the
        // check throws, so the update below never runs.
        _outRecord.TotalBackNum += request.Num;
        if (_outRecord.TotalBackNum > _outRecord.Num)
            throw Oops.Oh(L.Get("OutRecord_Fail", "退库失败，累计退库数量不能大于出库数量"));

        // Only the TotalBackNum column is written, so the out record's other fields keep their
        // stored values.
        var result = await _outRecordRepository.AsUpdateable(_outRecord).UpdateColumns(it => it.TotalBackNum)
            .ExecuteCommandAsync(cancellationToken).ConfigureAwait(false);
        // No affected row yields (null, null), which AddBackAsync turns into an exception.
        if (result <= 0)
        {
            return (null, null);
        }

        // The material's running stock summary supplies both the current quantity and the unit
        // price.
        var _summary = await _provider.GetRequiredService<ISqlSugarRepository<RealTimeSummary>>().AsQueryable()
            .Where(g => g.MaterialNameListId == _outRecord.MaterialNameListId)
            .FirstAsync(cancellationToken).ConfigureAwait(false);

        var _model = request.Adapt<OutRecordBack>();
        // AfterNum records stock after this return; for example, a summary Num of 20 plus a return
        // of 5 gives 25.
        _model.AfterNum = _summary.Num + request.Num;
        _model.CreateTime = DateTime.Now;
        var r1 = await _repository.InsertAsync(_model, cancellationToken).ConfigureAwait(false);
        // Value of the return for the statistics: quantity times unit price. A negative price
        // counts as 0, and a missing price gives 0. Example: 4 × 2.5 = 10.
        var price = _summary.PerPrice.HasValue ? _model.Num * Math.Max(_summary.PerPrice.Value, 0) : 0;
        return r1
            ? (_model, new SetRealTimeMaterialDetailRequest
            {
                MaterialNameListId = _outRecord.MaterialNameListId,
                TotalValue = price
            })
            : (null, null);
    }

    /// <summary>
    /// Builds a detail request with the return row's Id and quantity and a price of 0. Its
    /// locations are parsed from LocationDesc with Newtonsoft.Json, and a blank LocationDesc
    /// becomes an empty list.
    /// </summary>
    private async Task<bool> AddDetailAsync(OutRecordBack model, long materialId,
        CancellationToken cancellationToken = default)
    {
        return await _provider.GetRequiredService<IRealTimeDetailService>().AddDetailByOutRecordBackAsync(
            new AddRealTimeDetailRequest
            {
                Id = model.Id,
                MaterialNameListId = materialId,
                Price = 0,
                Num = model.Num,
                LocationItems = string.IsNullOrWhiteSpace(model.LocationDesc)
                    ? []
                    : JsonConvert.DeserializeObject<List<LocationItem>>(model.LocationDesc,
                        JsonConstant.CacheSerializerSettings)!
            }, cancellationToken);
    }

    /// <summary>
    /// Wraps one material's value change into a statistics request tagged as an out-back event.
    /// </summary>
    private async Task<bool> SetRealTimeStatAsync(SetRealTimeMaterialDetailRequest request,
        CancellationToken cancellationToken = default)
    {
        return await _provider.GetRequiredService<IRealValueTimeStatService>().SetMaterialRealTimeStatAsync(
                new SetRealTimeMaterialStatRequest
                {
                    EventType = SummaryDetailEventType.OutBack,
                    MaterialDetailItmes = [request]
                },
                cancellationToken);
    }

    #region 基本增删改查

    /// <summary>
    /// 获取退库记录分页列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取退库记录分页列表")]
    [NonAction]
    public virtual async Task<IPagedList<OutRecordBackItemResponse>> PageAsync(PageOutRecordBackRequest request,
        CancellationToken cancellationToken = default)
    {
        // Ordering comes from the request; mapping and paging come from the helper.
        return await _repository.AsQueryable()
            .OrderBuilder(request)
            .ToPagedListAsync<OutRecordBack, OutRecordBackItemResponse>(request, cancellationToken);
    }

    /// <summary>
    /// 获取退库记录列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取退库记录列表")]
    [ApiDescriptionSettings(Name = "list")]
    [HttpPost]
    public virtual async Task<IEnumerable<OutRecordBackItemResponse>> GetListAsync(ListOutRecordBackRequest request,
        CancellationToken cancellationToken = default)
    {
        // Every return row is projected to the item response; no filter from the request is
        // applied.
        return await _repository.AsQueryable()
            .Select<OutRecordBackItemResponse>()
            .ToListAsync(cancellationToken);
    }

    /// <summary>
    /// 获取单条退库记录对象实例
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取单条退库记录对象实例")]
    [ApiDescriptionSettings(Name = "Get")]
    [HttpGet]
    public virtual Task<OutRecordBackResponse> GetAsync([FromQuery] KeyOutRecordBackRequest request,
        CancellationToken cancellationToken = default)
    {
        if (request is null)
        {
            throw Oops.Oh(ErrorCode.SYSTEM_PARAM_NOT_VALID);
        }

        // Looks up by Id and projects the row to the response.
        return _repository.AsQueryable().Where(x => x.Id == request.Id)
            .Select<OutRecordBackResponse>()
            .FirstAsync(cancellationToken);
    }

    /// <summary>
    /// 设置退库记录
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("设置退库记录")]
    [ApiDescriptionSettings(Name = "Set")]
    [HttpPost]
    public virtual async Task<bool> SetAsync(SetOutRecordBackRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null)
        {
            throw Oops.Oh(ErrorCode.SYSTEM_PARAM_NOT_VALID);
        }

        var _result = false;
        // An Id above 0 counts as an update only if that row exists; an unknown Id falls through
        // to insert.
        var _isUpdate = request.Id > 0;
        if (_isUpdate)
        {
            _isUpdate = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        }
        if (_isUpdate)
        {
            _result = await UpdateAsync(request, cancellationToken);
        }
        else
        {
            // This insert uses the plain AddAsync overload. It stores the row as given and does
            // not touch the out record's TotalBackNum or any stock or statistics.
            _result = (await AddAsync(request, cancellationToken)).Item1;
        }
        return _result;
    }

    /// <summary>
    /// Applies a replicated insert, update or delete and publishes the outcome to the message
    /// center. Returns true only when the outcome is Success and a ResultEventId is present, so a
    /// successful change without ResultEventId still returns false.
    /// </summary>
    [NonAction]
    [DisplayName("同步退库记录")]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetOutRecordBackRequest> request,
        CancellationToken cancellationToken = default)
    {
        // Starts as Fail, so a delete without a BusinessId, or an upsert without Data, ends as a
        // failure.
        var _result = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);

        if (request.IsDeleted && request.BusinessId > 0)
        {
            // A row that is already gone locally counts as deleted, so a redelivered delete succeeds.
            var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
            // DeleteAsync throws on a missing row, which is why existence is checked first.
            _result = !exists || await DeleteAsync(new KeyOutRecordBackRequest
            {
                Id = request.BusinessId
            }, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        else if (!request.IsDeleted && request.Data.HasVal())
        {
            if (request.BusinessId > 0)
            {
                // When BusinessId is set, it names the local row and overrides any Id in the
                // payload.
                request.Data!.Id = request.BusinessId;
            }

            var _isUpdate = request.Data.Id > 0;
            if (_isUpdate)
            {
                _isUpdate = await _repository.IsAnyAsync(x => x.Id == request.Data!.Id, cancellationToken);
            }
            if (_isUpdate)
            {
                // Keeps BusinessId equal to the updated row's Id for the published result.
                request.BusinessId = request.Data!.Id;
                _result = await UpdateAsync(request.Data, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                var _rp = await AddAsync(request.Data, cancellationToken);
                if (_rp.Item1)
                {
                    // After an insert, BusinessId carries the newly generated Id back in the
                    // published result.
                    request.BusinessId = _rp.Item2;
                }
                _result = _rp.Item1 ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
        }

        if (_result != null! && (_result!).SyncStatus == SyncStatus.Success && !string.IsNullOrWhiteSpace(request.ResultEventId))
        {
            await MessageCenter.PublishSyncResultAsync(request.ResultEventId!, _result, cancellationToken);
            return true;
        }

        return false;
    }

    /// <summary>
    /// 删除退库记录
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("删除退库记录")]
    [ApiDescriptionSettings(Name = "Delete")]
    [HttpDelete]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyOutRecordBackRequest request,
        CancellationToken cancellationToken = default)
    {
        if (request is null)
        {
            throw Oops.Oh(ErrorCode.SYSTEM_PARAM_NOT_VALID);
        }

        // A missing row raises DATA_NOT_VALID instead of returning false.
        if (!await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken))
        {
            throw Oops.Oh(ErrorCode.DATA_NOT_VALID);
        }

        return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
    }

    /// <summary>
    /// Maps the request to an entity and inserts it, taking the database-generated Id. Returns
    /// (true, newId) on success, otherwise (false, 0).
    /// </summary>
    private async Task<(bool, long)> AddAsync(SetOutRecordBackRequest request,
        CancellationToken cancellationToken = default)
    {
        if (request is null)
        {
            throw Oops.Oh(ErrorCode.SYSTEM_PARAM_NOT_VALID);
        }

        var entity = request.Adapt<OutRecordBack>();
        var _result = false;
        if (entity.HasVal())
        {
            entity.Id = await _repository.InsertReturnBigIdentityAsync(entity, cancellationToken);
            _result = entity.Id > 0;
        }

        return (_result, _result ? entity.Id : 0);
    }

    /// <summary>
    /// Maps the request to an entity and updates the row with its Id. IgnoreColumns(true, …) leaves
    /// out properties that are null, so a partial request does not clear stored values. Returns
    /// true when at least one row changed.
    /// </summary>
    private async Task<bool> UpdateAsync(SetOutRecordBackRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null)
        {
            throw Oops.Oh(ErrorCode.SYSTEM_PARAM_NOT_VALID);
        }

        var entity = request.Adapt<OutRecordBack>();
        var _result = false;
        if (entity.HasVal())
        {
            _result = await _repository.AsUpdateable(entity)
                .IgnoreColumns(true, false, false)
                .ExecuteCommandAsync(cancellationToken) > 0;
        }

        return _result;
    }

    #endregion

}
