/*
 * Records and reports warehouse outbound movements. Issuing runs in two steps: AddTempAsync,
 * called directly or through WaitingOutFinishAsync, stores a record of type OutRecordType.临时出库
 * with the expected stock after issue. OutAsync later turns chosen temporary records into
 * OutRecordType.出库. For each one it prices the record through SetRecordPointerAsync, logs a
 * real-time detail, updates its apply list, and finally sends one stock-change message.
 * SetRecordPointerAsync shares one RealInRecordPointer row per material, marking the inbound
 * record being drawn down, its remaining balance and its price. The other methods are filtered,
 * paged, grouped or exported reads of the same table, plus single-record set, sync and delete.
 */
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using SqlSugar;
using System.ComponentModel;
using System.Linq.Expressions;
using RenneVik.Attributes;
using RenneVik.CAP;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Labor.Abstraction;
using RenneVik.Labor.Request;
using RenneVik.Labor.Response;
using RenneVik.Request;
using RenneVik.Warehouse.Abstraction;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;
using RenneVik.Warehouse.Service.Summary.Model;

namespace RenneVik.Warehouse.Service
{
    /// <summary>
    /// 出库记录服务类
    /// </summary>
    [Description("出库记录服务类"), DisplayName("出库记录服务类")]
    [ApiDescriptionSettings("Warehouse", Module = "wh")]
    public class OutRecordService : BaseService, IOutRecordService
    {
        /// <summary>
        /// Resolves collaborators at call time, such as the real-time detail, apply list, message,
        /// personnel and location services and extra repositories. It is also handed to the base
        /// class.
        /// </summary>
        private readonly IServiceProvider _provider;
        private readonly ISqlSugarRepository<OutRecord> _repository;
        private readonly ISqlSugarRepository<MaterialType> _materialTypeRepository;
        private readonly ISqlSugarRepository<ApplyObject> _applyObjectRepository;
        /// <summary>
        /// Holds one pointer row per material, naming the inbound record currently being consumed,
        /// how much of it is left (BalanceNum) and its unit price. Only SetRecordPointerAsync reads
        /// and rewrites these rows, and OutAsync reaches it through SetAsync.
        /// </summary>
        private readonly ISqlSugarRepository<RealInRecordPointer> _realInRecordPointerRepository;
        private readonly ISqlSugarRepository<InRecord> _inRecordRepository;
        private readonly ILogger _logger;

        /// <summary>
        /// 初始化
        /// </summary>
        public OutRecordService(IServiceProvider provider,
            ISqlSugarRepository<OutRecord> repository,
            ISqlSugarRepository<MaterialType> materialTypeRepository,
            ISqlSugarRepository<ApplyObject> applyObjectRepository,
            ISqlSugarRepository<RealInRecordPointer> realInRecordPointerRepository,
            ISqlSugarRepository<InRecord> inRecordRepository, ILogger<OutRecordService> logger) : base(provider)
        {
            _provider = provider;
            _repository = repository;
            _materialTypeRepository = materialTypeRepository;
            _applyObjectRepository = applyObjectRepository;
            _realInRecordPointerRepository = realInRecordPointerRepository;
            _inRecordRepository = inRecordRepository;
            _logger = logger;
        }

        /// <summary>
        /// 获取出库记录分页列表
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("获取出库记录分页列表")]
        [ApiDescriptionSettings(Name = "page"), HttpPost]
        public virtual Task<IPagedList<OutRecordItemResponse>> PageAsync(PageOutRecordRequest request, CancellationToken cancellationToken = default) =>
            GetFlowsAsync(request, cancellationToken);

