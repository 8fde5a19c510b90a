/*
 * Records stock-take results for one material at one storage location and lists them with material
 * and type details. AddCheckRecordAsync drives the write path. The private AddAsync compares the
 * counted quantity with the stored location quantity to derive a gain or loss and its cost, then
 * inserts the record. AddDetailAsync, SetRealTimeStatAsync and AddDamageRecordAsync then pass that
 * result to other services resolved from _provider. BatchAddCheckRecordAsync validates a whole
 * batch first and then runs the single path for each item, while GetPagedListAsync joins records
 * to material names and types and has FullLocationAsync build a readable location summary.
 */
using RenneVik.Attributes;
using RenneVik.DataAccess;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Request;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;
using Yitter.IdGenerator;
namespace RenneVik.Warehouse.Service;

/// <summary>
/// 盘点记录服务类;
/// </summary>
[Description("盘点记录服务类")]
[DisplayName("盘点记录服务类")]
[ApiDescriptionSettings(new[] { "Warehouse" }, Module = "wh")]
public partial class CheckRecordService(IServiceProvider provider, ISqlSugarRepository<CheckRecord> repository, ILogger<CheckRecordService> logger) : BaseService(provider), ICheckRecordService
{
    // Resolves the collaborating services and the extra repositories at call time, each time a
    // method needs them.
    private readonly IServiceProvider _provider = provider;
    // The check-record repository, also used by the CRUD part of this partial class.
    private readonly ISqlSugarRepository<CheckRecord> _repository = repository;
    private readonly ILogger _logger = logger;
    #region 自行写入的逻辑;
    /// <summary>
    /// 新增盘点信息的请求; 
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    /// <exception cref="FriendlyException"></exception>
    [DisplayName("批量新增盘点")]
    [ApiDescriptionSettings(Name = "batchAddCheckRecord")]
    [HttpPost]
    [UnitOfWork]
    public async Task<bool> BatchAddCheckRecordAsync(IEnumerable<AddCheckRecordRequest> request, CancellationToken cancellationToken = default)
    {
        // The whole batch is checked before any write, so one item with a non-positive
        // RealTimeSummaryId or a negative Num rejects the batch with D1000 and nothing is added.
        if (!request.HasVal() || request.Any(g => g.RealTimeSummaryId <= 0 || g.Num < 0))
        {
            throw Oops.Oh(ErrorCode.D1000);
        }
        foreach (var item in request)
        {
            // Items are added in order; the first one that returns false throws, so later items
            // are not attempted.
            if (!await AddCheckRecordAsync(item, cancellationToken).ConfigureAwait(false))
                throw Oops.Oh(L.Get("Add_Check_Record_Fail", "新增物资盘点信息失败！"));
        }
        return true;
    }
    /// <summary>
    /// 新增盘点信息的请求; 
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    /// <exception cref="FriendlyException"></exception>
    [DisplayName("新增盘点")]
    [ApiDescriptionSettings(Name = "addCheckRecord")]
    [HttpPost]
    [UnitOfWork]
    public async Task<bool> AddCheckRecordAsync(AddCheckRecordRequest request, CancellationToken cancellationToken = default)
    {
        #region 参数校验;
        //参数有误;
        if (request.RealTimeSummaryId <= 0 || request.Num < 0)
        {
            // A counted Num of zero is accepted as a valid stock-take; only negative counts and
            // missing summary ids are rejected.
            throw Oops.Oh(ErrorCode.D1000);
        }
        #endregion

        #region 新增盘点-返回成本;
        // Resolves to the private AddAsync(AddCheckRecordRequest) overload, which returns a null
        // record when the insert fails.
        var (_po, totalCost) = await AddAsync(request, cancellationToken);
        //持久化失败;
        if (_po == null)
        {
            _logger.LogWarning("新增盘点流水信息失败");
            return false;
        }
        #endregion

        #region 新增盘点收发明细信息;
        // Unlike the insert failure above, a failed detail write throws instead of returning
        // false.
        if (!await AddDetailAsync(_po, request.LocationId, cancellationToken))
        {
            _logger.LogWarning("根据废旧记录更新库存明细失败");
            throw Oops.Oh(L.Get("Add_Check_Record_Fail", "新增物资盘点信息失败！"));
        }
        #endregion

        #region 实时库存更新;
        // isCheckWin is true only when the count exceeded the stored quantity; a failure here is
        // logged and the operation carries on.
        if (!await SetRealTimeStatAsync(_po.MaterialNameListId, _po.Win > 0, totalCost, cancellationToken))
        {
            _logger.LogWarning("修正盘点统计信息失败");
        }
        #endregion

        #region 当废旧数量大于零时, 新增废旧记录;
        // A damage record is added only for a positive DamageNum, at the same location as the
        // count; if adding it fails, the call throws.
        if (request.DamageNum > 0 && !await AddDamageRecordAsync(request, _po.MaterialNameListId, cancellationToken))
        {
            throw Oops.Oh(L.Get("Add_Check_Record_Fail", "新增物资盘点信息失败！"));
        }
        return true;
        #endregion
    }
    /// <summary>
    /// 获取盘点流水记录的分页数据
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("分页获取盘点流水记录")]
    [ApiDescriptionSettings(Name = "Page")]
    [HttpPost]
    public async Task<IPagedList<CheckRecordVoResponse>> GetPagedListAsync(CheckRecordQueryRequest request, CancellationToken cancellationToken = default)
    {
        // RefAsync lets ToPageListAsync write the total row count back after the query. The
        // CreateTime filter compares only year and month, so any record from the same month as the
        // requested time matches.
        var _total = (RefAsync<int>)0;

        //读取流水;
        var _items = await _repository.AsQueryable()
            .InnerJoin<MaterialNameList>((c, m) => m.Id == c.MaterialNameListId)
            .InnerJoin<MaterialType>((c, m, t) => t.Id == m.MaterialTypeId)
            .WhereIF(request.CreateTime.HasValue, c => c.CreateTime.ToString("yyyyMM") == request.CreateTime.Value.ToString("yyyyMM"))
            .WhereIF(!request.MCode.IsEmpty(), (c, m) => SqlFunc.Contains(m.Code, request.MCode.Trim()))
            .OrderByDescending(c => c.Id)
            .Select((c, m, t) => new CheckRecordVoResponse
            {
                Id = c.Id,
                MCode = m.Code,
                MName = m.Name,
                MSize = m.MSize,
                UnitName = m.UnitName,
                MTypeName = t.Name,
                BeforeNum = c.BeforeNum,
                AfterNum = c.AfterNum,
                Lost = c.Lost,
                Win = c.Win,
                LocationDesc = c.LocationDesc,
                CreateTime = c.CreateTime,
                Remark = c.Remark,
            })
            .ToPageListAsync(request.Page, request.Size, _total, cancellationToken)
            .ConfigureAwait(false);
        //填充仓位备注;
        if (_items.Any(g => g.LocationItems.HasVal()))
        {
            // The location service is called only when at least one item on the page has location
            // entries.
            await FullLocationAsync(_items, cancellationToken);
        }
        // Total is read from the ref filled by the paged query; page and size are echoed from the
        // request.
        return new PagedList<CheckRecordVoResponse>
        {
            Items = _items,
            Page = request.Page,
            PageSize = request.Size,
            Total = (_total)
        };
    }
    /// <summary>
    /// 填充仓位备注; 
    /// </summary>
    /// <param name="items"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task FullLocationAsync(IEnumerable<CheckRecordVoResponse> items, CancellationToken cancellationToken = default)
    {
        // Each item with location entries is sent as a pair of its record Id (Value) and its
        // LocationItems (Text); results are matched back to items by Value.
        var results = await _provider.GetRequiredService<ILocationService>()
            .GetLocationDescAsync(items.Where(g => g.LocationItems.HasVal()).Select(s => new ValueText<long, List<LocationItem>> { Value = s.Id, Text = s.LocationItems }).ToList(), cancellationToken);
        if (!results.HasVal())
        {
            return;
        }
        // Results with empty Text are skipped; each remaining result is paired with every item
        // whose Id equals its Value.
        foreach (var (result, item) in results.Where(g => g.Text.HasVal()).SelectMany(result => items.Where(g => g.Id == result.Value), (result, item) => (result, item)))
        {
            var _locs = result.Text;
            // Locations are joined with ';' as Name(Num), e.g. "A(5);B(7)"; a location whose Name
            // is "unknown" shows its Id in the brackets instead of the quantity.
            item.LocationShowTxt = string.Join(';', _locs.Select(s => "unknown".Equals(s.Name) ? $"{s.Name}({s.Id})" : $"{s.Name}({s.Num})"));
        }
    }
    /// <summary>
    /// 执行新增盘点操作; 
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<(CheckRecord, decimal)> AddAsync(AddCheckRecordRequest request, CancellationToken cancellationToken = default)
    {
        // CreateTime uses local server time.
        CheckRecord po = new()
        {
            CreateTime = DateTime.Now,
            Remark = request.Remark
        };
        #region 根据物资剩余量判断;
        //获取当前实时库存;
        var _summary = await _provider.GetRequiredService<ISqlSugarRepository<RealTimeSummary>>()
            .GetByIdAsync(request.RealTimeSummaryId, cancellationToken)
            .ConfigureAwait(false);

        //获取库存仓储信息;
        var _locations = await _provider.GetRequiredService<ISqlSugarRepository<RealTimeLocation>>()
            .AsQueryable()
            .Where(g => g.MaterialId == _summary.MaterialNameListId)
            .ToListAsync(cancellationToken)
            .ConfigureAwait(false);
        // With no stored row for this location, the whole counted Num is a gain; otherwise the
        // difference is a loss or gain, e.g. stored 10 counted 7 gives Lost 3, counted 12 gives
        // Win 2, counted 10 gives Lost 0.
        if (!_locations.HasVal() || !_locations.Any(g => g.LocationId == request.LocationId))
        {
            po.Win = request.Num;
        }
        else
        {
            var _sum = _locations.FirstOrDefault(g => g.LocationId == request.LocationId).Num;
            if (_sum >= request.Num)
            {
                po.Lost = _sum - request.Num;
            }
            else
            {
                po.Win = request.Num - _sum;
            }
        }
        #endregion

        //获取物资Id;
        po.MaterialNameListId = _summary.MaterialNameListId;
        //仓库信息串;
        var items = _locations.HasVal() ? _locations.Where(g => g.LocationId != request.LocationId).Adapt<List<LocationItem>>() : [];
        // The new location list keeps every other location's stored quantity and puts this
        // location in with the counted Num, e.g. stored A=5, B=10 with B counted at 7 gives A=5,
        // B=7.
        items.Add(item: new()
        {
            Id = request.LocationId,
            Num = request.Num,
        });
        // Continuing the example, BeforeNum below is 15 (the sum of stored rows) and AfterNum is
        // 12 (the sum of the new list).
        po.LocationDesc = JsonConvert.SerializeObject(items, JsonConstant.CacheSerializerSettings);
        //计算之前总数量;
        po.BeforeNum = _locations.Sum(g => g.Num);
        //计算改变之后的总数量;
        po.AfterNum = items.Sum(g => g.Num);
        //执行写入;
        var result = await _repository.InsertAsync(po, cancellationToken).ConfigureAwait(false);
        //计算当前总价; 
        decimal _totalcost = _summary.PerPrice.HasValue ? ((po.Win > 0 ? po.Win : po.Lost) * Math.Max(_summary.PerPrice.Value, 0)) ?? 0 : 0;
        // Cost is the gain, or else the loss, times the unit price floored at zero, e.g. Lost 3 at
        // price 2.5 gives 7.5; with no price the cost is 0. A failed insert returns (null, 0).
        return result ? (po, _totalcost) : (null, 0);
    }
    /// <summary>
    /// 增加盘点收发明细信息; 
    /// </summary>
    /// <param name="model"></param>
    /// <param name="locationId"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<bool> AddDetailAsync(CheckRecord model, long locationId, CancellationToken cancellationToken = default)
    {
        var _service = _provider.GetRequiredService<IRealTimeDetailService>();
        // The detail carries the check record's Id, a zero price, the new total AfterNum and one
        // location entry holding the gain, or the loss when there is no gain.
        var _request = new AddRealTimeDetailRequest()
        {
            Id = model.Id,
            MaterialNameListId = model.MaterialNameListId,
            Price = 0,
            Num = model.AfterNum,
            LocationItems = new List<LocationItem>(1)
        {
            new() { Id = locationId, Num = model.Win > 0 ? model.Win.Value : model.Lost ?? 0 }
        }
        };

        // Returns the detail service's result unchanged; AddCheckRecordAsync throws when it is
        // false.
        return await _service.AddDetailByCheckRecordAsync(_request, cancellationToken);
    }
    /// <summary>
    /// 增加不良品盘点记录; 
    /// </summary>
    /// <param name="request"></param>
    /// <param name="materialNameListId"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<bool> AddDamageRecordAsync(AddCheckRecordRequest request, long materialNameListId, CancellationToken cancellationToken = default)
    {
        var _service = _provider.GetRequiredService<IDamageRecordService>();
        // The damage request lists one location entry with the damaged quantity, serialized with
        // the same settings as the check record's LocationDesc.
        var _request = new DamageRecordAddRequest()
        {
            MaterialNameListId = materialNameListId,
            Remark = request.DamageRemark,
            Num = request.DamageNum,
            LocationDesc = JsonConvert.SerializeObject(new List<LocationItem>()
            {
                new() { Id = request.LocationId, Num = request.DamageNum }
            }, JsonConstant.CacheSerializerSettings)
        };
        return await _service.AddDamageRecordAsync(_request, cancellationToken);
    }
    /// <summary>
    /// 修正物资库存统计状态; 
    /// </summary>
    /// <param name="materialId"></param>
    /// <param name="isCheckWin"></param>
    /// <param name="totalCost"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<bool> SetRealTimeStatAsync(long materialId, bool isCheckWin, decimal totalCost, CancellationToken cancellationToken = default)
    {
        // Sends a single detail item tagged with the stock-take event type; isCheckWin and
        // totalCost come from AddAsync's result.
        var request = new SetRealTimeMaterialStatRequest
        {
            EventType = SummaryDetailEventType.盘点,
            MaterialDetailItmes = new SetRealTimeMaterialDetailRequest[]
            {
                new()
                {
                    MaterialNameListId = materialId,
                    IsCheckWin = isCheckWin,
                    TotalValue = totalCost
                }
            }
        };
        return await _provider.GetRequiredService<IRealValueTimeStatService>()
            .SetMaterialRealTimeStatAsync(request, cancellationToken);
    }
    #endregion
}
