/*
 * Serves the damage-record lifecycle over HTTP and the value reports built on it. Adding a record
 * checks for pending records and available stock, inserts a confirmed record, writes a stock
 * detail entry and updates value statistics. Verifying confirms a pending record, stores its
 * photo, removes its lock row and subtracts its quantity from the summary. Repealing marks a
 * record revoked, writes a reverse detail entry and removes the lock row. Endpoints marked
 * UnitOfWork report failures after their first write by throwing, not by returning false. The
 * query methods join records to material, type and summary data, and the paged list fills in
 * location text.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using SqlSugar;
using RenneVik.Attributes;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Warehouse.Abstraction;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 废旧物资流水服务类
/// </summary>
public partial class DamageRecordService : BaseService, IDamageRecordService
{
    /// <summary>
    /// Steps run in a fixed order: validate the input, refuse while a pending record exists, load
    /// the summary, check stock, insert, price the disposal, write the detail, then update
    /// statistics. Each check happens before any write.
    /// </summary>
    [DisplayName("新增废旧废旧物资")]
    [ApiDescriptionSettings(Name = "addDamageRecord")]
    [HttpPost]
    [UnitOfWork]
    public async Task<bool> AddDamageRecordAsync(DamageRecordAddRequest request, CancellationToken cancellationToken = default)
    {
        // Rejects a missing or non-positive material id, or a zero or negative quantity, before
        // any database access.
        if (request.MaterialNameListId <= 0 || request.Num <= 0)
        {
            throw Oops.Oh(ErrorCode.D1000);
        }

        // 判断是否有待审核单据
        if (await _repository.IsAnyAsync(g => g.MaterialNameListId == request.MaterialNameListId && g.State == DamageRecordState.ToBeConfirmed, cancellationToken).ConfigureAwait(false))
        {
            // A to-be-confirmed record for the same material blocks new disposals until it is
            // verified or repealed.
            throw Oops.Oh(L.Get("DamageRecordServiceImpl_Confirmed", "当前物资存在待确认记录，需要先处理才能进行废旧处理"));
        }

        // 查询实时库存
        var _summary = await _provider.GetRequiredService<ISqlSugarRepository<RealTimeSummary>>()
            .AsQueryable()
            .Where(g => g.MaterialNameListId == request.MaterialNameListId)
            .FirstAsync(cancellationToken).ConfigureAwait(false);

        // 判断是否有可用库存
        if (!_summary.HasVal() || _summary.AvailableNum < request.Num)
        {
            // Throws when the material has no summary row, and also when the request exceeds
            // AvailableNum, so stock held by locks cannot be disposed of: AvailableNum 5 with a
            // request of 6 throws.
            throw Oops.Oh(L.Get("DamageRecordServiceImpl_NotEnough", "当前物资实时库存不足，无法进行废旧处理"));
        }

        // 构建实体
        var _model = await CreateAsync(request, _summary, cancellationToken);
        // Nothing else has been written at this point, so returning false leaves no partial
        // changes.
        if (_model == null)
        {
            _logger.LogWarning("新增废旧废旧物资失败");
            return false;
        }

        // Cost is quantity times unit price, with both floored at zero, and zero when no unit
        // price is set: Num 3 at PerPrice 2.5 gives 7.5, while a PerPrice of -1 gives 0.
        var _totalCost = _summary.PerPrice.HasValue ? (Math.Max(_model.Num, 0) * Math.Max(_summary.PerPrice.Value, 0)) : 0;

        // 添加明细
        if (!await AddDetailAsync(_model, _totalCost, cancellationToken))
        {
            // Throwing here lets the unit of work roll back the record inserted above.
            _logger.LogWarning("根据废旧记录更新库存明细失败");
            throw Oops.Oh("根据废旧记录更新库存明细失败");
        }

        // 修正统计
        if (!await SetRealTimeStatAsync(_model.MaterialNameListId, _totalCost, cancellationToken))
        {
            // 修正信息
            _logger.LogWarning("修正废旧统计信息失败");
        }

        // A failed statistics update is only logged, so the record and detail entry are kept and
        // the call still reports success.
        return true;
    }

    /// <summary>
    /// 获取废旧价值明细
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取废旧价值明细"), ApiDescriptionSettings(Name = "DetailItems"), HttpPost, NonAction]
    public async Task<IPagedList<InventoryValueDetailResponse>> GetDetailItemsAsync(InventoryValueDetailRequest request, CancellationToken cancellationToken = default)
    {
        // RefAsync lets the paging call write the total row count back into this variable.
        RefAsync<int> _total = 0;
        // The inner joins drop records whose material, material type or summary row is missing,
        // and only confirmed records are counted. The month filter compares yyyyMM strings.
        // TotalValue uses the summary's unit price at query time, not a price stored with the
        // record.
        var _items = await _repository.AsQueryable()
            .InnerJoin<MaterialNameList>((r, m) => m.Id == r.MaterialNameListId)
            .InnerJoin<MaterialType>((r, m, t) => t.Id == m.MaterialTypeId)
            .InnerJoin<RealTimeSummary>((r, m, t, rs) => rs.MaterialNameListId == r.MaterialNameListId)
            .Where(r => r.State == DamageRecordState.Confirmined)
            .WhereIF(request.MaterialTypeId > 0, (r, m) => m.MaterialTypeId == request.MaterialTypeId)
            .WhereIF(request.FilterMonth.HasValue, (r) => r.CreateTime.ToString("yyyyMM") == request.FilterMonth!.Value.ToString("yyyyMM"))
            .WhereIF(!request.KeyWord.IsEmpty(), (r, m) => SqlFunc.Contains(m.Name, request.KeyWord!))
            .Select((r, m, t, rs) => new InventoryValueDetailResponse()
            {
                Id = r.Id,
                Name = m.Name,
                MaterialType = t.Name,
                Time = r.CreateTime,
                Num = r.Num,
                Unit = m.UnitName,
                TotalValue = r.Num * rs.PerPrice!.Value,
            })
            .OrderBuilder(request)
            .ToPageListAsync(request.Page, request.Size, _total, cancellationToken);

        // Page and size echo the request; Total is the count filled in by the paging call.
        return new PagedList<InventoryValueDetailResponse>()
        {
            Items = _items,
            Page = request.Page,
            PageSize = request.Size,
            Total = _total,
        };
    }

    /// <summary>
    /// 导出废旧价值明细
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("导出废旧价值明细"), ApiDescriptionSettings(Name = "ExportDetailItems"), HttpPost, NonAction]
    public async Task<Microsoft.AspNetCore.Mvc.FileResult> ExportDetailItemsAsync(InventoryValueDetailRequest request, CancellationToken cancellationToken = default)
    {
        // Uses the same joins, filters and projection as GetDetailItemsAsync but without paging,
        // so the whole filtered set goes into the file. Changes to one query should be mirrored in
        // the other.
        var _items = await _repository.AsQueryable()
            .InnerJoin<MaterialNameList>((r, m) => m.Id == r.MaterialNameListId)
            .InnerJoin<MaterialType>((r, m, t) => t.Id == m.MaterialTypeId)
            .InnerJoin<RealTimeSummary>((r, m, t, rs) => rs.MaterialNameListId == r.MaterialNameListId)
            .Where(r => r.State == DamageRecordState.Confirmined)
            .WhereIF(request.MaterialTypeId > 0, (r, m) => m.MaterialTypeId == request.MaterialTypeId)
            .WhereIF(request.FilterMonth.HasValue, (r) => r.CreateTime.ToString("yyyyMM") == request.FilterMonth!.Value.ToString("yyyyMM"))
            .WhereIF(!request.KeyWord.IsEmpty(), (r, m) => SqlFunc.Contains(m.Name, request.KeyWord!))
            .Select((r, m, t, rs) => new InventoryValueDetailResponse()
            {
                Id = r.Id,
                Name = m.Name,
                MaterialType = t.Name,
                Time = r.CreateTime,
                Num = r.Num,
                Unit = m.UnitName,
                TotalValue = r.Num * rs.PerPrice!.Value,
            })
            .OrderBuilder(request)
            .ToListAsync(cancellationToken);

        return Excel(_items);
    }

    /// <summary>
    /// 分页获取废旧流水
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("分页获取废旧流水"), ApiDescriptionSettings(Name = "Page"), HttpPost]
    public async Task<IPagedList<DamageRecordVoResponse>> GetPagedListAsync(DamageRecordQueryRequest request, CancellationToken cancellationToken = default)
    {
        // Lists pending and confirmed records, leaving out revoked ones, with optional month and
        // material-code substring filters.
        RefAsync<int> _total = 0;
        var _queryable = _repository.AsQueryable()
            .InnerJoin<MaterialNameList>((d, m) => m.Id == d.MaterialNameListId)
            .InnerJoin<MaterialType>((d, m, t) => t.Id == m.MaterialTypeId)
            .Where(d => d.State == DamageRecordState.ToBeConfirmed || d.State == DamageRecordState.Confirmined)
            .WhereIF(request.CreateTime.HasValue, d => d.CreateTime.ToString("yyyyMM") == request.CreateTime.Value.ToString("yyyyMM"))
            .WhereIF(!request.MCode.IsEmpty(), (d, m) => SqlFunc.Contains(m.Code, request.MCode!));

        // Combines the requested locations with OR, starting from a false predicate. If every id
        // is zero or negative, nothing is ORed in and the page comes back empty.
        if (request.LocationIds.HasVal())
        {
            Expression<Func<DamageRecord, bool>> orExpression = PredicateBuilder.False<DamageRecord>();
            foreach (var item in request.LocationIds.Where(g => g > 0))
            {
                // Matches the raw LocationDesc text against a LIKE-style pattern for the id key
                // followed by this number and a comma, so id 1 does not match a stored 12.
                orExpression = orExpression.Or(s => SqlFunc.Contains(s.LocationDesc!, $"%\\\"id\\\":{item},%"));
            }
            _queryable = _queryable.Where(orExpression);
        }

        // Newest records come first, ordered by descending Id.
        var _items = await _queryable.OrderByDescending(d => d.Id)
        .Select((d, m, t) => new DamageRecordVoResponse()
        {
            Id = d.Id,
            State = d.State,
            MCode = m.Code,
            MName = m.Name,
            MSize = m.MSize,
            UnitName = m.UnitName,
            BeforeNum = d.BeforeNum,
            Num = d.Num,
            AfterNum = d.AfterNum,
            LocationDesc = d.LocationDesc,
            Remark = d.Remark,
            CreateTime = d.CreateTime,
            MTypeName = t.Name,
            Attachment = d.Attachment,
        })
        .ToPageListAsync(request.Page, request.Size, _total, cancellationToken).ConfigureAwait(false);

        // 判断是否有库位
        if (_items.Any(g => g.LocationItems.HasVal()))
        {
            // The location lookup runs only when at least one row on the page has location items,
            // which saves the service call otherwise.
            await FullLocationAsync(_items, cancellationToken);
        }

        return new PagedList<DamageRecordVoResponse>()
        {
            Items = _items,
            Page = request.Page,
            PageSize = request.Size,
            Total = _total,
        };
    }

    /// <summary>
    /// Confirms a pending record: stores the photo URL, removes its lock row, and takes its
    /// quantity off both the on-hand and locked counts in the summary.
    /// </summary>
    [DisplayName("确认废旧废旧物资")]
    [ApiDescriptionSettings(Name = "verifyDamageRecord")]
    [HttpPost]
    [UnitOfWork]
    public async Task<bool> VerifyDamageRecordAsync(MaterialListUpdatePhotoRequest request, CancellationToken cancellationToken = default)
    {
        if (!request.HasVal() || request.Id <= 0)
        {
            throw Oops.Oh(ErrorCode.D1000);
        }

        var _model = await _repository.GetByIdAsync(request.Id, cancellationToken).ConfigureAwait(false);
        if (!_model.HasVal())
        {
            throw Oops.Oh(ErrorCode.S5004);
        }

        // An already confirmed record returns true without touching stock, so a repeated call does
        // not deduct twice.
        if (_model.State == DamageRecordState.Confirmined)
        {
            // 已确认
            return true;
        }

        // A revoked record cannot be confirmed; its lock and stock were already handled by the
        // repeal.
        if (_model.State == DamageRecordState.HasBeenRevoked)
        {
            throw Oops.Oh(L.Get("Damage_Record_Revoke", "废旧物料已撤销！"));
        }

        _model.State = DamageRecordState.Confirmined;
        _model.Attachment = request.PhotoUrl;

        // Writes only State and Attachment. If no row is updated, false is returned before any
        // lock or summary change. The lock-removal result below is not checked.
        if (await _repository.AsUpdateable(_model).UpdateColumns(it => new { it.State, it.Attachment }).ExecuteCommandAsync(cancellationToken).ConfigureAwait(false) <= 0)
        {
            return false;
        }

        // 删掉待审核的记录
        await UnlockDamageRecordByOriginId(_model.Id, cancellationToken).ConfigureAwait(false);

        // 更新实时统计
        if (!await SetRealTimeSummaryAsync(_model.MaterialNameListId, _model.Num, cancellationToken).ConfigureAwait(false))
        {
            // Throwing here lets the unit of work undo the state change and lock removal made
            // above.
            throw Oops.Oh("修正实时库存失败");
        }
        return true;
    }

    /// <summary>
    /// Revokes a record in any other state, including confirmed. It records a zero-price reverse
    /// detail entry and returns the result of removing the record's lock row.
    /// </summary>
    [DisplayName("撤销废旧物资")]
    [ApiDescriptionSettings(Name = "repealDamageRecord")]
    [HttpPost]
    [UnitOfWork]
    public async Task<bool> RepealDamageRecordAsync(KeyDamageRecordRequest request, CancellationToken cancellationToken = default)
    {
        if (!request.HasVal() || request.Id <= 0)
        {
            throw Oops.Oh(ErrorCode.D1000);
        }

        var _p = await _repository.GetByIdAsync(request.Id, cancellationToken).ConfigureAwait(false);
        if (!_p.HasVal())
        {
            throw Oops.Oh(ErrorCode.S5004);
        }

        // Repeating a repeal is harmless: an already revoked record returns true and nothing is
        // written again.
        if (_p.State == DamageRecordState.HasBeenRevoked)
        {
            return true;
        }

        // 标记已撤销
        _p.State = DamageRecordState.HasBeenRevoked;
        // Writes only the State column; no updated row means false, with nothing else changed.
        if (await _repository.AsUpdateable(_p).UpdateColumns(it => it.State).ExecuteCommandAsync(cancellationToken).ConfigureAwait(false) <= 0)
        {
            return false;
        }

        // 添加反向的废旧入库流水
        if (!await AddDetailAsync(_p, cancellationToken))
        {
            // Throws so the unit of work also undoes the revoked state set above.
            throw Oops.Oh("添加反向的废旧入库流水失败");
        }

        // 删除待审核的锁定记录
        return await UnlockDamageRecordByOriginId(_p.Id, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// This two-parameter overload, unlike the three-parameter one used when adding, calls the
    /// cancel variant of the detail service and always sends a price of zero.
    /// </summary>
    private Task<bool> AddDetailAsync(DamageRecord record, CancellationToken cancellationToken = default) => _provider.GetRequiredService<IRealTimeDetailService>().AddDetailByCancelDamageRecordAsync(new AddRealTimeDetailRequest()
    {
        Id = record.Id,
        MaterialNameListId = record.MaterialNameListId,
        Price = 0,
        Num = record.Num,
        LocationItems = string.IsNullOrWhiteSpace(record.LocationDesc) ? [] : JsonConvert.DeserializeObject<List<Warehouse.LocationItem>>(record.LocationDesc, JsonConstant.CacheSerializerSettings)
    }, cancellationToken);


    /// <summary>
    /// 根据 废旧单号 删除待审核记录
    /// </summary>
    /// <param name="damageRecordId"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<bool> UnlockDamageRecordByOriginId(long damageRecordId, CancellationToken cancellationToken = default)
    {
        // 查询锁定里是否有废旧流水
        var _lockRepository = _provider.GetRequiredService<ISqlSugarRepository<LockRealtime>>();
        // Looks for the lock row tied to this record by OriginId and the damage event type; at
        // most the first match is removed.
        var _d = await _lockRepository.AsQueryable().Where(g => g.OriginId == damageRecordId && g.EventType == SummaryDetailEventType.Damage).FirstAsync(cancellationToken).ConfigureAwait(false);
        if (!_d.HasVal())
        {
            // A record with no lock row counts as unlocked, so this returns true.
            return true;
        }

        return await _lockRepository.DeleteByIdAsync(_d.Id, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Takes the confirmed quantity off both Num and LockNum, with no lower bound: Num 10 and
    /// LockNum 3 minus 3 give Num 7 and LockNum 0. A missing summary row returns false, which
    /// VerifyDamageRecordAsync turns into an exception.
    /// </summary>
    private async Task<bool> SetRealTimeSummaryAsync(long materialId, decimal num, CancellationToken cancellationToken = default)
    {
        var _summaryRepository = _provider.GetRequiredService<ISqlSugarRepository<RealTimeSummary>>();

        // 查询实时库存
        var _d = await _summaryRepository.AsQueryable().Where(g => g.MaterialNameListId == materialId).FirstAsync(cancellationToken).ConfigureAwait(false);
        if (!_d.HasVal())
        {
            return false;
        }

        _d.LockNum -= num;
        _d.Num -= num;

        // Writes only Num and LockNum, leaving the other summary columns as stored.
        return await _summaryRepository.AsUpdateable(_d).UpdateColumns(it => new { it.Num, it.LockNum }).ExecuteCommandAsync(cancellationToken).ConfigureAwait(false) > 0;
    }

    /// <summary>
    /// 补全 出库库位名称
    /// </summary>
    /// <param name="items"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task FullLocationAsync(List<DamageRecordVoResponse> items, CancellationToken cancellationToken = default)
    {
        var _locationService = _provider.GetRequiredService<ILocationService>();

        // Sends each row's Id with its location items to the location service. Results are matched
        // back to rows by that Id.
        var _locationResult = await _locationService.GetLocationDescAsync(items.Where(g => g.LocationItems.HasVal())
            .Select(s => new ValueText<long, List<Warehouse.LocationItem>>()
            {
                Value = s.Id,
                Text = s.LocationItems!
            }).ToList(), cancellationToken);

        // When the service returns nothing, every LocationShowTxt stays as it was.
        if (!_locationResult.HasVal())
        {
            return;
        }

        // Every row whose Id matches a result with text gets a semicolon-joined list of
        // Name(quantity), such as "A(2);B(5)". An entry named "unknown" shows its location id in
        // place of the quantity.
        foreach (var (result, item) in _locationResult.Where(g => g.Text.HasVal()).SelectMany(result => items.Where(g => g.Id == result.Value), (result, item) => (result, item)))
        {
            var _desc = result.Text;

            item.LocationShowTxt = string.Join(";", _desc.Select(s => $"{s.Name}({(("unknown".Equals(s.Name)) ? s.Id : s.Num)})"));
        }
    }
}