        /// <summary>
        /// 获取出库记录列表
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("获取出库记录列表")]
        [ApiDescriptionSettings(Name = "list"), HttpPost]
        public virtual async Task<IEnumerable<OutRecordItemResponse>> GetListAsync(ListOutRecordRequest request, CancellationToken cancellationToken = default)
        {
            // Returns every row of the table mapped by property name to OutRecordItemResponse,
            // whatever its type or delete flag; no field of the request enters the query.
            return await _repository
                .AsQueryable()
                .Select<OutRecordItemResponse>()
                .ToListAsync(cancellationToken);
        }

        /// <summary>
        /// 获取以人为单位的物资领用记录
        /// </summary>
        /// <remarks>以人为单位的物资领用记录，前端根据物资类型在前台进行排列</remarks>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("以人为单位获取指定物料类型/指定班组的领用记录")]
        [ApiDescriptionSettings(Name = "OutRecordItem"), HttpPost]
        public async Task<IEnumerable<TakeUserOutRecordItemResponse>> GetTakeUserOutRecordItemAsync([FromBody] KeyValuePair<long, IEnumerable<long>> request, CancellationToken cancellationToken = default)
        {
            // request.Key is a material type id, and a value of 0 or less means all types.
            // request.Value is a set of team ids, and null or empty means all teams. The ids are
            // turned into strings because TakeUserTeamId is compared as text. Only non-deleted
            // rows of type OutRecordType.出库 take part, and rows whose material or type is missing
            // drop out through the inner joins.
            var query = _repository
                .AsQueryable()
                .InnerJoin<MaterialNameList>((o, m) => m.Id == o.MaterialNameListId)
                .InnerJoin<MaterialType>((o, m, t) => t.Id == m.MaterialTypeId)
                .Where((o, m, t) => o.IsDelete == 0 && o.Type == OutRecordType.出库)
                .WhereIF(request.Key > 0, (o, m, t) => m.MaterialTypeId == request.Key)
                .WhereIF(request.Value?.Any() == true, (o, m, t) => request.Value.Select(v => v.ToString()).Contains(o.TakeUserTeamId));

            // First run of the filtered query: it fetches only team id and calendar day per row,
            // to find each team's most recent draw day.
            var _groups = await query
                .Select(o => new { key = o.TakeUserTeamId, date = o.OutTime.Value.Date })
                .ToListAsync(cancellationToken);

            // Duplicates of the same team and day are removed and the list is sorted newest first,
            // so a FirstOrDefault by team later yields that team's latest day. For example, team
            // "7" with rows on the 3rd and the 9th of a month gives the 9th.
            _groups = _groups.DistinctBy(g => new { g.key, g.date }).OrderByDescending(g => g.date).ToList();

            // Second run of the same query, returning full out-record rows. Grouping into people,
            // materials and locations then happens in memory.
            var result =
                await query
                    .ToListAsync(cancellationToken);

            // One response per distinct person (code, name, team id, team name). Id is set to the
            // team id, so several people of one team carry the same Id.
            return result.GroupBy(o => new { o.TakeUserPerCode, o.TakeUserName, o.TakeUserTeamId, o.TakeUserTeamName }, (key, items) =>
            {
                // Each group shows the team's most recent draw date. The lookup is by team, so
                // every person in the same team shows the same date. Month is filled from the month
                // of that date.
                var date = _groups.FirstOrDefault(g => g.key == key.TakeUserTeamId);
                return new TakeUserOutRecordItemResponse()
                {
                    Id = key.TakeUserTeamId,
                    Name = key.TakeUserName,
                    TeamId = key.TakeUserTeamId,
                    TeamName = key.TakeUserTeamName,
                    PerCode = key.TakeUserPerCode,
                    Month = date?.date.Month,
                    Day = date?.date.Day,
                    PersonnelLabel = date?.date.ToPersonLabel(),
                    MaterialItems = items.GroupBy(o => new { o.MaterialNameListId, o.MaterialName, o.MaterialTypeId, o.MaterialTypeName }, (key, items) =>
                    {
                        // Inside a person, rows are grouped by material. Each material's rows are
                        // grouped again by location description and display text, giving one entry
                        // per distinct location.
                        return new MaterialItemsResponse()
                        {
                            Name = key.MaterialName,
                            TypeName = key.MaterialTypeName,
                            UserItems = items.GroupBy(k => new { k.LocationDesc, k.LocationShowTxt }).Select((s, idx) =>
                                    {
                                        // The location group is handed to the
                                        // MaterialItemPhotoResponse constructor. Id is then the
                                        // group's zero-based position within this material, so it
                                        // repeats across materials and people.
                                        var item = new MaterialItemPhotoResponse(s)
                                        {
                                            Id = idx
                                        };
                                        item.Value = key.MaterialName;
                                        // Text is the summed Num of the location group as a
                                        // string. For example, two rows of 2 and 3 at one location
                                        // give "5".
                                        item.Text = s.Sum(s => s.Num).ToString();
                                        return item;
                                    })
                        };
                    })
                };
            });
        }

        /// <summary>
        /// 以班组为单位获取物资领用记录
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("以班组为单位获取指定物料类型/指定班组的领用记录")]
        [ApiDescriptionSettings(Name = "TeamOutRecordItem"), HttpPost]
        public async Task<IEnumerable<BaseTakeOutRecordItemResponse>> GetTakeTeamOutRecordItemAsync([FromBody] KeyValuePair<long, IEnumerable<long>> request, CancellationToken cancellationToken = default)
        {
            // Same filters as the person view: request.Key picks a material type when above 0, and
            // request.Value limits the teams when non-empty.
            var query = _repository
                .AsQueryable()
                .InnerJoin<MaterialNameList>((o, m) => m.Id == o.MaterialNameListId)
                .InnerJoin<MaterialType>((o, m, t) => t.Id == m.MaterialTypeId)
                .Where((o, m, t) => o.IsDelete == 0 && o.Type == OutRecordType.出库)
                .WhereIF(request.Key > 0, (o, m, t) => m.MaterialTypeId == request.Key)
                .WhereIF(request.Value?.Any() == true, (o, m, t) => request.Value.Select(v => v.ToString()).Contains(o.TakeUserTeamId));

            // Fetches team and day pairs so each team's newest draw day can be shown. The query is
            // run twice, once for these pairs and once for full rows.
            var _groups = await query
                .Select(o => new { key = o.TakeUserTeamId, date = o.OutTime.Value.Date })
                .ToListAsync(cancellationToken);

            // Keeps one entry per team and day, newest first, so the first match for a team is its
            // latest day.
            _groups = _groups.DistinctBy(g => new { g.key, g.date }).OrderByDescending(g => g.date).ToList();

            var result =
                await query
                    .ToListAsync(cancellationToken);

            // One response per team. Rows from different people in a team are merged here, unlike
            // the person view that also groups by person code and name.
            return result.GroupBy(o => new { o.TakeUserTeamId, o.TakeUserTeamName }, (key, items) =>
            {
                // Latest draw day of this team. A team with no dated entry keeps Month, Day and
                // PersonnelLabel null.
                var date = _groups.FirstOrDefault(g => g.key == key.TakeUserTeamId);
                return new BaseTakeOutRecordItemResponse()
                {
                    Id = key.TakeUserTeamId,
                    Name = key.TakeUserTeamName,
                    TeamId = key.TakeUserTeamId,
                    TeamName = key.TakeUserTeamName,
                    Month = date?.date.Month,
                    Day = date?.date.Day,
                    PersonnelLabel = date?.date.ToPersonLabel(),
                    MaterialItems = items.GroupBy(o => new { o.MaterialNameListId, o.MaterialName, o.MaterialTypeId, o.MaterialTypeName }, (key, items) =>
                    {
                        // Per material, location groups become entries whose Id is the zero-based
                        // position and whose Text is the summed Num, as in the person view.
                        return new MaterialItemsResponse()
                        {
                            Name = key.MaterialName,
                            TypeName = key.MaterialTypeName,
                            UserItems = items.GroupBy(k => new { k.LocationDesc, k.LocationShowTxt }).Select((s, idx) =>
                                    {
                                        var item = new MaterialItemPhotoResponse(s)
                                        {
                                            Id = idx
                                        };
                                        item.Value = key.MaterialName;
                                        item.Text = s.Sum(s => s.Num).ToString();
                                        return item;
                                    })
                        };
                    })
                };
            });
        }

        /// <summary>
        /// 根据条件筛选物料领用记录
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("获取指定物资类型，班组的发放记录")]
        [ApiDescriptionSettings(Name = "DistributionRecord"), HttpPost]
        public async Task<IEnumerable<MaterialOutRecordResponse>> GetDistributionRecordAsync(TeamOutRecordRequest request, CancellationToken cancellationToken = default)
        {
            // Selects outbound rows of type OutRecordType.出库 that are not deleted. StartDate and
            // EndDate each bound OutTime inclusively when present, and TeamIds, when non-empty,
            // limits TakeUserTeamId. The date is formatted as yyyy-MM-dd, the weekday comes from
            // SqlSugar's DateValue, and user and team ids are converted to long in SQL.
            var _items = await _repository.AsQueryable().LeftJoin<MaterialNameList>((o, m) => o.MaterialNameListId == m.Id)
                .LeftJoin<MaterialType>((o, m, t) => m.MaterialTypeId == t.Id)
                .LeftJoin<ApplyObject>((o, m, t, p) => p.Id == o.ApplyListId)
                .LeftJoin<Shift>((o, m, t, p, s) => s.Id == p.ShiftId)
                .Where((o, m, t, p, s) => o.IsDelete == 0 && o.Type == OutRecordType.出库)
                .WhereIF(request.StartDate.HasValue, (o, m, t) => o.OutTime >= request.StartDate)
                .WhereIF(request.EndDate.HasValue, (o, m, t) => o.OutTime <= request.EndDate)
                .WhereIF(!request.TeamIds.IsEmpty(), (o, m, t, p, s) => request.TeamIds.Contains(o.TakeUserTeamId))
                .Select((o, m, t, p, s) => new DistributionRecordItemsResponse
                {
                    Date = o.OutTime.Value.ToString("yyyy-MM-dd"),
                    Week = SqlFunc.DateValue(o.OutTime.Value, DateType.Weekday),
                    MaterialId = o.MaterialNameListId,
                    Name = m.Name,
                    TypeName = t.Name,
                    UserId = SqlFunc.ToInt64(o.TakeUserId),
                    TakeUserName = o.TakeUserName,
                    TeamId = SqlFunc.ToInt64(o.TakeUserTeamId),
                    TakeUserTeamName = o.TakeUserTeamName,
                    Num = o.Num
                })
                .ToListAsync(cancellationToken);

            // Rows are grouped in memory by day and weekday, then by material. The query sets no
            // order, so groups follow the order in which the rows arrive.
            return _items.GroupBy(g => new { g.Date, g.Week }, (key, items) => new MaterialOutRecordResponse
            {
                Date = key.Date,
                Week = key.Week,
                MaterialItems = items.GroupBy(f => new { f.MaterialId, f.Name, f.TypeName }, (key2, item2) =>
                {
                    // With IsLabour, UserItems lists each outbound row separately as user id, user
                    // name and team name, with no summing. Otherwise rows are summed per team. For
                    // example, a team's rows of 2 and 3 become one entry with Text "5".
                    return new MaterialItemsResponse()
                    {
                        Name = key2.Name,
                        TypeName = key2.TypeName,
                        UserItems = request.IsLabour ? item2.Select(s => new ObjectIdResponse
                        {
                            ObjectId = s.UserId,
                            Value = s.TakeUserName,
                            Text = s.TakeUserTeamName
                        })
                        : item2.GroupBy(k => new { k.TeamId, k.TakeUserTeamName }, (key3, item3) =>
                        {
                            // Per-team entry: ObjectId is the team id, Value the team name, and
                            // Text the total Num.
                            var item = new ObjectIdResponse()
                            {
                                ObjectId = key3.TeamId
                            };
                            item.Value = key3.TakeUserTeamName;
                            item.Text = item3.Sum(s => s.Num).ToString();
                            return item;
                        })
                    };
                })
            });
        }

        /// <summary>
        /// 暂存转出库
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("确认出库操作")]
        [ApiDescriptionSettings(Name = "out"), HttpPost, UnitOfWork]
        public async Task<string> OutAsync(OutRequest request, CancellationToken cancellationToken = default)
        {
            // Only ids that are still temporary (OutRecordType.临时出库) and not deleted are loaded.
            // Ids already issued or deleted are left out without error, so calling again with the
            // same ids finds nothing for them.
            var _records = await _repository.AsQueryable().Where(it => request.Ids.Contains(it.Id) && it.Type == OutRecordType.临时出库 && it.IsDelete == 0).ToListAsync(cancellationToken);
            var orderNo = _records.Select(it => it.OrderNo).FirstOrDefault();
            // Groups the loaded records by material and keeps groups whose total Num is above 0.
            // This list decides whether anything is issued at all, and it later becomes the
            // message payload. The loop below still walks every loaded record.
            var _repeatGroupData = _records.GroupBy(it => new { it.MaterialNameListId }).Where(it => it.Sum(a => a.Num) > 0).ToList();
            // Cached last-consumption material per material id. A missing cache gives an empty
            // dictionary.
            var _consumptionMaterialPriceCache = (await CacheChemistry.TryGetOutPriceCache(_records.Select(it => it.MaterialNameListId))) ?? new Dictionary<long, ValueText<long, string>>();
            // One timestamp is taken for the whole call, so every record issued here gets the same
            // OutTime and the same batch number. The batch number is this time written as a
            // 17-digit string from year down to milliseconds, which GetOutListByBatchNoAsync later
            // searches by.
            var _dateTime = DateTime.Now;
            var _realDetailService = _provider.GetRequiredService<IRealTimeDetailService>();
            var _applyListService = _provider.GetRequiredService<IApplyListService>();
            var _messageService = _provider.GetRequiredService<IMessageService>();
            if (_repeatGroupData != null && _repeatGroupData.Count > 0)
            {
                foreach (var record in _records)
                {
                    // SetAsync prices the record against the FIFO pointer and rewrites it as
                    // OutRecordType.出库. A false result throws with the record id, which ends the
                    // request. The method is marked UnitOfWork, so the earlier loop iterations
                    // belong to the same unit of work.
                    if (!await SetAsync(record, $"{_dateTime.ToString("yyyyMMddHHmmssfff")}", _dateTime, record.OrderId, cancellationToken).ConfigureAwait(false))
                    {
                        throw Oops.Oh(string.Format(L.Get("Material_Out_Fill", "物料出库失败{0}") , $"{record.Id}"));
                    }
                    var _realPriceData = new SetRealTimeMaterialDetailRequest
                    {
                        MaterialNameListId = record.MaterialNameListId,
                        TotalValue = record.TotalPrice,
                    };
                    if (_consumptionMaterialPriceCache != null && _consumptionMaterialPriceCache.ContainsKey(record.MaterialNameListId))
                    {
                        var _re = _consumptionMaterialPriceCache[record.MaterialNameListId];
                        _realPriceData.LastConsumptionMaterialId = _re.Value;
                        _realPriceData.LastConsumptionMaterialName = _re.Text;
                    }
                    // Must follow SetAsync, because the detail takes record.TotalPrice, which
                    // SetAsync has just computed.
                    await AddDetailAsync(_realDetailService, record, cancellationToken);
                    // Only records tied to an apply list raise that list's issued quantity, by the
                    // record's own Num.
                    if (record.ApplyListId.HasValue && record.ApplyListId.Value > 0)
                    {
                        await SetApplyAsync(_applyListService, record.ApplyListId.Value, record.Num, cancellationToken);
                    }
                }
#pragma warning disable CS4014 // 由于此调用不会等待，因此在调用完成前将继续执行当前方法
                // UpdateApplyApplyState is started without awaiting, so its outcome and exceptions
                // are not observed by this method. It runs once per call for the first record's
                // order number.
                if (!string.IsNullOrWhiteSpace(orderNo))
                {
                    _applyListService.UpdateApplyApplyState(orderNo, cancellationToken);
                }
#pragma warning restore CS4014 // 由于此调用不会等待，因此在调用完成前将继续执行当前方法
                #region 发送合并消息
                // One entry per material: the material id as a string and its summed Num, taken
                // from the groups with a positive total.
                var _sendMessageInfo = _repeatGroupData.Select(it => new ValueText<string, decimal>
                {
                    Value = it.Key.MaterialNameListId.ToString(),
                    Text = it.Sum(a => a.Num),
                }).ToList();
                // In this branch _repeatGroupData has at least one group, so this list has at
                // least one entry when it is checked.
                if (!_sendMessageInfo.IsEmpty())
                {
                    #region 发送低库存预警消息

                    // Sends one stock-change notice for the whole call, not one per record,
                    // carrying every material's issued total.
                    await _messageService.SendMessageAsync(new AddMessageRequest()
                    {
                        Type = MessageEnum.库存变更通知,
                        NoticeArea = MessageNoticeArea.库存管理,
                        NoticeAreaType = MessageNoticeAreaTypeEnum.已审批,
                        AreaBusinessId = MessageEnum.库存变更通知.ToInt32(),
                        Datas = _sendMessageInfo,
                        Title = L.Get("Inventory_Change_Notice", "库存变更通知"),
                        Content = JsonConsts.WC_B_003
                    }, cancellationToken);

                    #endregion
                }
                #endregion
                // Returns the OrderNo of the first loaded record, which can be null when that
                // record has none.
                return orderNo;
            }
            else
            {
                // Reached when no requested id is still temporary or every material group sums to
                // 0 or less.
                throw Oops.Oh(L.Get("Material_Out_Not_Noexist", "出库物资不存在"));
            }
        }

        /// <summary>
        /// App端--谁有工具
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("App端--谁有工具")]
        [ApiDescriptionSettings(Name = "whoHasTool"), HttpPost]
        public async Task<IPagedList<WhoHasToolVoResponse>> WhoHasToolPageAsync(WhoHasToolQueryParamRequest request, CancellationToken cancellationToken = default)
        {
            // When MaterialTypeId is given, the type filter is the id list that GetPidListAsync
            // builds from enabled material types, starting at that id.
            RefAsync<int> _total = 0;
            List<long>? _mTypeIds = null;
            if (!request.MaterialTypeId.IsEmpty())
            {
                _mTypeIds = await _materialTypeRepository.AsQueryable().Where(it => it.State == (int)StatusEnum.Enable).Select(it => new { it.Id, it.ParentId }).GetPidListAsync(request.MaterialTypeId, cancellationToken);
            }
            // Lists tool records (IsTool 1) that are not deleted and have not been sent back in
            // (IsSendIn 0), newest FirstOutDate first, one page at a time. The safety-check join
            // is a left join on OutRecordId, so an out record with several checks appears once per
            // check. CheckRecord is null without a check. Otherwise it is the check date plus "#空"
            // when UseCount is null or 0 or below, or the date plus "#(" and the trimmed
            // conclusion plus ")".
            var _items = await _repository.AsQueryable()
                .LeftJoin<MaterialNameList>((o, m) => o.MaterialNameListId == m.Id)
                .LeftJoin<ApplyObject>((o, m, a) => o.LaboratoryAppliedObjectsId == a.Id)
                .LeftJoin<MaterialCategory>((o, m, a, mc) => mc.Id == o.ApplyTypeId)
                .LeftJoin<ApplyList>((o, m, a, mc, ap) => ap.Id == o.ApplyListId)
                .LeftJoin<MaterialSafetyCheck>((o, m, a, mc, ap, msc) => msc.OutRecordId == o.Id)
                .Where((o, m, a, mc, ap) => o.IsTool == 1 && o.IsSendIn == 0 && o.IsDelete == 0 && m.IsDelete == 0)
                .WhereIF(!_mTypeIds.IsEmpty(), (o, m) => _mTypeIds.Contains(m.MaterialTypeId))
                .WhereIF(!string.IsNullOrWhiteSpace(request.Keywords), (o, m) => m.Name.Contains(request.Keywords))
                .OrderByDescending((o, m, a, mc, ap, msc) => new { o.FirstOutDate })
                .Select((o, m, a, mc, ap, msc) => new WhoHasToolVoResponse()
                {
                    Id = o.Id,
                    TakeUserId = o.TakeUserId,
                    Name = m.Name,
                    RecommendedUsage = ap.RecommendedUsage,
                    Url = m.PhotoUrl,
                    Num = o.Num,
                    IsSampleBox = o.IsSampleBox,
                    ValidityPeriod = m.ValidityPeriod,
                    CalibrationExpirationDate = m.CalibrationExpirationDate,
                    OutOperator = o.OutOperator,
                    TakeUserName = o.TakeUserName,
                    TakeUserTeamName = o.TakeUserTeamName,
                    MCode = m.Code,
                    Sfid = m.Sfid,
                    Standard = m.MSize,
                    Model = m.MModel,
                    CheckRecord = msc == null ? null : (o.UseCount == null || o.UseCount <= 0 ? $"{msc.CheckDate.ToString("yyyy-MM-dd")}#空" : $"{msc.CheckDate.ToString("yyyy-MM-dd")}#({msc.ConclusionText.Trim()})")
                }).ToPageListAsync(request.Page, request.Size, _total, cancellationToken);
            // Collects the distinct taker ids on this page, skipping empty ones and "0", to fetch
            // phone numbers in one call.
            var _ids = _items.Where(f => !f.TakeUserId.IsEmpty() && !"0".Equals(f.TakeUserId)).Select(s => s.TakeUserId.ToLong()).Distinct().ToList();

            var _users = await _provider.GetRequiredService<IPersonnelService>().GetKeyItemsAsync(_ids, cancellationToken);
            // Each person returned is paired with every page item whose TakeUserId parses to that
            // PersonnelId, and the phone is copied onto it. Items with no returned person keep
            // their Phone as it was.
            foreach (var (user, item) in _users.SelectMany(
                user => _items.Where(f => !f.TakeUserId.IsEmpty() && f.TakeUserId.ToLong() == user.PersonnelId),
                (user, item) => (user, item)))
            {
                item.Phone = user.Phone;
            }
            return new PagedList<WhoHasToolVoResponse>()
            {
                Items = _items,
                Page = request.Page,
                PageSize = request.Size,
                Total = (int)_total
            };
        }

        /// <summary>
        /// 待出库列表出库完成
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("待出库列表出库完成")]
        [ApiDescriptionSettings(Name = "waitingOutFinish"), HttpPost, UnitOfWork]
        public async Task<bool> WaitingOutFinishAsync(WaitingOutRecordAddRequest request, CancellationToken cancellationToken = default)
        {
            // An absent request is rejected with D1002 before anything is written.
            if (!request.HasVal())
            {
                throw Oops.Oh(ErrorCode.D1002);
            }
            // The apply list is updated first, and a failure throws before any temporary record is
            // added. When there is no apply list, only the temporary record is added.
            if (request.ApplyListId.HasValue && request.ApplyListId.Value > 0)
            {
                //更新领用/借用记录中物品已领用数量
                var _applyFailed = !await SetApplyMaterialAsync(request, cancellationToken);
                if (_applyFailed)
                {
                    _logger.LogError("更新物料申请记录失败，id={Id}",request.ApplyListId);
                    throw Oops.Oh(L.Get("Apply_Set_File", "更新物料申领记录失败"));
                }
            }
            // True only when AddTempAsync returns a new id above 0. It returns 0 when the insert
            // fails, and in that case it neither throws nor touches the apply list.
            return await AddTempAsync(request, cancellationToken) > 0;
        }

        #region 出库流程

        #region 添加
        /// <summary>
        /// 添加临时出库库存
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("添加临时出库库存")]
        [ApiDescriptionSettings(Name = "addTemp"), HttpPost,UnitOfWork]
        public async Task<long> AddTempAsync(OutRecordAddRequest request, CancellationToken cancellationToken = default)
        {
            // The material must exist; otherwise the request fails before any mapping or insert.
            var _material = await _provider.GetRequiredService<ISqlSugarRepository<MaterialNameList>>().GetByIdAsync(request.MaterialNameListId, cancellationToken).ConfigureAwait(false);
            if (_material == null)
            {
                throw Oops.Oh(string.Format(L.Get("Record_Does_Not_Exist", "{0}记录不存在"), "出库物资"));
            }
            // Copies the request fields onto a new OutRecord. The fields set below then override
            // what was mapped.
            var _po = request.Adapt<OutRecord>();
            // The team lists and the held list read the material's name and type from the record.
            _po.MaterialName = _material.Name;
            _po.MaterialTypeId = _material.MaterialTypeId;
            // Type name is null when the material's type row is missing.
            _po.MaterialTypeName = (await _materialTypeRepository.GetByIdAsync(_material.MaterialTypeId, cancellationToken).ConfigureAwait(false))?.Name;
            // Needs Num, material and team already on _po, since it compares the new quantity with
            // the same team's latest issue of this material.
            await GetShouldBackNumAsync(_po, cancellationToken);

            // AfterNum is the current summary stock minus this record's Num. For example, stock 10
            // and Num 3 give 7. The summary row itself is not changed in this method.
            var _record = await _provider.GetRequiredService<ISqlSugarRepository<RealTimeSummary>>().AsQueryable().Where(g => g.MaterialNameListId == _po.MaterialNameListId).FirstAsync(cancellationToken).ConfigureAwait(false);
            _po.AfterNum = _record.Num - _po.Num;
            // SinglePrice here is the summary's PerPrice. SetAsync later computes a FIFO unit
            // price, but it writes only the columns it lists, and SinglePrice is not among them,
            // so this value is the one kept in the table.
            _po.SinglePrice = _record.PerPrice;
            _po.Type = OutRecordType.临时出库;
            _po.CreateTime = DateTime.Now;
            // Month is the creation month as a six-digit number, year times 100 plus month. The
            // month filters in the list queries compare against it.
            _po.Month = _po.CreateTime.ToString("yyyyMM").ToInt();
            // An insert failure is logged and reported as 0 rather than thrown, and the apply list
            // is then left untouched.
            if (!await _repository.InsertAsync(_po, cancellationToken))
            {
                _logger.LogError("添加临时出库库存记录失败");
                return 0;
            }

            // With an apply list, its OutCounted flag is set. Failure here only logs a warning,
            // and the new id is still returned.
            if (_po.ApplyListId.HasValue && _po.ApplyListId.Value > 0)
            {
                //修改出库用料记录出库标记
                var success = await SetApplyOutCountedAsync(_po.ApplyListId.Value, cancellationToken);
                if (!success)
                {
                    _logger.LogWarning("修正出库记录的清点状态信息失败,出库ID={id}",_po.ApplyListId.Value);
                }
            }
            return _po.Id;
        }

        /// <summary>
        /// 获取出库价值明细
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("获取出库价值明细"), ApiDescriptionSettings(Name = "DetailItems"), HttpPost, NonAction]
        public async Task<IPagedList<InventoryValueDetailResponse>> GetDetailItemsAsync(InventoryValueDetailRequest request, CancellationToken cancellationToken = default)
        {
            // Only issued (OutRecordType.出库), non-deleted rows. The month filter formats OutTime
            // as yyyyMM in SQL and compares it with the requested month formatted the same way.
            // Sorting comes from OrderBuilder using the request.
            RefAsync<int> _total = 0;
            var _items = await _repository.AsQueryable()
                .InnerJoin<MaterialNameList>((r, m) => m.Id == r.MaterialNameListId)
                .InnerJoin<MaterialType>((r, m, t) => t.Id == m.MaterialTypeId)
                .Where((r, m, t) => r.IsDelete == 0 && r.Type == OutRecordType.出库)
                .WhereIF(request.MaterialTypeId > 0, (r, m) => m.MaterialTypeId == request.MaterialTypeId)
                .WhereIF(request.FilterMonth.HasValue, r => r.OutTime.Value.ToString("yyyyMM") == request.FilterMonth.Value.ToString("yyyyMM"))
                .WhereIF(!request.KeyWord.IsEmpty(), (r, m) => SqlFunc.Contains(m.Name, request.KeyWord))
                .Select((r, m, t) => new InventoryValueDetailResponse
                {
                    Id = r.Id,
                    Name = m.Name,
                    MaterialType = t.Name,
                    Time = r.OutTime.Value,
                    Num = r.Num,
                    Unit = m.UnitName,
                    TotalValue = r.TotalPrice
                })
                .OrderBuilder(request).ToPageListAsync(request.Page, request.Size, _total, cancellationToken);

            return new PagedList<InventoryValueDetailResponse>()
            {
                Items = _items,
                Page = request.Page,
                PageSize = request.Size,
                Total = _total
            };
        }
        /// <summary>
        /// 导出出库价值明细
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("导出出库价值明细"), ApiDescriptionSettings(Name = "ExportDetailItems"), HttpPost, NonAction]
        public async Task<FileResult> ExportDetailItemsAsync(InventoryValueDetailRequest request, CancellationToken cancellationToken = default)
        {
            // Same filters and projection as GetDetailItemsAsync, with no paging, written out as
            // an Excel file.
            var _items = await _repository.AsQueryable()
                .InnerJoin<MaterialNameList>((r, m) => m.Id == r.MaterialNameListId)
                .InnerJoin<MaterialType>((r, m, t) => t.Id == m.MaterialTypeId)
                .Where((r, m, t) => r.IsDelete == 0 && r.Type == OutRecordType.出库)
                .WhereIF(request.MaterialTypeId > 0, (r, m) => m.MaterialTypeId == request.MaterialTypeId)
                .WhereIF(request.FilterMonth.HasValue, r => r.OutTime.Value.ToString("yyyyMM") == request.FilterMonth.Value.ToString("yyyyMM"))
                .WhereIF(!request.KeyWord.IsEmpty(), (r, m) => SqlFunc.Contains(m.Name, request.KeyWord))
                .Select((r, m, t) => new InventoryValueDetailResponse
                {
                    Id = r.Id,
                    Name = m.Name,
                    MaterialType = t.Name,
                    Time = r.OutTime.Value,
                    Num = r.Num,
                    Unit = m.UnitName,
                    TotalValue = r.TotalPrice
                })
                .OrderBuilder(request).ToListAsync(cancellationToken);
            return Excel(_items);
        }


        /// <summary>
        /// 分页获取指定班组下的物资统计信息
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("分页获取指定班组下的物资统计信息"), ApiDescriptionSettings(Name = "TeamMaterialStat"), HttpPost]
        public async Task<IPagedList<TeamMaterialStatResponse>> GetTeamMaterialStatAsync(TeamMaterialStatParamRequest request, CancellationToken cancellationToken = default)
        {
            // One row per issued record of the team, not a total per material. Records are kept
            // only when their material is not deleted, their type is not forbidden and their
            // category is enabled. The month filter uses the stored Month number.
            RefAsync<int> _total = 0;
            var _items = await _repository.AsQueryable()
                 .InnerJoin<MaterialNameList>((r, m) => r.MaterialNameListId == m.Id)
                 .InnerJoin<MaterialType>((r, m, t) => m.MaterialTypeId == t.Id)
                 .InnerJoin<MaterialCategory>((r, m, t, c) => m.MaterialCategoryId == c.Id)
                 .Where((r, m, t, c) => r.IsDelete == 0 && r.Type == OutRecordType.出库 && m.IsDelete == 0 && t.State != (int)StatusEnum.Forbid && c.Status == StatusEnum.Enable)
                 .Where((r, m, t, c) => r.TakeUserTeamId == request.TeamId)
                 .WhereIF(request.FilterMonth.HasValue, r => r.Month == request.FilterMonth.Value.ToString("yyyyMM").ToInt())
                 .WhereIF(request.MaterialCategoryId > 0, (r, m, t, c) => c.Id == request.MaterialCategoryId)
                 .WhereIF(request.MaterialTypeId > 0, (r, m) => m.MaterialTypeId == request.MaterialTypeId)
                 .WhereIF(!request.KeyWord.IsEmpty(), (r, m) => SqlFunc.Contains(m.Name, request.KeyWord))
                 .Select((r, m, t) => new TeamMaterialStatResponse
                 {
                     Id = r.Id,
                     Name = m.Name,
                     MaterialType = t.Name,
                     Size = m.MSize,
                     Unit = m.UnitName,
                     Num = r.Num,
                 })
                 .OrderBuilder(request).ToPageListAsync(request.Page, request.Size, _total, cancellationToken).ConfigureAwait(false);
            return new PagedList<TeamMaterialStatResponse>()
            {
                Items = _items,
                Page = request.Page,
                PageSize = request.Size,
                Total = _total
            };
        }


        /// <summary>
        /// 分页按人领取汇总获取物料出库流水
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("分页按人领取汇总获取物料出库流水")]
        [ApiDescriptionSettings(Name = "OutRecordByTakeUserItem"), HttpPost]
        public async Task<IPagedList<OutRecordByTakeUserItemResponse>> GetOutRecordByTakeUserItemPageAsync(OutRecordByTakeUserParamRequest request, CancellationToken cancellationToken = default)
        {
            RefAsync<int> _total = 0;
            // Grouped in SQL per taker (id, name, team, person code). MaterialCount is the number
            // of distinct materials that person took. TakeUserName must match exactly, unlike the
            // partial match in GetTempListAsync.
            var _items = await _repository.AsQueryable()
                .InnerJoin<MaterialNameList>((o, m) => m.Id == o.MaterialNameListId)
                .Where((o, m) => o.IsDelete == 0 && o.Type == OutRecordType.出库)
                .Where((o, m) => o.TakeUserTeamId == request.TeamId)
                .WhereIF(request.FilterMonth.HasValue, (o, m) => o.Month == request.FilterMonth.Value.ToString("yyyyMM").ToInt())
                .WhereIF(request.MaterialNameListId > 0, (o, m) => o.MaterialNameListId == request.MaterialNameListId)
                .WhereIF(!request.TakeUserName.IsEmpty(), (o, m) => o.TakeUserName == request.TakeUserName)
                .GroupBy((o, m) => new { o.TakeUserId, o.TakeUserName, o.TakeUserTeamId, o.TakeUserPerCode })
                .Select((o, m) => new OutRecordByTakeUserItemResponse
                {
                    TakeUserId = o.TakeUserId,
                    UserName = o.TakeUserName,
                    TeamId = o.TakeUserTeamId,
                    PerCode = o.TakeUserPerCode,
                    MaterialCount = SqlFunc.AggregateDistinctCount(o.MaterialNameListId),
                })
                .OrderBuilder(request)
                .ToPageListAsync(request.Page, request.Size, _total, cancellationToken).ConfigureAwait(false);
            return new PagedList<OutRecordByTakeUserItemResponse>()
            {
                Items = _items,
                Page = request.Page,
                PageSize = request.Size,
                Total = (int)_total
            };
        }

        /// <summary>
        /// 依据批次号获取出库记录列表
        /// </summary>
        /// <param name="batchNo"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("依据批次号获取出库记录列表"), ApiDescriptionSettings(Name = "getOutListByBatchNo"), HttpGet]
        public async Task<IEnumerable<OutListVoResponse>> GetOutListByBatchNoAsync(string batchNo, CancellationToken cancellationToken = default)
        {
            // Every record from one OutAsync call shares a batch number, so this returns that
            // whole issue.
            var _items = await _repository.AsQueryable()
                                .Where(it => it.BatchNo == batchNo)
                                .Select<OutListVoResponse>()
                                .ToListAsync(cancellationToken).ConfigureAwait(false);

            foreach (var item in _items)
            {
                // The three Out values are divided by 100 before return; for example, a stored 725
                // becomes 7.25. Null stays null.
                item.OutWapna = item.OutWapna.HasValue ? item.OutWapna.Value / 100 : null;

                item.OutPH = item.OutPH.HasValue ? item.OutPH.Value / 100 : null;

                item.OutDryvapors = item.OutDryvapors.HasValue ? item.OutDryvapors.Value / 100 : null;
            }
            // Location text is filled from the location service after scaling, for every item that
            // has location entries.
            await FullLocationShowTxtAsync(_items, cancellationToken).ConfigureAwait(false);
            return _items;
        }

        /// <summary>
        /// 为集合全量设置LocationShowTxt属性
        /// </summary>
        /// <param name="items"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task FullLocationShowTxtAsync(List<OutListVoResponse> items, CancellationToken cancellationToken = default)
        {
            // Sends each item's id with its location entries to the location service and gets
            // back, per id, a list of LocationItem.
            var locationService = _provider.GetRequiredService<ILocationService>();
            var results = await locationService.GetLocationDescAsync(items.Where(g => g.LocationItems.HasVal()).Select(s => new ValueText<long, List<LocationItem>> { Value = s.Id, Text = s.LocationItems }).ToList(), cancellationToken);
            // With no results, the items keep whatever LocationShowTxt they already had.
            if (!results.HasVal()) return;

            foreach (var result in results.Where(g => g.Text.HasVal()).SelectMany(
                result => items.Where(g => g.Id == result.Value),
                (result, item) => (result, item)))
            {
                // Each location becomes "Name(Num)", or "unknown(Id)" when the name is "unknown",
                // joined by ";". For example, two places with counts 2 and 1 give "A(2);B(1)".
                // Items without a returned entry keep their old text.
                result.item.LocationShowTxt = string.Join(";", result.result.Text.Select(s => $"{s.Name}({("unknown".Equals(s.Name) ? s.Id : s.Num)})"));
            }
        }
        /// <summary>
        /// 获取暂存状态（也即待出库物料）
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("获取暂存状态（也即待出库物料）"), ApiDescriptionSettings(Name = "getTempList"), HttpPost]
        public async Task<IPagedList<OutListVoResponse>> GetTempListAsync(OutRecordTempListQueryParamRequest request, CancellationToken cancellationToken = default)
        {
            // Lists temporary records whose delete flag is not 1. The team is compared as a
            // string, the taker name matches by containment, and the keyword is searched across
            // batch, apply type, material name, code, receiver, taker, standard and model.
            RefAsync<int> _total = 0;
            var _items = await _repository.AsQueryable().Where(it => it.Type == OutRecordType.临时出库 && it.IsDelete != 1)
                .WhereIF(request.MaterialTypeId > 0, it => it.MaterialTypeId == request.MaterialTypeId)
                .WhereIF(request.TakeUserTeamId > 0, it => it.TakeUserTeamId == request.TakeUserTeamId.ToString())
                .WhereIF(!request.TakeUserName.IsEmpty(), it => it.TakeUserName.Contains(request.TakeUserName))
                .WhereIF(request.FilterMonth.HasValue, it => it.IsDelete == 0 && it.Type == OutRecordType.临时出库 && it.Month == request.FilterMonth.Value.ToString("yyyyMM").ToInt())
                .WhereIF(!string.IsNullOrWhiteSpace(request.KeyWord), it => it.BatchNo.Contains(request.KeyWord) || it.ApplyTypeName.Contains(request.KeyWord)
                || it.MaterialName.Contains(request.KeyWord) || it.MaterialNameListCode.Contains(request.KeyWord)
                || it.ReceiveUserName.Contains(request.KeyWord) || it.TakeUserName.Contains(request.KeyWord)
                || it.MaterialNameStandard.Contains(request.KeyWord) || it.MaterialNameModel.Contains(request.KeyWord)
                )
                .Select<OutListVoResponse>().ToPageListAsync(request.Page, request.Size, _total, cancellationToken);
            foreach (var item in _items)
            {
                if (item.LocationItems.HasVal())
                {
                    // Builds the location text from the record's own entries first, in the same
                    // "Name(Num)" format. FullLocationShowTxtAsync below replaces it wherever the
                    // service returns data.
                    item.LocationShowTxt = string.Join(";", item.LocationItems.Select(s => $"{s.Name}({("unknown".Equals(s.Name) ? s.Id : s.Num)})"));
                }

                item.OutWapna = item.OutWapna.HasValue ? item.OutWapna.Value / 100 : null;

                item.OutPH = item.OutPH.HasValue ? item.OutPH.Value / 100 : null;

                item.OutDryvapors = item.OutDryvapors.HasValue ? item.OutDryvapors.Value / 100 : null;
            }

            await FullLocationShowTxtAsync(_items, cancellationToken).ConfigureAwait(false);
            // Must run after paging, because it only annotates the items already on this page.
            await FullDamageLocationAsync(_items, cancellationToken).ConfigureAwait(false);

            return new PagedList<OutListVoResponse>()
            {
                Items = _items,
                Page = request.Page,
                PageSize = request.Size,
                Total = (int)_total
            };
        }

        /// <summary>
        /// 为集合全量设置RecommendDamageLocationList属性
        /// </summary>
        /// <param name="items"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task FullDamageLocationAsync(List<OutListVoResponse> items, CancellationToken cancellationToken = default)
        {
            // Each item's single DamageLocationItems entry is wrapped in a one-element list for
            // the location service. The returned list replaces RecommendDamageLocationList for
            // items whose id comes back with entries.
            var locationService = _provider.GetRequiredService<ILocationService>();
            var results = await locationService.GetLocationDescAsync(items.Where(g => g.DamageLocationItems.HasVal()).Select(s => new ValueText<long, List<LocationItem>> { Value = s.Id, Text = [s.DamageLocationItems] }).ToList(), cancellationToken);
            if(!results.HasVal()) return;
            foreach (var result in results.Where(g => g.Text.HasVal()).SelectMany(
                result => items.Where(g => g.Id == result.Value),
                (result, item) => (result, item)))
            {
                result.item.RecommendDamageLocationList = result.result.Text;
            }
        }

        /// <summary>
        /// 依据id删除暂存状态的出库记录
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("依据id删除暂存状态的出库记录"), ApiDescriptionSettings(Name = "delete"), HttpPost]
        public async Task<bool> SetDeleteAsync([FromBody] KeyValuePair<long, bool> request, CancellationToken cancellationToken = default)
        {
            // request.Key is the record id, and it must be above 0. request.Value true means mark
            // as deleted, false means restore.
            if (!request.HasVal() || request.Key <= 0)
            {
                throw Oops.Oh(ErrorCode.D1002);
            }
            var _any = await _repository.GetByIdAsync(request.Key, cancellationToken).ConfigureAwait(false);
            if (!_any.HasVal())
            {
                throw Oops.Oh(ErrorCode.D1005);
            }

            // If the flag already matches the request, true is returned without the type check, so
            // repeating a call succeeds.
            if (_any.IsDelete == (request.Value ? 1 : 0))
            {
                return true;
            }

            // Only temporary records may change their delete flag. Issued records are refused with
            // an error.
            if (_any.Type != OutRecordType.临时出库)
            {
                throw Oops.Oh(L.Get("Out_Record_NotTemp_State", "非暂存状态的出库记录无法删除!"));
            }
            _any.IsDelete = (request.Value ? 1 : 0);
            // Writes only the IsDelete column and reports success when at least one row changed.
            return await _repository.AsUpdateable(_any).UpdateColumns(it => it.IsDelete).ExecuteCommandAsync(cancellationToken).ConfigureAwait(false) > 0;
        }

        /// <summary>
        /// 分页获取以旧换新的出库记录
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("分页获取以旧换新的出库记录"), ApiDescriptionSettings(Name = "getTradeInPage"), HttpPost]
        public async Task<IPagedList<TradeInPageVoResponse>> GetTradeInPageAsync(TradeInPageRequest request, CancellationToken cancellationToken = default)
        {
            // Type ids are expanded through GetPidListAsync over enabled types only when
            // MaterialTypeId is given.
            RefAsync<int> _total = 0;
            List<long>? _mTypeIds = null;
            if (!request.MaterialTypeId.IsEmpty())
            {
                _mTypeIds = await _materialTypeRepository.AsQueryable().Where(it => it.State == (int)StatusEnum.Enable).Select(it => new { it.Id, it.ParentId }).GetPidListAsync(request.MaterialTypeId, cancellationToken).ConfigureAwait(false);
            }
            // Each inner join also tests IsTradeIn == 1, so only those rows survive. The filter
            // also requires the record not deleted, not traded out, and ChangeOldNum above 0. The
            // type filter accepts a match on either the inbound record's type or the apply list's
            // type.
            var _items = await _repository.AsQueryable().InnerJoin<Laboratory>((o, l) => o.LaboratoryId == l.Id)
                .InnerJoin<InRecord>((o, l, i) => o.IsTradeIn == 1 && i.Id == o.ChangeOldInstockId)
                .InnerJoin<ApplyList>((o, l, i, al) => o.IsTradeIn == 1 && o.ApplyListId == al.Id)
                .InnerJoin<MaterialType>((o, l, i, al, t) => o.IsTradeIn == 1 && t.Id == i.MaterialTypeId)
                .InnerJoin<MaterialType>((o, l, i, al, t, t1) => o.IsTradeIn == 1 && t1.Id == al.MaterialTypeId)
                .Where((o, l, i, a, t, t1) => o.IsDelete == 0 && o.IsTradeIn != 0 && o.IsTradeOut == 0 && o.ChangeOldNum > 0)
                .WhereIF(request.IsRepair.HasValue, (o, l, i, a, t, t1) => i.IsRepair == (request.IsRepair == true ? 1 : 0))
                .WhereIF(request.LaboratoryId > 0, (o, l, i, a, t, t1) => o.LaboratoryId == request.LaboratoryId)
                .WhereIF(_mTypeIds.IsNotEmpty(), (o, l, i, a, t, t1) => _mTypeIds.Contains(t.Id) || _mTypeIds.Contains(t1.Id))
                .Select((o, l, i, a, t, t1) => new TradeInPageVoResponse()
                {
                    Id = o.Id,
                    LaboratoryName = l.Name,
                    MaterialName = a.MaterialName,
                    MaterialTypeName = t.Id == 0 ? t1.Name : t.Name,
                    IsTradeIn = o.IsTradeIn,
                    ApplyListId = o.ApplyListId,
                    Num = o.ChangeOldNum,
                    ApplyName = i.ApplyName,
                    CreateTime = o.CreateTime,
                }).MergeTable()
                .OrderByDescending(it => it.CreateTime)
                .ToPageListAsync(request.Page, request.Size, _total, cancellationToken);
            return new PagedList<TradeInPageVoResponse>()
            {
                Items = _items,
                Page = request.Page,
                PageSize = request.Size,
                Total = (int)_total
            };
        }

        /// <summary>
        /// 导出以旧换新的出库记录
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("导出以旧换新的出库记录"), ApiDescriptionSettings(Name = "ExportTradeInPage"), HttpPost]
        public async Task<FileResult> ExportTradeInPageAsync(TradeInPageRequest request, CancellationToken cancellationToken = default)
        {
            // Type ids are expanded only when MaterialTypeId is given, as in the paged version.
            List<long>? _mTypeIds = null;
            if (!request.MaterialTypeId.IsEmpty())
            {
                _mTypeIds = await _materialTypeRepository.AsQueryable().Where(it => it.State == (int)StatusEnum.Enable).Select(it => new { it.Id, it.ParentId }).GetPidListAsync(request.MaterialTypeId, cancellationToken).ConfigureAwait(false);
            }
            // Unlike GetTradeInPageAsync, the join conditions here do not test IsTradeIn. The
            // WHERE clause's IsTradeIn != 0 is the only trade-in filter, and all matching rows are
            // exported without paging.
            var _items = await _repository.AsQueryable().InnerJoin<Laboratory>((o, l) => o.LaboratoryId == l.Id)
                .InnerJoin<InRecord>((o, l, i) => o.ChangeOldInstockId == i.Id)
                .InnerJoin<ApplyList>((o, l, i, al) => o.ApplyListId == al.Id)
                .InnerJoin<MaterialType>((o, l, i, al, t) => t.Id == i.MaterialTypeId)
                .InnerJoin<MaterialType>((o, l, i, al, t, t1) => t1.Id == al.MaterialTypeId)
                .Where((o, l, i, a, t, t1) => o.IsDelete == 0 && o.IsTradeIn != 0 && o.IsTradeOut == 0 && o.ChangeOldNum > 0)
                .WhereIF(request.IsRepair.HasValue, (o, l, i, a, t, t1) => i.IsRepair == (request.IsRepair == true ? 1 : 0))
                .WhereIF(request.LaboratoryId > 0, (o, l, i, a, t, t1) => o.LaboratoryId == request.LaboratoryId)
                .WhereIF(_mTypeIds.IsNotEmpty(), (o, l, i, a, t, t1) => _mTypeIds.Contains(t.Id) || _mTypeIds.Contains(t1.Id))
                .Select((o, l, i, a, t, t1) => new TradeInPageVoResponse()
                {
                    Id = o.Id,
                    LaboratoryName = l.Name,
                    MaterialName = a.MaterialName,
                    MaterialTypeName = t.Id == 0 ? t1.Name : t.Name,
                    IsTradeIn = o.IsTradeIn,
                    ApplyListId = o.ApplyListId,
                    Num = o.ChangeOldNum,
                    ApplyName = i.ApplyName,
                    CreateTime = o.CreateTime,
                }).MergeTable()
                .OrderByDescending(it => it.CreateTime)
                .ToListAsync(cancellationToken).ConfigureAwait(false);
            return Excel(_items);
        }


        /// <summary>
        /// 导出出库流水记录
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("导出出库流水记录"), ApiDescriptionSettings(Name = "Export"), HttpPost]
        public async Task<FileResult> ExportOutRecordFlowAsync(PageOutRecordRequest request, CancellationToken cancellationToken = default)
        {
            // Here type and category id lists are always built, even for id 0, but each one only
            // filters when its request id is above 0.
            var _mTypeIds = await _materialTypeRepository.AsQueryable().Select(it => new { it.Id, it.ParentId }).GetPidListAsync(request.MaterialTypeId, cancellationToken).ConfigureAwait(false);
            List<long> allLevelCategoryIds = null;
            int? month = null;
            if (request.FilterMonth.HasValue)
            {
                month = request.FilterMonth.Value.ToString("yyyyMM").ToInt();
            }
            allLevelCategoryIds = await _provider.GetRequiredService<ISqlSugarRepository<MaterialCategory>>().AsQueryable().Select(it => new { it.Id, it.Pid }).GetPidListAsync(request.MaterialCategoryId, cancellationToken).ConfigureAwait(false);
            // Covers both issued and temporary records unless request.Type narrows them. Rows are
            // filtered on the material's delete flag, not on the out record's own delete flag. The
            // keyword matches material code, name, size or model.
            var _items = await _repository.AsQueryable()
                .InnerJoin<MaterialNameList>((o, m) => m.Id == o.MaterialNameListId)
                .InnerJoin<MaterialType>((o, m, t) => m.MaterialTypeId == t.Id)
                .InnerJoin<MaterialCategory>((o, m, t, c) => m.MaterialCategoryId == c.Id)
                .Where((o, m, t, c) => o.Type == OutRecordType.出库 || o.Type == OutRecordType.临时出库)
                 .WhereIF(month != null, (o, m, t, c) => o.Month == month)
                .WhereIF(request.MaterialCategoryId > 0, (o, m, t, c) => allLevelCategoryIds.Contains(c.Id))
                .WhereIF(request.MaterialTypeId > 0, (o, m, t, c) => _mTypeIds.Contains(t.Id))
                .WhereIF(request.MaterialNameListId > 0, (o, m) => o.MaterialNameListId == request.MaterialNameListId)
                .WhereIF(request.Type > 0, r => r.Type == request.Type)
                .WhereIF(request.TakeUserTeamId > 0, o => o.TakeUserTeamId == request.TakeUserTeamId.ToString())
                .Where((o, m) => m.IsDelete == 0)
                 .WhereIF(!request.KeyWord.IsEmpty(), (o, m, t, c) =>
                SqlFunc.Contains(m.Code, request.KeyWord) ||
                SqlFunc.Contains(m.Name, request.KeyWord) ||
                SqlFunc.Contains(m.MSize, request.KeyWord) ||
                SqlFunc.Contains(m.MModel, request.KeyWord)
                )
                .OrderBuilder(request)
                .Select<OutRecordItemResponse>()
                .ToListAsync(cancellationToken).ConfigureAwait(false);
            return Excel(_items);
        }

        /// <summary>
        /// 获取班组消耗详情列表
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("获取班组消耗详情列表"), ApiDescriptionSettings(Name = "TeamConsumptionDetail"), HttpPost]
        public async Task<IPagedList<TeamConsumptionDetailResponse>> GetTeamConsumptionDetailPageAsync(MaterialConsumptionStatRequest request, CancellationToken cancellationToken = default)
        {
            // Only issued records are included. Month filters only when it is above 0, and the
            // team is compared as a string id.
            RefAsync<int> _total = 0;
            var _items = await _repository.AsQueryable()
                .InnerJoin<MaterialNameList>((o, m) => m.Id == o.MaterialNameListId)
                .InnerJoin<MaterialType>((o, m, t) => t.Id == m.MaterialTypeId)
                .Where(o => o.Type == OutRecordType.出库)
                .WhereIF(request.Month.HasValue && request.Month > 0, o => o.Month == request.Month.Value)
                .WhereIF(request.MaterialId > 0, o => o.MaterialNameListId == request.MaterialId)
                .WhereIF(!request.TakeUserTeamId.IsEmpty(), o => o.TakeUserTeamId == request.TakeUserTeamId)
                .Select((o, m, t) => new TeamConsumptionDetailResponse
                {
                    TakeUserTeamId = o.TakeUserTeamId,
                    TakeUserTeamName = o.TakeUserTeamName,
                    MaterialId = m.Id,
                    MCode = m.Code,
                    MName = m.Name,
                    MSize = m.MSize,
                    UnitName = m.UnitName,
                    MTypeName = t.Name,
                    Num = o.Num,
                    TotalBackNum = o.TotalBackNum,
                    OutTime = o.OutTime,
                    TakeUserName = o.TakeUserName,
                    UseBy = o.UseBy
                })
                .ToPageListAsync(request.Page, request.Size, _total, cancellationToken).ConfigureAwait(false);
            return new PagedList<TeamConsumptionDetailResponse>()
            {
                Items = _items,
                Page = request.Page,
                PageSize = request.Size,
                Total = (int)_total
            };
        }

        /// <summary>
        /// 导出班组消耗详情列表
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("导出班组消耗详情列表"), ApiDescriptionSettings(Name = "ExportTeamConsumptionDetail"), HttpPost]
        public async Task<FileResult> ExportTeamConsumptionDetailAsync(MaterialConsumptionStatRequest request, CancellationToken cancellationToken = default)
        {
            // Same filters as the paged version, with no paging. The ids are left out of the
            // projection, so they are absent from the exported file.
            var _items = await _repository.AsQueryable()
                .InnerJoin<MaterialNameList>((o, m) => m.Id == o.MaterialNameListId)
                .InnerJoin<MaterialType>((o, m, t) => t.Id == m.MaterialTypeId)
                .Where(o => o.Type == OutRecordType.出库)
                .WhereIF(request.Month.HasValue && request.Month > 0, o => o.Month == request.Month.Value)
                .WhereIF(request.MaterialId > 0, o => o.MaterialNameListId == request.MaterialId)
                .WhereIF(!request.TakeUserTeamId.IsEmpty(), o => o.TakeUserTeamId == request.TakeUserTeamId)
                .Select((o, m, t) => new TeamConsumptionDetailResponse
                {
                    TakeUserTeamName = o.TakeUserTeamName,
                    MCode = m.Code,
                    MName = m.Name,
                    MSize = m.MSize,
                    UnitName = m.UnitName,
                    MTypeName = t.Name,
                    Num = o.Num,
                    TotalBackNum = o.TotalBackNum,
                    OutTime = o.OutTime,
                    TakeUserName = o.TakeUserName,
                    UseBy = o.UseBy
                })
                .ToListAsync(cancellationToken).ConfigureAwait(false);
            return Excel(_items);
        }

        #endregion

        #endregion
        /// <summary>
        /// 获取单条出库记录对象实例
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [ApiDescriptionSettings(Name = "Get"), HttpGet]
        [DisplayName("获取单条出库记录对象实例")]
        public virtual Task<OutRecordResponse> GetAsync([FromQuery] KeyOutRecordRequest request, CancellationToken cancellationToken = default)
        {
            // A null request is rejected. Otherwise the first row with the id is mapped to
            // OutRecordResponse.
            if (request is null) throw Oops.Oh(ErrorCode.D1002);
            return _repository
                .AsQueryable()
                .Where(x => x.Id == request.Id)
                .Select<OutRecordResponse>()
                .FirstAsync(cancellationToken);
        }

        /// <summary>
        /// 设置出库记录
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [ApiDescriptionSettings(Name = "Set"), HttpPost]
        [DisplayName("设置出库记录")]
        public virtual async Task<bool> SetAsync(SetOutRecordRequest request, CancellationToken cancellationToken = default)
        {
            // Updates when the id is above 0 and already stored. Otherwise it inserts, including
            // when a positive id has no stored row.
            if (request is null) throw Oops.Oh(ErrorCode.D1002);

            var isUpdate = false;

            if (request.Id > 0)
            {
                isUpdate = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
            }

            if (isUpdate)
            {
                // UpdateAsync skips null properties of the request, so only non-null fields
                // overwrite the stored row.
                return await UpdateAsync(request, cancellationToken);
            }
            else
            {
                return (await AddAsync(request, cancellationToken)).Item1;
            }
        }

        /// <summary>
        /// 同步出库记录
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [NonAction, DisplayName("同步出库记录")]
        public virtual async Task<bool> SyncAsync(SyncRequest<SetOutRecordRequest> request, CancellationToken cancellationToken = default)
        {
            // Starts as a failure and becomes a success only on a finished delete, update or
            // insert.
            SyncResult result = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            if (request.IsDeleted && request.BusinessId > 0)
            {
                // A row that is already gone locally counts as deleted, so a redelivered delete succeeds.
                var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
                result = !exists || await DeleteAsync(new KeyOutRecordRequest
                {
                    Id = request.BusinessId
                }, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else if (!request.IsDeleted && request.Data.HasVal())
            {
                // The caller's BusinessId wins over any id inside Data, so the same stored row is
                // targeted on every delivery.
                if (request.BusinessId > 0)
                {
                    request.Data.Id = request.BusinessId;
                }
                var isUpdate = request.Data.Id > 0;
                if (isUpdate)
                {
                    isUpdate = await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);
                }
                // An existing row is updated, and BusinessId is set to its id for the published
                // result.
                if (isUpdate)
                {
                    request.BusinessId = request.Data.Id;
                    result = await UpdateAsync(request.Data, cancellationToken)
                        ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                        : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
                }
                else
                {
                    // An insert reports the new id back through BusinessId only on success.
                    var item = await AddAsync(request.Data, cancellationToken);
                    if (item.Item1)
                    {
                        request.BusinessId = item.Item2;
                    }
                    result = item.Item1
                        ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                        : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
                }
            }
            // Only successes with a ResultEventId are published. Failures, and successes without
            // an event id, return false and publish nothing.
            if (result is not null && result.SyncStatus == SyncStatus.Success && !string.IsNullOrWhiteSpace(request.ResultEventId))
            {
                await MessageCenter.PublishSyncResultAsync(request.ResultEventId, result, cancellationToken);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 删除出库记录
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [DisplayName("删除出库记录"), NonAction]
        public virtual async Task<bool> DeleteAsync([FromQuery] KeyOutRecordRequest request, CancellationToken cancellationToken = default)
        {
            // Deletes the row permanently, not by flag. A missing id throws D1005, which is why
            // SyncAsync checks existence first.
            if (request is null) throw Oops.Oh(ErrorCode.D1002);

            if (!await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken))
            {
                throw Oops.Oh(ErrorCode.D1005);
            }

            return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
        }

        /// <summary>
        /// 添加出库记录
        /// <para>1，不允许手动修改创建时间</para>
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<(bool, long)> AddAsync(SetOutRecordRequest request, CancellationToken cancellationToken = default)
        {
            if (request is null) throw Oops.Oh(ErrorCode.D1002);

            // Success means the insert succeeded and the record then has an id above 0. Otherwise
            // it returns false with id 0.
            var item = request.Adapt<OutRecord>();
            var result = false;
            if (item.HasVal())
            {
                if (await _repository.InsertAsync(item, cancellationToken))
                {
                    result = item.Id > 0;
                }
            }
            return (result, result ? item.Id : 0);
        }

        /// <summary>
        /// 修改出库记录
        /// <para>1，不允许手动修改创建时间</para>
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<bool> UpdateAsync(SetOutRecordRequest request, CancellationToken cancellationToken = default)
        {
            if (request is null) throw Oops.Oh(ErrorCode.D1002);

            var item = request.Adapt<OutRecord>();
            var result = false;
            if (item.HasVal())
            {
                // IgnoreColumns(true) leaves out null properties, so a null field keeps its stored
                // value. Non-null values, including zeros, are written.
                result = await _repository.AsUpdateable(item).IgnoreColumns(true).ExecuteCommandAsync(cancellationToken) > 0;
            }
            return result;
        }

        /// <summary>
        /// 更新领用申请记录中的物品已领用数量
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<bool> SetApplyMaterialAsync(WaitingOutRecordAddRequest request, CancellationToken cancellationToken = default)
        {
            // Passes the request straight to the apply list service, which does the counting. True
            // means it succeeded.
            return await _provider.GetRequiredService<IApplyListService>().SetApplyMaterialAsync(request, cancellationToken);
        }

        /// <summary>
        /// 添加出库记录时获取应归还数量
        /// </summary>
        /// <param name="model"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task GetShouldBackNumAsync(OutRecord model, CancellationToken cancellationToken = default)
        {
            // Looks up the same team's newest non-deleted issue of this material. What it still
            // owes is Num minus TotalBackNum, and the new record owes at most that. For example,
            // an earlier Num 5 with 2 returned leaves 3; a new Num 4 gets ShouldBackNum 3, and a
            // new Num 2 gets 2. With no earlier issue it is 0.
            var it = await _repository.AsQueryable().Where(g => g.IsDelete == 0 && g.MaterialNameListId == model.MaterialNameListId && g.TakeUserTeamId == model.TakeUserTeamId && g.Type == OutRecordType.出库).OrderByDescending(g => g.CreateTime).FirstAsync(cancellationToken).ConfigureAwait(false);
            model.ShouldBackNum = 0;
            if (it.HasVal())
            {
                var num = it.Num - it.TotalBackNum;
                model.ShouldBackNum = model.Num < num ? model.Num : num;
            }
        }

        /// <summary>
        /// 设置出库记录信息
        /// </summary>
        /// <param name="record"></param>
        /// <param name="batchNo"></param>
        /// <param name="outTime"></param>
        /// <param name="orderId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<bool> SetAsync(OutRecord record, string batchNo, DateTime outTime, long orderId, CancellationToken cancellationToken = default)
        {
            //先计算价格
            record.BatchNo = batchNo;
            // Price must be computed before the update because TotalPrice and the remark come from
            // the FIFO walk. Only the listed columns are written, so other changes on the record
            // stay in memory only.
            record.Type = OutRecordType.出库;
            record.OutTime = outTime;
            var (totalPrice, singlePrice, remark) = await SetRecordPointerAsync(record.MaterialNameListId, record.Num, cancellationToken).ConfigureAwait(false);
            record.SinglePrice = singlePrice;
            record.TotalPrice = totalPrice;
            record.TotalPriceCalcRemark = remark;
            record.OrderId = orderId;
            return await _repository.AsUpdateable(record).UpdateColumns(it => new
            {
                it.BatchNo,
                it.Type,
                it.OutTime,
                it.TotalPrice,
                it.TotalPriceCalcRemark,
                it.OrderId
            }).ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);

        }

        /// <summary>
        /// 添加库存实时明细
        /// </summary>
        /// <param name="service"></param>
        /// <param name="record"></param>
        /// <returns></returns>
        private Task<bool> AddDetailAsync(IRealTimeDetailService service, OutRecord record, CancellationToken cancellationToken = default)
        {
            // LocationDesc holds a JSON list of LocationItem. An empty or whitespace value sends
            // an empty list instead of being parsed.
            return service.AddDetailByOutRecordAsync(new AddRealTimeDetailRequest
            {
                Id = record.Id,
                MaterialNameListId = record.MaterialNameListId,
                Price = record.TotalPrice,
                Num = record.Num,
                LocationItems = string.IsNullOrWhiteSpace(record.LocationDesc) ? [] : JsonConvert.DeserializeObject<List<LocationItem>>(record.LocationDesc, JsonConstant.CacheSerializerSettings),
            }, cancellationToken);
        }

        /// <summary>
        /// 计算价格
        /// </summary>
        /// <param name="materialNameListId"></param>
        /// <param name="num"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<(decimal TotalValue, decimal SinglePrice, string Remark)> SetRecordPointerAsync(long materialNameListId, decimal num, CancellationToken cancellationToken = default)
        {
            #region 计算价格根据FIFO
            // FIFO costing starts from the material's pointer row, which may be absent.
            // _singlePrice, the returned unit price, is the pointer's price when there is one, or
            // else the first priced inbound record met.
            var _first = await _realInRecordPointerRepository.AsQueryable().Where(g => g.MaterialNameListId == materialNameListId).FirstAsync(cancellationToken).ConfigureAwait(false);
            decimal _totalPrice = 0;
            List<string> _feeLogic = new List<string>();
            long _nextInRecordId = 0;
            decimal _singlePrice = 0;
            if (_first.HasVal())
            {
                _singlePrice = _first.SinglePrice;
                // The pointer's balance covers up to num units at its price. For example, balance
                // 10 at price 2 with num 4 charges 4*2=8.
                var _num = _first.BalanceNum >= num ? num : _first.BalanceNum;
                _totalPrice = _num * _first.SinglePrice;
                _feeLogic.Add($"（{(_first.BalanceNum >= num ? num : _first.BalanceNum)}*{_first.SinglePrice}）");
                // From here num is the balance left after this issue. A negative value is the
                // shortfall that later inbound records must cover.
                num = _first.BalanceNum - num;
                // The pointer alone covers the issue. A positive remainder becomes its new
                // balance, for example 10-4 leaves 6. The remark then has one term only, such as
                // 【（4*2）】.
                if (num >= 0)
                {
                    if (num > 0)
                    {
                        _first.BalanceNum = num;
                    }
                    else
                    {
                        // An exact use-up moves the pointer to the earliest later inbound record
                        // (type 入库, Num above 0, id above the current one) with its full quantity.
                        // With none, the balance becomes 0 and the old inbound id is kept.
                        var _in = await _inRecordRepository
                            .AsQueryable()
                            .Where(g => (int)g.Type == (int)InRecordType.入库 && g.Num > 0 && g.Id > _first.InRecordId && g.MaterialNameListId == materialNameListId)
                            .Select(g => new { g.Id, g.Num, g.SinglePrice, g.InDate })
                            .OrderBy(g => g.InDate)
                            .FirstAsync(cancellationToken).ConfigureAwait(false);
                        if (_in.HasVal())
                        {
                            _first.BalanceNum = _in.Num;
                            _first.InRecordId = _in.Id;
                            _first.SinglePrice = _in.SinglePrice ?? 0;
                        }
                        else
                        {
                            _first.BalanceNum = 0;
                        }
                    }
                    // A failed pointer write throws, ending the issue of this record.
                    if (await _realInRecordPointerRepository.AsUpdateable(_first).UpdateColumns(it => new { it.InRecordId, it.BalanceNum, it.SinglePrice })
                        .ExecuteCommandAsync(cancellationToken).ConfigureAwait(false) <= 0)
                    {
                        throw Oops.Oh(string.Format(L.Get("Material_Out_Fill", "物料出库失败{0}"), ""));
                    }
                    return (_totalPrice, _singlePrice, $"物资出库总价值计算公式：【{_feeLogic[0]}】");
                }
                // Shortfall: later inbound records are searched after the current one, and the
                // pointer's balance temporarily holds the negative remainder.
                _nextInRecordId = _first.InRecordId;
                _first.BalanceNum = num;
            }
            var _hasFirst = _first.HasVal();
            // With no pointer yet, a new one for this material is built. The search then starts
            // from inbound id 0 and must cover the whole requested quantity.
            _first = _hasFirst ? _first : new RealInRecordPointer
            {
                MaterialNameListId = materialNameListId,
            };
            RefAsync<int> totalNumber = 0;
            var _pageIndex = 1;
            // Makes the shortfall positive. For example, balance 3 with num 5 left -2, so 2 units
            // are still to be priced.
            num = Math.Abs(num);
            while (_pageIndex > 0)
            {
                // Walks the material's inbound records ten at a time in InDate order, stopping
                // when a page comes back empty.
                var _list =
                    await _inRecordRepository
                        .AsQueryable()
                        .Where(g => (int)g.Type == (int)InRecordType.入库 && g.Num > 0 && g.Id > _nextInRecordId && g.MaterialNameListId == materialNameListId)
                        .OrderBy(g => g.InDate)
                        .ToPageListAsync(_pageIndex, 10, totalNumber, cancellationToken).ConfigureAwait(false);
                if (!_list.HasVal())
                {
                    break;
                }
                // Each record charges min(its Num, what is left) at its price. The pointer then
                // moves onto it, with balance equal to its Num minus what was left. For example,
                // with 2 left and a record of 10 at price 3, it adds 2*3=6 and stops with balance
                // 8.
                if (num > 0)
                {
                    foreach (var it in _list)
                    {
                        if (it.SinglePrice.HasValue)
                        {
                            if (_singlePrice <= 0)
                            {
                                _singlePrice = it.SinglePrice.Value;
                            }
                            _totalPrice += (it.Num >= num ? num : it.Num) * it.SinglePrice.Value;
                            _feeLogic.Add($"（{(it.Num >= num ? num : it.Num)}*{it.SinglePrice.Value}）");
                        }
                        // A record smaller than what is left gives a negative balance, and the
                        // loop continues with the absolute value. An exact match leaves 0, so the
                        // next record is charged 0 and becomes the pointer with its full quantity.
                        num = it.Num - num;
                        _first.InRecordId = it.Id;
                        _first.SinglePrice = it.SinglePrice ?? 0;
                        _first.BalanceNum = num;
                        if (num > 0)
                        {
                            _pageIndex = -1;
                            break;
                        }
                        num = Math.Abs(num);
                    }
                    // The page number only advances when the whole page was used up. -1 ends the
                    // outer loop.
                    if (_pageIndex > 0)
                    {
                        _pageIndex++;
                    }
                }
                else
                {
                    // Nothing is left to price, for example a new pointer with a requested
                    // quantity of 0. The pointer is set to the first inbound record with its full
                    // quantity.
                    var _it = _list.FirstOrDefault();
                    _first.InRecordId = _it.Id;
                    _first.BalanceNum = _it.Num;
                    _first.SinglePrice = _it.SinglePrice ?? 0;
                    break;
                }
            }

            // A negative balance here means inbound records ran out. The uncovered units are
            // charged at the last pointer price. For example, balance 3 at price 2 with num 5 and
            // no more stock gives 6+2*2=10, and the pointer is saved with balance -2.
            if (_first.BalanceNum < 0)
            {
                _totalPrice += num * _first.SinglePrice;
                _feeLogic.Add($"（{num * _first.SinglePrice}={num}*{_first.SinglePrice}（库存不足部分））");
            }
            // An existing pointer is updated and a new one is inserted. Either failing throws.
            var _pointerWriteFailed = _hasFirst
                ? await _realInRecordPointerRepository.AsUpdateable(_first).UpdateColumns(it => new { it.InRecordId, it.BalanceNum, it.SinglePrice })
                    .ExecuteCommandAsync(cancellationToken).ConfigureAwait(false) <= 0
                : !await _realInRecordPointerRepository.InsertAsync(_first, cancellationToken).ConfigureAwait(false);
            if (_pointerWriteFailed)
            {
                throw Oops.Oh(L.Get("Material_Out_Fill", "物料出库失败"));
            }

            // The remark lists every charged term joined by "+". For example, 3 units at 2 then 2
            // at 3 give 【12=（3*2）+（2*3）】.
            return (_totalPrice, _singlePrice, $"物资出库总价值计算公式：【{_totalPrice}={string.Join("+", _feeLogic)}】");
            #endregion
        }

        /// <summary>
        /// 设置领用信息
        /// </summary>
        /// <param name="service"></param>
        /// <param name="applyListId"></param>
        /// <param name="outNum"></param>
        /// <returns></returns>
        private Task<bool> SetApplyAsync(IApplyListService service, long applyListId, decimal outNum, CancellationToken cancellationToken = default)
        {
            // Adds outNum to the apply list's issued count through the apply list service. True
            // means it succeeded.
            return service.SetApplyOutAsync(applyListId, outNum, cancellationToken);
        }

        /// <summary>
        /// 更新领用申请记录上的出库清点状态信息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<bool> SetApplyOutCountedAsync(long id, CancellationToken cancellationToken = default)
        {
            // A missing apply list counts as success, so AddTempAsync logs no warning for it. Only
            // the OutCounted column is written.
            var _applyRepository = _provider.GetRequiredService<ISqlSugarRepository<ApplyList>>();
            var _apply = await _applyRepository.GetByIdAsync(id).ConfigureAwait(false);
            if (!_apply.HasVal())
            {
                return true;
            }
            _apply.OutCounted = 1;
            return await _applyRepository.AsUpdateable(_apply).UpdateColumns(it => it.OutCounted).ExecuteCommandAsync(cancellationToken).ConfigureAwait(false) > 0;
        }

        /// <summary>
        /// 获取出库记录分页列表（私有方法，供PageAsync调用）
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<IPagedList<OutRecordItemResponse>> GetFlowsAsync(PageOutRecordRequest request, CancellationToken cancellationToken = default)
        {
            // The type id list is always built, but it only filters when MaterialTypeId is above
            // 0. Category ids are expanded only when a category is given.
            var _mTypeIds = await _materialTypeRepository.AsQueryable().Select(it => new { it.Id, it.ParentId }).GetPidListAsync(request.MaterialTypeId, cancellationToken).ConfigureAwait(false);
            List<long>? allLevelCategoryIds = null;
            int? month = null;
            if (request.FilterMonth.HasValue)
            {
                month = request.FilterMonth.Value.ToString("yyyyMM").ToInt();
            }
            if (request.MaterialCategoryId > 0)
            {
                allLevelCategoryIds = await _provider.GetRequiredService<ISqlSugarRepository<MaterialCategory>>().AsQueryable().Select(it => new { it.Id, it.Pid }).GetPidListAsync(request.MaterialCategoryId, cancellationToken).ConfigureAwait(false);
            }
            RefAsync<int> total = 0;
            // Lists both issued and temporary records unless request.Type narrows them. The
            // filters are the material's delete flag, month number, expanded category and type
            // ids, material, team as a string, and a keyword across code, name, size and model.
            // Sorting comes from OrderBuilder.
            var _items = await _repository
               .AsQueryable()
               .InnerJoin<MaterialNameList>((o, m) => m.Id == o.MaterialNameListId)
               .InnerJoin<MaterialType>((o, m, t) => m.MaterialTypeId == t.Id)
               .InnerJoin<MaterialCategory>((o, m, t, c) => m.MaterialCategoryId == c.Id)
               .Where((o, m, t, c) => o.Type == OutRecordType.出库 || o.Type == OutRecordType.临时出库)
                .WhereIF(request.FilterMonth.HasValue, (o, m, t, c) => o.Month == month)
               .WhereIF(request.MaterialCategoryId > 0, (o, m, t, c) => allLevelCategoryIds.Contains(c.Id))
               .WhereIF(request.MaterialTypeId > 0, (o, m, t, c) => _mTypeIds.Contains(t.Id))
               .WhereIF(request.MaterialNameListId > 0, (o, m) => o.MaterialNameListId == request.MaterialNameListId)
               .WhereIF(request.Type > 0, r => r.Type == request.Type)
               .WhereIF(request.TakeUserTeamId > 0, o => o.TakeUserTeamId == request.TakeUserTeamId.ToString())
               .Where((o, m) => m.IsDelete == 0)
                .WhereIF(!request.KeyWord.IsEmpty(), (o, m, t, c) =>
               SqlFunc.Contains(m.Code, request.KeyWord) ||
               SqlFunc.Contains(m.Name, request.KeyWord) ||
               SqlFunc.Contains(m.MSize, request.KeyWord) ||
               SqlFunc.Contains(m.MModel, request.KeyWord)
               )
               .OrderBuilder(request)
               .Select<OutRecordItemResponse>()
               .ToPageListAsync(request.Page, request.Size, total, cancellationToken);
            return new PagedList<OutRecordItemResponse>()
            {
                Items = _items,
                Page = request.Page,
                PageSize = request.Size,
                Total = total.ObjToInt()
            };

        }
    }
}
