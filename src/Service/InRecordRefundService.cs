/*
 * Confirms a refund against an inbound record and lists refund records with readable location
 * text. AddInRecordRefundAsync runs a fixed sequence: SetInRecordAsync checks the quantity and
 * lowers the inbound record's CanRefundNum, AddAsync inserts the refund row, AddDetailAsync hands
 * it to the real-time detail service, and SetRealTimeStatAsync updates statistics with the value
 * computed in the first step. QueryInRecordRefundItemsAsync pages refund records, then fills their
 * location display text through the location service. Other services are resolved from the
 * provider when needed rather than injected.
 */
using Microsoft.Extensions.Logging;

using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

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
/// 退货记录服务类
/// </summary>
[Description("退货记录服务类")]
[DisplayName("退货记录服务类")]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
public partial class InRecordRefundService : IDynamicApiController, IInRecordRefundService, ITransient
{
    /// <summary>
    /// Resolves the location, detail, statistics and summary-repository services on demand inside
    /// the methods.
    /// </summary>
    private readonly IServiceProvider _provider;
    private readonly ISqlSugarRepository<InRecordRefund> _repository;
    private readonly ISqlSugarRepository<InRecord> _inRecordRepository;
    private readonly ILogger _logger;

    /// <summary>
    /// 确认退货
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("确认退货")]
    [ApiDescriptionSettings(Name = "addInRecordRefund"), HttpPost, UnitOfWork]
    public async Task<bool> AddInRecordRefundAsync(InRecordRefundAddRequest request, CancellationToken cancellationToken = default)
    {
        // Id names the inbound record to refund from and Num the quantity; both must be positive.
        if (!request.HasVal() || request.Id <= 0 || request.Num <= 0)
        {
            throw Oops.Oh(ErrorCode.D9003);
        }
        // This step lowers CanRefundNum before any refund row exists; it returns null only when
        // that update touches no rows, which ends the call with false rather than an exception.
        var _po = await SetInRecordAsync(request, cancellationToken);
        if (_po == null)
        {
            _logger.LogWarning("修改入库可退货信息失败");
            return false;
        }

        // From here on a failure throws, so the exception leaves the UnitOfWork action after
        // CanRefundNum has already been changed.
        var _rec = await AddAsync(request, cancellationToken);
        if (_rec == null)
        {
            _logger.LogWarning("新增退货信息失败");
            throw Oops.Oh("新增退货信息失败");
        }

        var _success = await AddDetailAsync(_rec, _po.MaterialNameListId, cancellationToken);
        if (!_success)
        {
            _logger.LogWarning("根据退货记录更新库存明细失败");
            throw Oops.Oh("根据退货记录更新库存明细失败");
        }

        // A statistics failure is only logged; the refund still reports success.
        if (!await SetRealTimeStatAsync(_po, cancellationToken))
        {
            _logger.LogWarning("修正退库统计信息失败");
        }
        return true;
    }


    [DisplayName("分页获取退货流水记录")]
    [ApiDescriptionSettings(Name = "page"), HttpPost]
    public async Task<IPagedList<InRecordRefundVoResponse>> QueryInRecordRefundItemsAsync(InRecordRefundRequest request, CancellationToken cancellationToken = default)
    {
        var _refundMats = new List<long>();

        // With a material filter, the ids of matching inbound records are collected first,
        // narrowed by creator user and department when those are positive.
        if (request.InMatNameItemId > 0)
        {
            _refundMats = await _repository.Context.Queryable<InRecord>()
            .Where(a => a.MaterialNameListId == request.InMatNameItemId
            && (request.CreatedUserId <= 0 || a.CreatedUserId == request.CreatedUserId)
            && (request.CreatedDeptId <= 0 || a.CreatedDeptId == request.CreatedDeptId))
           .Select(c => c.Id).ToListAsync(cancellationToken);
        }

        // The material filter and the other filters exclude each other: when InMatNameItemId is
        // positive, the time range, cross-department, department and user conditions are not
        // applied to refund rows. BeginTime is inclusive and EndTime exclusive.
        var _page = await _repository.AsQueryable()
                      .WhereIF(request.InMatNameItemId > 0, a => _refundMats.Contains(a.InRecordId))
                      .WhereIF(request.InMatNameItemId <= 0 && request.BeginTime != null, a => a.CreateTime >= request.BeginTime)
                      .WhereIF(request.InMatNameItemId <= 0 && request.EndTime != null, a => a.CreateTime < request.EndTime)
                      .WhereIF(request.InMatNameItemId <= 0 && request.IsCrossDey == true, x => x.CreatedDeptId == x.DeptId)
                      .WhereIF(request.InMatNameItemId <= 0 && request.CreatedDeptId > 0, a => a.CreatedDeptId == request.CreatedDeptId)
                      .WhereIF(request.InMatNameItemId <= 0 && request.CreatedUserId > 0, a => a.CreatedUserId == request.CreatedUserId)
                      .Select<InRecordRefundVoResponse>()
                      .ToPagedListAsync(request, cancellationToken);


        var _items = _page.Items;
        // Fills LocationShowTxt and InLocationShowTxt on the page items in place before the page
        // is returned.
        await FullLocationShowTxtAsync(_items, cancellationToken);
        _page.Items = _items;
        return _page;
    }

    private async Task FullLocationShowTxtAsync(List<InRecordRefundVoResponse> items, CancellationToken cancellationToken = default)
    {
        var _service = _provider.GetRequiredService<ILocationService>();

        #region 出库

        if (items.Any(it => it.LocationItems.HasVal()))
        {

            // Each entry pairs a refund Id with its location items so the returned groups can be
            // matched back to rows by Id.
            var _groups = await _service.GetLocationDescAsync(items.Where(x => x.LocationItems.HasVal()).Select(s => new ValueText<long, List<LocationItem>>() { Value = s.Id, Text = s.LocationItems }).ToList(), cancellationToken);

            if (_groups.HasVal())
            {
                foreach (var (result, item) in _groups.Where(g => g.Text.HasVal()).SelectMany(result => items.Where(g => g.Id == result.Value), (result, item) => (result, item)))
                {
                    var _locations = result.Text;
                    // Each location renders as Name(Num), or Name(Id) when the name is "unknown",
                    // joined by semicolons; A1 with Num 5 and unknown with Id 12 give
                    // A1(5);unknown(12).
                    item.LocationShowTxt = string.Join(";", _locations.Select(s => $"{s.Name}({("unknown".Equals(s.Name) ? s.Id : s.Num)})"));
                }
            }
        }

        #endregion 出库

        #region 入库

        // The second pass does the same for InLocationItems into InLocationShowTxt; the early
        // returns skip nothing because this pass is last.
        if (!items.Any(it => it.InLocationItems.HasVal()))
        {
            return;
        }

        var _list = await _service.GetLocationDescAsync(items.Where(x => x.InLocationItems.HasVal()).Select(s => new ValueText<long, List<LocationItem>>() { Value = s.Id, Text = s.InLocationItems }).ToList(), cancellationToken);

        if (!_list.HasVal())
        {
            return;
        }
        foreach (var (result, item) in _list.Where(g => g.Text.HasVal()).SelectMany(result => items.Where(g => g.Id == result.Value), (result, item) => (result, item)))
        {
            var _locations = result.Text;
            item.InLocationShowTxt = string.Join(";", _locations.Select(s => $"{s.Name}({("unknown".Equals(s.Name) ? s.Id : s.Num)})"));
        }

        #endregion
    }


    private async Task<SetRealTimeMaterialDetailRequest?> SetInRecordAsync(InRecordRefundAddRequest request, CancellationToken cancellationToken = default)
    {
        var _inRecord = await _inRecordRepository.GetByIdAsync(request.Id);
        if (!_inRecord.HasVal())
        {
            throw Oops.Oh(string.Format(L.Get("Record_Does_Not_Exist", "{0}记录不存在"), "入库"));
        }
        // Two limits apply: Num may not exceed the record's remaining CanRefundNum, nor the
        // material's AvailableNum in the real-time summary.
        if (request.Num > _inRecord.CanRefundNum)
        {
            throw Oops.Oh("InRecordRefund_FailNum", "退货数量大于剩余可退货数量");
        }

        var _summary = await _provider.GetRequiredService<ISqlSugarRepository<RealTimeSummary>>().AsQueryable()
                                      .Where(g => g.MaterialNameListId == _inRecord.MaterialNameListId)
                                      .FirstAsync(cancellationToken).ConfigureAwait(false);

        if (request.Num > _summary.AvailableNum)
        {
            throw Oops.Oh("InRecordRefund_FailAvailableNum", "退库失败，累计退库数量不能大于可用数量");
        }

        // Only the CanRefundNum column is written back.
        _inRecord.CanRefundNum -= request.Num;

        var _rows = await _inRecordRepository.AsUpdateable(_inRecord).UpdateColumns(it => it.CanRefundNum)
            .ExecuteCommandAsync(cancellationToken).ConfigureAwait(false);
        // TotalValue is quantity times the summary unit price, with a null or negative price taken
        // as 0; Num 3 at PerPrice 2.5 gives 7.5, and Num 3 with no price gives 0.
        return _rows <= 0 ? null : new SetRealTimeMaterialDetailRequest()
        {
            MaterialNameListId = _inRecord.MaterialNameListId,
            TotalValue = request.Num * (Math.Max(_summary.PerPrice ?? 0, 0))
        };
    }

    private async Task<InRecordRefund?> AddAsync(InRecordRefundAddRequest request, CancellationToken cancellationToken = default)
    {
        InRecordRefund? _model = new()
        {

            InRecordId = request.Id,
            Num = request.Num,
            Remark = request.Remark,
            LocationDesc = request.LocationDesc,
            CreateTime = DateTime.Now
        };
        // Returns the inserted entity so AddDetailAsync can read its Id, Num and LocationDesc;
        // null signals a failed insert.
        return await _repository.InsertAsync(_model).ConfigureAwait(false) ? _model : null;
    }


    private async Task<bool> AddDetailAsync(InRecordRefund model, long materialId, CancellationToken cancellationToken = default)
    {
        // The detail carries the refund's Id and Num with the material id and Price 0;
        // LocationDesc is parsed as JSON location items, and a blank description becomes an empty
        // list.
        return await _provider.GetRequiredService<IRealTimeDetailService>().AddDetailByInRecordRefundAsync(new AddRealTimeDetailRequest()
        {
            Id = model.Id,
            MaterialNameListId = materialId,

            Price = 0,
            Num = model.Num,
            LocationItems = string.IsNullOrWhiteSpace(model.LocationDesc) ? [] : JsonConvert.DeserializeObject<List<LocationItem>>(model.LocationDesc, JsonConstant.CacheSerializerSettings)
        }, cancellationToken);
    }

    private async Task<bool> SetRealTimeStatAsync(SetRealTimeMaterialDetailRequest request, CancellationToken cancellationToken = default)
    {
        // Sends the single detail built by SetInRecordAsync to the statistics service under the 退库
        // event type.
        var _eventType = SummaryDetailEventType.退库;

        return await _provider.GetRequiredService<IRealValueTimeStatService>().SetMaterialRealTimeStatAsync(new SetRealTimeMaterialStatRequest()
        {
            EventType = _eventType,
            MaterialDetailItmes = [request]
        }, cancellationToken);
    }


    public InRecordRefundService(IServiceProvider provider,
        ISqlSugarRepository<InRecordRefund> repository, ISqlSugarRepository<InRecord> inRecordRepository,
            ILogger<InRecordRefundService> logger)
    {
        _provider = provider;
        _repository = repository;
        _inRecordRepository = inRecordRepository;
        _logger = logger;
    }
}
