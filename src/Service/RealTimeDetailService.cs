/*
 * Keeps one stock summary row per material in step with warehouse events, and serves queries and
 * CRUD over the event detail rows. Each live event goes through an AddDetailBy* method. That
 * method finds the summary (in-records may create it) and inserts a RealTimeDetail whose AfterNum
 * comes from the summary's quantity before the event. UpdateSummaryAsync then hands off to an
 * event-specific handler that adjusts counts, cost, price and locations, and saves only if
 * something changed. InitStatsAsync rebuilds summaries, monthly value stats and first-in-first-out
 * in-record pointers per project. It replays stored details in memory against a preloaded record
 * cache and then upserts the results.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using SqlSugar;
using RenneVik.Attributes;
using RenneVik.Caching;
using RenneVik.CAP;
using RenneVik.CAP.Abstract;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Message.Abstract.Hubs;
using RenneVik.Request;
using RenneVik.Service;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;
namespace RenneVik.Warehouse.Service;
/// <summary>
/// 实时库存明细表 服务
/// </summary>
[Description("实时库存明细服务类")]
[DisplayName("实时库存明细服务类")]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
public partial class RealTimeDetailService : BaseService, IDynamicApiController, IRealTimeDetailService, ITransient
{
    /// <summary>
    /// Other repositories and services are resolved from this provider inside each method rather
    /// than injected, so every call gets whatever the container supplies at that moment.
    /// </summary>
    private readonly IServiceProvider _provider;
    /// <summary>
    /// Detail rows; its Context is also reused by SaveStatisticsAsync to build Storageable upserts
    /// for summaries, value stats and pointers.
    /// </summary>
    private readonly ISqlSugarRepository<RealTimeDetail> _repository;
    /// <summary>
    /// Summary rows; live events look them up by MaterialNameListId alone, so the first row for a
    /// material is the one that gets changed.
    /// </summary>
    private readonly ISqlSugarRepository<RealTimeSummary> _summaryRepository;
    /// <summary>
    /// Typed as the non-generic interface but filled with the category logger for this service.
    /// </summary>
    private readonly ILogger _logger;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="provider"></param>
    /// <param name="repository"></param>
    /// <param name="summaryRepository"></param>
    /// <param name="logger"></param>
    public RealTimeDetailService(IServiceProvider provider, ISqlSugarRepository<RealTimeDetail> repository,
        ISqlSugarRepository<RealTimeSummary> summaryRepository, ILogger<RealTimeDetailService> logger) : base(provider)
    {
        // Plain assignment of the injected dependencies; none of them is checked for null here.
        _provider = provider;
        _repository = repository;
        _summaryRepository = summaryRepository;
        _logger = logger;
    }

    /// <summary>
    /// 材料数据缓存类，用于预加载和缓存各种记录数据
    /// </summary>
    private class MaterialDataCache: IEntity
    {
        /// <summary>
        /// 入库记录缓存
        /// </summary>
        [Display(Name = "入库记录缓存"), DisplayName("入库记录缓存")]
        public virtual Dictionary<long, MaterialNumPrice> InRecords { get; } = new Dictionary<long, MaterialNumPrice>();
    
        /// <summary>
        /// 出库记录缓存
        /// </summary>
        [Display(Name = "出库记录缓存"), DisplayName("出库记录缓存")]
        public virtual Dictionary<long, MaterialNumPrice> OutRecords { get; } = new Dictionary<long, MaterialNumPrice>();
    
        /// <summary>
        /// 盘点记录缓存
        /// </summary>
        [Display(Name = "盘点记录缓存"), DisplayName("盘点记录缓存")]
        public virtual Dictionary<long, CheckRecordData> CheckRecords { get; } = new Dictionary<long, CheckRecordData>();
    
        /// <summary>
        /// 报废记录缓存
        /// </summary>
        [Display(Name = "报废记录缓存"), DisplayName("报废记录缓存")]
        public virtual Dictionary<long, MaterialNumPrice> DamageRecords { get; } = new Dictionary<long, MaterialNumPrice>();
    
        /// <summary>
        /// 退库记录缓存
        /// </summary>
        [Display(Name = "退库记录缓存"), DisplayName("退库记录缓存")]
        public virtual Dictionary<long, MaterialNumPrice> BackRecords { get; } = new Dictionary<long, MaterialNumPrice>();
    
        /// <summary>
        /// 退货记录缓存
        /// </summary>
        [Display(Name = "退货记录缓存"), DisplayName("退货记录缓存")]
        public virtual Dictionary<long, MaterialNumPrice> RefundRecords { get; } = new Dictionary<long, MaterialNumPrice>();
    
        /// <summary>
        /// 借用记录缓存
        /// </summary>
        [Display(Name = "借用记录缓存"), DisplayName("借用记录缓存")]
        public virtual Dictionary<long, MaterialNumPrice> BorrowRecords { get; } = new Dictionary<long, MaterialNumPrice>();
    
        /// <summary>
        /// 归还记录缓存
        /// </summary>
        [Display(Name = "归还记录缓存"), DisplayName("归还记录缓存")]
        public virtual Dictionary<long, MaterialNumPrice> BorrowBackRecords { get; } = new Dictionary<long, MaterialNumPrice>();
    
        /// <summary>
        /// 申领记录缓存
        /// </summary>
        [Display(Name = "申领记录缓存"), DisplayName("申领记录缓存")]
        public virtual Dictionary<long, MaterialNumPrice> ApplyRecords { get; } = new Dictionary<long, MaterialNumPrice>();
    
        /// <summary>
        /// 入库指针列表
        /// </summary>
        [Display(Name = "入库指针列表"), DisplayName("入库指针列表")]
        public virtual List<RealInRecordPointerItem> InRecordPointers { get; set; } = new List<RealInRecordPointerItem>();
    }
    
    /// <summary>
    /// 盘点记录数据类
    /// </summary>
    private class CheckRecordData : IEntity
    {
        /// <summary>
        /// 盘点记录ID
        /// </summary>
        [Display(Name = "盘点记录ID"), DisplayName("盘点记录ID")]
        public long Id { get; set; }
        
        /// <summary>
        /// 物料ID
        /// </summary>
        [Display(Name = "物料ID"), DisplayName("物料ID")]
        public long MaterialId { get; set; }
    
        /// <summary>
        /// 盘盈数量
        /// </summary>
        [Display(Name = "盘盈数量"), DisplayName("盘盈数量")]
        public decimal WinNum { get; set; }
    
        /// <summary>
        /// 盘亏数量
        /// </summary>
        [Display(Name = "盘亏数量"), DisplayName("盘亏数量")]
        public decimal LostNum { get; set; }
        
        /// <summary>
        /// 库位描述信息
        /// </summary>
        [Display(Name = "库位描述信息"), DisplayName("库位描述信息")]
        public string? LocationDesc { get; set; }
        
        /// <summary>
        /// 记录对应时间
        /// </summary>
        [Display(Name = "记录对应时间"), DisplayName("记录对应时间")]
        public virtual DateTime? OrderTime { get; set; }
    }
    
    /// <summary>
    /// 入库指针项类
    /// </summary>
    private class RealInRecordPointerItem : IEntity
    {
        /// <summary>
        /// 项目ID
        /// </summary>
        [Display(Name = "项目ID"), DisplayName("项目ID")]
        public virtual long ProjectId { get; set; }
        
        /// <summary>
        /// 材料ID
        /// </summary>
        [Display(Name = "材料ID"), DisplayName("材料ID")]
        public virtual long MaterialNameListId { get; set; }
        
        /// <summary>
        /// 对应入库记录ID
        /// </summary>
        [Display(Name = "对应入库记录ID"), DisplayName("对应入库记录ID")]
        public virtual long InRecordId { get; set; }
        
        /// <summary>
        /// 结余库存量
        /// </summary>
        [Display(Name = "结余库存量"), DisplayName("结余库存量")]
        public virtual decimal BalanceNum { get; set; }
        
        /// <summary>
        /// 采购单价
        /// </summary>
        [Display(Name = "采购单价"), DisplayName("采购单价")]
        public virtual decimal SinglePrice { get; set; }
        
        /// <summary>
        /// 记录对应时间
        /// </summary>
        [Display(Name = "记录对应时间"), DisplayName("记录对应时间")]
        public virtual DateTime OrderTime { get; set; }
    }
    
    /// <summary>
    /// 实时价值时间统计项类
    /// </summary>
    private class RealValueTimeStatItem : IEntity
    {
        /// <summary>
        /// 项目ID
        /// </summary>
        [Display(Name = "项目ID"), DisplayName("项目ID")]
        public virtual long ProjectId { get; set; }
        
        /// <summary>
        /// 材料ID
        /// </summary>
        [Display(Name = "材料ID"), DisplayName("材料ID")]
        public virtual long MaterialNameListId { get; set; }
        
        /// <summary>
        /// 总库存价值
        /// </summary>
        [Display(Name = "总库存价值"), DisplayName("总库存价值")]
        public virtual decimal TotalValue { get; set; }
        
        /// <summary>
        /// 现有库存价值
        /// </summary>
        [Display(Name = "现有库存价值"), DisplayName("现有库存价值")]
        public virtual decimal CurrentTotalValue { get; set; }
        
        /// <summary>
        /// 入库价值
        /// </summary>
        [Display(Name = "入库价值"), DisplayName("入库价值")]
        public virtual decimal InventoryValue { get; set; }
        
        /// <summary>
        /// 出库价值
        /// </summary>
        [Display(Name = "出库价值"), DisplayName("出库价值")]
        public virtual decimal OutboundValue { get; set; }
        
        /// <summary>
        /// 废旧价值
        /// </summary>
        [Display(Name = "废旧价值"), DisplayName("废旧价值")]
        public virtual decimal ScrapValue { get; set; }
        
        /// <summary>
        /// 统计月份
        /// </summary>
        [Display(Name = "统计月份"), DisplayName("统计月份")]
        public virtual DateTime Month { get; set; }
        
        /// <summary>
        /// 是否有效数据
        /// </summary>
        [Display(Name = "是否有效数据"), DisplayName("是否有效数据")]
        public virtual bool IsValid { get; set; }
    }
    
    /// <summary>
    /// 项目统计数据类
    /// </summary>
    private class ProjectStatistics : IEntity
    {
        /// <summary>
        /// 实时库存汇总
        /// </summary>
        [Display(Name = "实时库存汇总"), DisplayName("实时库存汇总")]
        public virtual Dictionary<long, RealTimeSummary> RealTimeSummaries { get; } = new Dictionary<long, RealTimeSummary>();
    
        /// <summary>
        /// 实时价值统计
        /// </summary>
        [Display(Name = "实时价值统计"), DisplayName("实时价值统计")]
        public virtual Dictionary<(long MaterialNameListId, DateTime Month), RealValueTimeStatItem> RealValueTimeStats { get; } = new();
    
        /// <summary>
        /// 入库指针队列
        /// </summary>
        [Display(Name = "入库指针队列"), DisplayName("入库指针队列")]
        public virtual Dictionary<long, Queue<RealInRecordPointerItem>> InRecordPointers { get; } = new Dictionary<long, Queue<RealInRecordPointerItem>>();
    }
    
    /// <summary>
    /// 重置实时库存统计数据
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [AllowAnonymous]
    [DisplayName("初始化统计数据")]
    [ApiDescriptionSettings(Name = "InitStats")]
    [Microsoft.AspNetCore.Mvc.HttpPost]
    [UnitOfWork]
    public async Task<bool> InitStatsAsync(CancellationToken cancellationToken = default)
    {
        //获取所以项目Ids
        var materialNameListRepository = _provider.GetRequiredService<ISqlSugarRepository<MaterialNameList>>();
        // ClearFilter drops the repository's global query filters, so project ids are collected
        // from every material row rather than only those the default filters would return.
        // Distinct leaves one entry per project.
        List<long> projectIds = await materialNameListRepository.AsQueryable().ClearFilter()
            .Select(it => it.ProjectId).Distinct().ToListAsync(cancellationToken).ConfigureAwait(false);
        
        // An empty material table means nothing to rebuild, which is reported as success rather
        // than failure.
        if(!projectIds.Any()) return  true;
        
        //获取其他需要的仓储，用于计算相关数据的获取
        var inRecordRepository = _provider.GetRequiredService<ISqlSugarRepository<InRecord>>();
        // These repositories are resolved once and passed down to every project run, so the loop
        // below does not resolve them again per project.
        var inRecordRefundRepository = _provider.GetRequiredService<ISqlSugarRepository<InRecordRefund>>();
        var outRecordRepository = _provider.GetRequiredService<ISqlSugarRepository<OutRecord>>();
        var outRecordBackRepository = _provider.GetRequiredService<ISqlSugarRepository<OutRecordBack>>();
        var checkRecordRepository = _provider.GetRequiredService<ISqlSugarRepository<CheckRecord>>();
        var damageRecordRepository = _provider.GetRequiredService<ISqlSugarRepository<DamageRecord>>();
        var borrowRecordRepository = _provider.GetRequiredService<ISqlSugarRepository<BorrowRecord>>();
        var borrowRecordBackRepository = _provider.GetRequiredService<ISqlSugarRepository<BorrowRecordBack>>();
        var applyListRepository = _provider.GetRequiredService<ISqlSugarRepository<ApplyList>>();
        
        //循环处理各个项目的统计数据
        foreach (var projectId in projectIds)
        {
            // Projects run one after another; each run reads, replays and saves its own statistics
            // before the next project starts.
            bool result = await ProcessProjectStatsAsync(projectId, inRecordRepository, inRecordRefundRepository, 
                outRecordRepository, outRecordBackRepository, checkRecordRepository, damageRecordRepository,
                borrowRecordRepository, borrowRecordBackRepository, applyListRepository, materialNameListRepository, 
                cancellationToken).ConfigureAwait(false);
            
            // The loop stops at the first project whose run reports failure; later projects are
            // not processed and the caller only sees false.
            if (!result)  return false;
        }
        
        // Reached only when every project run returned true.
        return true;
    }
    
    /// <summary>
    /// 按照类型获取各种事件记录
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("按照类型获取各种事件记录")]
    [ApiDescriptionSettings(Name="getEventLogByType")]
    [Microsoft.AspNetCore.Mvc.HttpPost]
    public async Task<IPagedList<WarehouseRecordVoResponse>> GetEventLogByTypeAsync(BIGetEventLogByTypeParamRequest request, CancellationToken cancellationToken = default)
    {
        //关联汇总数据和物料信息  
        RefAsync<int> _total = 0;
        // Each detail is joined to its summary through SummaryId and then to the material through
        // the summary's MaterialNameListId. The inner joins drop any detail whose summary or
        // material row is missing. The StartTime filter compares both sides formatted as
        // year-month-day, so a detail created at 15:30 matches a StartTime of midnight on the same
        // day. Results are newest first, and ToPageListAsync fills _total through the RefAsync
        // reference.
        var result = await _repository.AsQueryable().
            InnerJoin<RealTimeSummary>((d,r) => r.Id == d.SummaryId)
            .InnerJoin<MaterialNameList>((d, r, m) => m.Id == r.MaterialNameListId)
            .WhereIF(request.Type.HasValue,d => d.EventType == request.Type.Value)
            .WhereIF(request.StartTime.HasValue, d=> d.CreateTime.ToString("yyyy-MM-dd") == request.StartTime.Value.ToString("yyyy-MM-dd"))
            .OrderByDescending(d => d.CreateTime)
            .Select((d, r,m) => new WarehouseRecordVoResponse
            {
                Id = d.Id,
                EventType = d.EventType,
                CreateTime = d.CreateTime,
                Code = m.Code,
                Name = m.Name,
                MSize = m.MSize,
                Num = d.Num,
            }).ToPageListAsync(request.Page, request.Size, _total, cancellationToken);

        // The page items come back with the requested page and size echoed and the total row count
        // that the paging query wrote into _total.
        return new PagedList<WarehouseRecordVoResponse>
        {
            Items = result,
            Page = request.Page,
            PageSize = request.Size,
            Total = _total
        };
    }
    
    /// <summary>
    /// 按照条件分页获取实时库存明细
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("分页获取物料明细详情")]
    [ApiDescriptionSettings(Name = "query")]
    [HttpPost]
    public async Task<IPagedList<RealTimeDetailVoResponse>> GetRealTimeDetailAsync(QueryRealTimeDetailRequest request,
        CancellationToken cancellationToken = default)
    {
        // Id here filters on SummaryId, so it selects the details of one summary; a value of zero
        // or less skips that filter. CreateTime matches a whole month by comparing yyyyMM strings,
        // so any day in that month qualifies. IsCheckWin maps true and false to the stored 1 and
        // 0.
        return await _repository.AsQueryable()
            .WhereIF(request.Id> 0, g => g.SummaryId == request.Id)
            .WhereIF(request.EventType.HasValue, g => g.EventType == request.EventType.Value)
            .WhereIF(request.CreateTime.HasValue, g => g.CreateTime.ToString("yyyyMM") == request.CreateTime.Value.ToString("yyyyMM"))
            .WhereIF(request.IsCheckWin.HasValue, g => g.IsCheckWin == (request.IsCheckWin.Value ? 1 : 0))
            .Select(g => new RealTimeDetailVoResponse()
        {
            Id = g.Id,
            EventType = g.EventType,
            CreateTime = g.CreateTime,
            Num = g.Num,
            AfterNum = g.AfterNum,
            CreateUserName = g.CreateUserName
        }).ToPagedListAsync(request, cancellationToken).ConfigureAwait(false);
    }
     
    /// <summary>
    /// 根据入库记录创建或更新库存明细
    /// </summary>
    /// <param name="request">入库记录请求</param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("根据入库记录创建或更新库存明细")]
    [NonAction]
    public async Task<bool> AddDetailByInRecordAsync(InRecordResponse request,
        CancellationToken cancellationToken = default)
    {
        //封装入库记录
        InRecord record = request.Adapt<InRecord>();
        //获取或创建库存明细
        RealTimeSummary? summary = await GetOrCreateSummaryAsync(record, cancellationToken);
        // A null summary means the lookup found nothing and the insert in
        // CreateSummaryByInRecordAsync returned no positive identity.
        if (summary == null)
        {
            // The failure is logged against the in-record id because the summary has no id yet.
            _logger.LogError("库存汇总记录处理失败，入库记录ID={Id}", record.Id);
            // Returning before any detail is created leaves no detail row for this in-record.
            return false;
        }
        //创建库存明细记录
        RealTimeDetail? detail = await CreateRealTimeDetailAsync(summary, SummaryDetailEventType.In, record.Id, record.Num, cancellationToken);
        // Null here means the detail insert returned no positive identity; the summary has not
        // been touched yet at this point.
        if (detail == null)
        {
            // Logged with the in-record id, the origin stored on the detail.
            _logger.LogError("库存明细记录创建失败，入库记录ID={Id}", record.Id);
            // The summary row created or found above stays as it is.
            return false;
        }

        // The in-record's AfterNum is brought in line with what the detail computed from the
        // summary. For example, a summary Num of 40 and a record Num of 10 give a detail AfterNum
        // of 50; a record that carried 45 is rewritten to 50.
        if (record.AfterNum != detail.AfterNum)
        {
            // Resolved only when a correction is needed.
            var inRecordRepository = _provider.GetRequiredService<ISqlSugarRepository<InRecord>>();
            // The local copy is updated too, so it matches the stored record.
            record.AfterNum = detail.AfterNum;
            // Only the AfterNum column of that single in-record row is updated.
            bool updateSuccess = await inRecordRepository.AsUpdateable()
                .SetColumns(it => it.AfterNum == detail.AfterNum)
                .Where(it => it.Id == record.Id)
                .ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
            
            // A false result means no row was changed, for example when the record id is not
            // found; the detail row already inserted stays.
            if (!updateSuccess)
            {
                // Logged as a warning, but the method still returns false, so the summary update
                // below is skipped.
                _logger.LogWarning("入库记录ID={Id}的AfterNum字段更新失败", record.Id);
                // Stopping here leaves the summary counts as they were before this in-record.
                return false;
            }
        }
        
        //更新库存信息
        if (detail.Id > 0)
        {
            // Negative price or quantity is clamped to zero and a null price counts as zero, so
            // the cost is never negative; for example price 2.5 and Num 10 give 25.
            decimal totalCost = Math.Max(record.SinglePrice ?? 0, 0) * Math.Max(record.Num, 0);
            // The record stores its locations as JSON text; blank text gives an empty list instead
            // of calling the deserializer.
            var locationDesc = string.IsNullOrWhiteSpace(record.LocationDesc)
                ? new List<LocationItem>()
                : JsonConvert.DeserializeObject<List<LocationItem>>(record.LocationDesc, JsonConstant.CacheSerializerSettings)!;
            // The summary object is mutated in memory by the event handler and written back only
            // if the handler reports a change.
            bool updateResult = await UpdateSummaryAsync(summary, detail, locationDesc, totalCost, cancellationToken);
            
            // False means the summary save changed no row; the detail row and any AfterNum
            // correction above remain.
            if (!updateResult)
            {
                // Logged as a warning with the in-record id.
                _logger.LogWarning("库存汇总记录更新失败，入库记录ID={Id}", record.Id);
                return false;
            }
        }

        // Also reached when the detail id was not positive, in which case no summary update was
        // attempted.
        return true;
    }
    
    /// <summary>
    /// 根据出库记录更新库存明细
    /// </summary>
    /// <param name="request">出库记录请求</param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("根据出库记录更新库存明细")]
    [NonAction]
    public async Task<bool> AddDetailByOutRecordAsync(AddRealTimeDetailRequest request,
        CancellationToken cancellationToken = default)
    {
       // Out events subtract from Num and AvailableNum; request.Price arrives in the handler as
       // the cost to remove.
       return await AddDetailByEventTypeAsync(request,Enums.SummaryDetailEventType.Out, cancellationToken);
    }
    
    /// <summary>
    /// 根据废旧记录更新库存明细
    /// </summary>
    /// <param name="request">废旧记录请求</param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("根据废旧记录更新库存明细")]
    [NonAction]
    public async Task<bool> AddDetailByDamageRecordAsync(AddRealTimeDetailRequest request,
        CancellationToken cancellationToken = default)
    {
        // Damage events subtract from stock and move request.Price from Cost into TotalDamageCost.
        return await AddDetailByEventTypeAsync(request,Enums.SummaryDetailEventType.Damage, cancellationToken);
    }
    
    /// <summary>
    /// 根据废旧记录更新库存明细
    /// </summary>
    /// <param name="request">废旧记录请求</param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("根据废旧记录更新库存明细")]
    [NonAction]
    public async Task<bool> AddDetailByCancelDamageRecordAsync(AddRealTimeDetailRequest request,
        CancellationToken cancellationToken = default)
    {
        // Mapped to DamageRecovery, which adds the quantity back and lowers DamageNum and LockNum.
        return await AddDetailByEventTypeAsync(request,Enums.SummaryDetailEventType.DamageRecovery, cancellationToken);
    }
    
    /// <summary>
    /// 根据盘点记录更新库存明细
    /// </summary>
    /// <param name="request">盘点记录请求</param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("根据盘点记录更新库存明细")]
    [NonAction]
    public async Task<bool> AddDetailByCheckRecordAsync(AddRealTimeDetailRequest request,
        CancellationToken cancellationToken = default)
    {
        // For Check events request.Num is the counted quantity, not a difference, because
        // CalculateAfterNum uses it directly as the new stock level.
        return await AddDetailByEventTypeAsync(request,Enums.SummaryDetailEventType.Check, cancellationToken);
    }
    
    /// <summary>
    /// 根据出库退库记录更新库存明细
    /// </summary>
    /// <param name="request">退库记录请求</param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("根据退库记录更新库存明细")]
    [NonAction]
    public async Task<bool> AddDetailByOutRecordBackAsync(AddRealTimeDetailRequest request,
        CancellationToken cancellationToken = default)
    {
        // Mapped to InBack, which adds the quantity back to stock and values it at the summary's
        // current PerPrice.
        return await AddDetailByEventTypeAsync(request,Enums.SummaryDetailEventType.InBack, cancellationToken);
    }
    
    /// <summary>
    /// 根据入库退货记录更新库存明细
    /// </summary>
    /// <param name="request">退货记录请求</param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("根据退货记录更新库存明细")]
    [NonAction]
    public async Task<bool> AddDetailByInRecordRefundAsync(AddRealTimeDetailRequest request,
        CancellationToken cancellationToken = default)
    {
        // Refund events reduce stock and TotalInNum, and may reset PerPrice through
        // UpdatePriceIfNeedByRefundIdAsync.
        return await AddDetailByEventTypeAsync( request, Enums.SummaryDetailEventType.Refund, cancellationToken);
    }
    
     
    /// <summary>
    /// 增加库存明细
    /// </summary>
    /// <param name="request"> 增加库存明细请求</param>
    /// <param name="eventType">事件类型</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>更新结果</returns>
    private async Task<bool> AddDetailByEventTypeAsync(AddRealTimeDetailRequest request, SummaryDetailEventType eventType, CancellationToken cancellationToken = default)
    {
        //获取对应的库存详情
        RealTimeSummary? summary = await _summaryRepository.AsQueryable()
            .Where(g => g.MaterialNameListId == request.MaterialNameListId)
            .FirstAsync(cancellationToken).ConfigureAwait(false);
        // The enum description is used only to label the log messages below.
        var eventTypeTxt = eventType.GetDescription();
        // Unlike the in-record path, no summary is created here, so an event for a material that
        // never had an in-record fails at this point.
        if (summary == null)
        {
            // The id logged here is the material id, because no summary was found for it.
            _logger.LogError("库存汇总记录处理失败，{EventType}物料记录ID={Id}", eventTypeTxt, request.MaterialNameListId);
            return false;
        }
        //创建库存明细记录
        RealTimeDetail? detail = await CreateRealTimeDetailAsync(summary, eventType, request.Id, request.Num, cancellationToken);
        // Null means the detail insert returned no positive identity; the summary object is still
        // unchanged.
        if (detail == null)
        {
            // Logged with the event's own record id, which is the detail's OriginId.
            _logger.LogError("库存明细记录创建失败， {EventType}记录ID={Id}", eventTypeTxt, request.Id);
            return false;
        }
        //更新库存信息
        bool updateResult = await UpdateSummaryAsync(summary, detail, request.LocationItems,request.Price, cancellationToken);
        // request.Price was passed above as the handler's cost amount. A false result means the
        // summary save changed no row; the detail row inserted above is not removed by this
        // method.
        if (!updateResult)
        {
            // The description text identifies which event type failed.
            _logger.LogError("库存汇总记录更新失败，{EventType}记录ID={Id}", eventTypeTxt,request.Id);
            return false;
        }
        // Success means the detail exists and the summary was either saved or needed no change.
        return true;
    }
    
    /// <summary>
    /// 获取或创建库存明细
    /// </summary>
    /// <param name="record">入库记录</param>
    /// <param name="cancellationToken"></param>
    /// <returns>库存明细实体</returns>
    private async Task<RealTimeSummary?> GetOrCreateSummaryAsync(InRecord record,
        CancellationToken cancellationToken)
    {
        // Matches only on material id; the first summary found for that material is used.
        RealTimeSummary? result = await _summaryRepository.AsQueryable()
            .Where(it =>it.MaterialNameListId == record.MaterialNameListId)
            .FirstAsync(cancellationToken);

        // Only a missing summary triggers creation; an existing one is returned unchanged.
        if (result == null)
        {
            //没有查到就在新增一条
            _logger.LogInformation("创建新的库存汇总记录，入库记录ID={Id}", record.Id);
            // May still return null if the insert gives back no positive identity.
            result = await CreateSummaryByInRecordAsync(record, cancellationToken);
        }
        
        // The caller treats a null result as failure.
        return result;
    }
    
    /// <summary>
    /// 根据入库记录创建库存汇总记录 
    /// </summary>
    /// <param name="record">入库记录</param>
    /// <param name="cancellationToken"></param>
    /// <returns>库存汇总记录</returns>
    private async Task<RealTimeSummary?> CreateSummaryByInRecordAsync(InRecord record,
        CancellationToken cancellationToken = default)
    {
        // Starts every counter at zero with an empty location list "[]". ProjectId and the cost
        // fields are not set here, so they keep their property defaults.
        var summary = new RealTimeSummary
        {
            MaterialNameListId = record.MaterialNameListId,
            Num = 0,
            PerPrice = 0,
            LocationDesc = "[]",
            TotalOutNum = 0,
            CheckWinNum = 0,
            CheckLostNum = 0,
            DamageNum = 0,
            AvailableNum = 0,
            LockNum = 0,
            TotalInNum = 0,
            TotalBorrowNum = 0,
            TotalBorrowBackNum = 0,
        };
        //插入汇总表数据
        summary.Id = await _summaryRepository.InsertReturnBigIdentityAsync(summary, cancellationToken).ConfigureAwait(false);
        // A non-positive identity is turned into null so the caller logs and stops before writing
        // a detail.
        return summary.Id <= 0 ? null : summary;
    }

    /// <summary>
    /// 创建实时库存明细
    /// </summary>
    /// <param name="summary"></param>
    /// <param name="eventType"></param>
    /// <param name="originId"></param>
    /// <param name="num"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<RealTimeDetail?> CreateRealTimeDetailAsync(RealTimeSummary summary, SummaryDetailEventType eventType,
        long originId, decimal num, CancellationToken cancellationToken = default)
    {
        // CreateTime uses local DateTime.Now; InitStatsAsync later groups details by the month of
        // this timestamp.
        var detail = new RealTimeDetail
        {
            SummaryId = summary.Id,
            EventType = eventType,
            OriginId = originId,
            Num = num,
            CreateTime = DateTime.Now,
        };
        // Must run before UpdateSummaryAsync changes summary.Num, otherwise the event would be
        // counted twice; summary Num 30 with an Out of 5 gives an AfterNum of 25.
        decimal afterNum = CalculateAfterNum(detail, summary.Num);
        detail.AfterNum = afterNum;
        // Only check events record whether the count came out above the book quantity.
        if (eventType == Enums.SummaryDetailEventType.Check)
        {
            // A count equal to the book quantity gives 0, the same flag as a loss. For example,
            // book 20 and counted 25 give AfterNum 25 and IsCheckWin 1.
            detail.IsCheckWin = afterNum > summary.Num ? 1 : 0;
        }
        //插入明细表数据
        detail.Id = await _repository.InsertReturnBigIdentityAsync(detail, cancellationToken).ConfigureAwait(false);

        // A non-positive identity becomes null so callers can log and stop.
        return detail.Id <= 0 ? null : detail;
    }

    /// <summary>
    /// 计算操作后的库存数
    /// </summary>
    /// <param name="detail"></param>
    /// <param name="currentNum"></param>
    /// <returns></returns>
    private decimal CalculateAfterNum(RealTimeDetail detail, decimal currentNum)
    {
        // Adding events are In, Back, InBack and DamageRecovery; subtracting events are Refund,
        // Out, Damage and Receive. Check ignores currentNum and returns the counted quantity, so
        // book 18 and a count of 15 give 15. Apply and any value not listed throw
        // ArgumentException.
        return detail.EventType switch
        {
            Enums.SummaryDetailEventType.In => currentNum + detail.Num,
            Enums.SummaryDetailEventType.Refund => currentNum - detail.Num,
            Enums.SummaryDetailEventType.Back => currentNum + detail.Num,
            Enums.SummaryDetailEventType.InBack => currentNum + detail.Num,
            Enums.SummaryDetailEventType.DamageRecovery => currentNum + detail.Num,
            Enums.SummaryDetailEventType.Out => currentNum - detail.Num,
            Enums.SummaryDetailEventType.Damage => currentNum - detail.Num,
            Enums.SummaryDetailEventType.Receive => currentNum - detail.Num,
            Enums.SummaryDetailEventType.Check => detail.Num,
            _ => throw new ArgumentException($"未知的事件类型: {detail.EventType}", nameof(detail.EventType))
        };
    }

    /// <summary>
    /// 更新库存汇总
    /// </summary>
    /// <param name="realTimeSummary"></param>
    /// <param name="detail"></param>
    /// <param name="detailLocationDesc"></param>
    /// <param name="totalCost"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<bool> UpdateSummaryAsync(RealTimeSummary realTimeSummary, RealTimeDetail detail, List<LocationItem>? detailLocationDesc, decimal totalCost, CancellationToken cancellationToken = default)
    {
        //获取库存记录仓储对象
        var summaryRepository = _provider.GetRequiredService<ISqlSugarRepository<RealTimeSummary>>();
        //获取物料名称  
        MaterialNameList materialInfo = await _provider.GetRequiredService<ISqlSugarRepository<MaterialNameList>>()
            .GetByIdAsync(realTimeSummary.MaterialNameListId);
        // The code-and-name label is handed to the location service with each location merge; it
        // is built from the material row loaded just above.
        string materialInfoStr = $"材料编码[{materialInfo.Code}],材料名称[{materialInfo.Name}] ";
        // Only the arm matching the event type is awaited; each handler mutates the summary in
        // memory and reports whether anything changed. Check gets no material label. Apply and any
        // unlisted type throw InvalidOperationException before anything is saved.
        bool isChanged = detail.EventType switch
        {
            Enums.SummaryDetailEventType.In => await ProcessInOperationAsync(realTimeSummary, detail, materialInfoStr, detailLocationDesc, cancellationToken).ConfigureAwait(false),
            Enums.SummaryDetailEventType.Out => await ProcessOutOperationAsync(realTimeSummary, detail, materialInfoStr, detailLocationDesc,totalCost, cancellationToken).ConfigureAwait(false),
            Enums.SummaryDetailEventType.Damage => await ProcessDamageOperationAsync(realTimeSummary, detail, materialInfoStr, detailLocationDesc,totalCost, cancellationToken).ConfigureAwait(false),
            Enums.SummaryDetailEventType.DamageRecovery => await ProcessNoOkDamageOperationAsync(realTimeSummary, detail, materialInfoStr, detailLocationDesc, cancellationToken).ConfigureAwait(false),
            Enums.SummaryDetailEventType.Receive => await ProcessBorrowOperationAsync(realTimeSummary, detail, materialInfoStr, detailLocationDesc, cancellationToken).ConfigureAwait(false),
            Enums.SummaryDetailEventType.Back => await ProcessBorrowBackOperationAsync(realTimeSummary, detail, materialInfoStr, detailLocationDesc, cancellationToken).ConfigureAwait(false),
            Enums.SummaryDetailEventType.Check => await ProcessCheckOperationAsync(realTimeSummary, detail,detailLocationDesc, cancellationToken).ConfigureAwait(false),
            Enums.SummaryDetailEventType.InBack => await ProcessBackOperationAsync(realTimeSummary, detail, materialInfoStr, detailLocationDesc, cancellationToken).ConfigureAwait(false),
            Enums.SummaryDetailEventType.Refund => await ProcessRefundOperationAsync(realTimeSummary, detail, materialInfoStr, detailLocationDesc, cancellationToken).ConfigureAwait(false),
            _ => throw new InvalidOperationException($"未知的操作类型: {detail.EventType}")
        };
        // The whole summary entity is written only when a handler reported a change, which avoids
        // an update with identical values.
        if (isChanged)
        {
            // Location merges done by the handler have already happened independently of this
            // save.
            isChanged = await summaryRepository.UpdateAsync(realTimeSummary, cancellationToken).ConfigureAwait(false);;
        }
        else
        {
            // No change counts as success, so callers do not log a failure for an event that left
            // the summary as it was.
            isChanged = true;
        }
        
        // True either when the update changed a row or when no update was needed.
        return isChanged;
    }

    /// <summary>
    /// 处理入库操作
    /// </summary>
    /// <param name="summary">库存记录</param>
    /// <param name="detail">明细记录</param>
    /// <param name="materialInfo">物料信息</param>
    /// <param name="locationDesc">库位描述</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>是否发生变化</returns>
    private async Task<bool> ProcessInOperationAsync(RealTimeSummary summary, RealTimeDetail detail, string materialInfo,
        List<LocationItem>? locationDesc, CancellationToken cancellationToken)
    {
        // Stays false unless quantity, price or cost actually changes.
        var isChanged = false;

        // A quantity of zero or less leaves all three counters alone, so negative in-records
        // cannot reduce stock through this path.
        if (detail.Num > 0)
        {
            summary.Num += detail.Num;
            summary.AvailableNum += detail.Num;
            summary.TotalInNum += detail.Num;
            isChanged = true;
        }

        // 获取入库记录的实际单价
        decimal recordPrice = await _provider.GetRequiredService<ISqlSugarRepository<InRecord>>()
            .AsQueryable()
            .Where(it => it.Id == detail.OriginId)
            .Select(it => it.SinglePrice)
            .FirstAsync(cancellationToken) ?? 0;
        // The price comes from the stored InRecord matching detail.OriginId. When that row is
        // missing or its SinglePrice is null the price is 0, this block is skipped, and neither
        // PerPrice nor the costs move.
        if (recordPrice > 0)
        {
            // 更新库存当前价格
            if (!Equals(summary.PerPrice, recordPrice))
            {
                // PerPrice becomes the latest in-record's unit price. The rebuild in
                // ProcessInRecord, by contrast, stores a weighted average of cost over quantity.
                summary.PerPrice = recordPrice;
                // A price change alone is enough to trigger the save even when Num did not change.
                isChanged = true;
            }

            // Cost is added only for a positive quantity, matching the counter update above.
            if (detail.Num > 0)
            {
                // 计算这次入库的成本
                decimal inRecordCost = detail.Num * recordPrice;
                // Both the lifetime TotalCost and the current Cost grow by the same amount; for
                // example Num 10 at 3.2 adds 32 to each.
                summary.TotalCost += inRecordCost;
                summary.Cost += inRecordCost;
                isChanged = true;
            }
        }

        // isAdd true tells the location service to add these locations to the material's stored
        // locations.
        if (locationDesc.HasVal())
        {
            await CombineLocationAsync(summary.MaterialNameListId, materialInfo, locationDesc, true, cancellationToken).ConfigureAwait(false);
        }

        // The location merge is not part of this result; only quantity, price and cost changes
        // decide whether the summary is saved.
        return isChanged;
    }
    
    /// <summary>
    /// 处理出库操作
    /// </summary>
    /// <param name="summary">库存记录</param>
    /// <param name="detail">明细记录</param>
    /// <param name="materialInfo">物料信息</param>
    /// <param name="locationDesc">库位描述</param>
    /// <param name="totalOutCost"> 计算的成本</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>是否发生变化</returns>
    private async Task<bool> ProcessOutOperationAsync(RealTimeSummary summary, RealTimeDetail detail, string materialInfo,
        List<LocationItem>? locationDesc,decimal totalOutCost, CancellationToken cancellationToken)
    {
        // Stays false unless quantity or cost changes.
        var isChanged = false;

        // Out events reduce on-hand and available stock and add to the lifetime out total; LockNum
        // is not touched.
        if (detail.Num > 0)
        {
            summary.Num -= detail.Num;
            summary.AvailableNum -= detail.Num;
            summary.TotalOutNum += detail.Num;
            isChanged = true;
        }

        // The cost comes from the caller (request.Price for live events) rather than from
        // PerPrice. For example, Cost 500 and totalOutCost 120 leave Cost 380 and add 120 to
        // TotalOutCost; zero or a negative amount changes nothing.
        if (totalOutCost > 0)
        {
            summary.TotalOutCost += totalOutCost;
            summary.Cost -= totalOutCost;
            isChanged = true;
        }

        // isAdd false tells the location service to remove these locations.
        if (locationDesc.HasVal())
        {
            await CombineLocationAsync( summary.MaterialNameListId, materialInfo, locationDesc, false, cancellationToken).ConfigureAwait(false);
        }

        // True if either the quantity or the cost moved.
        return isChanged;
    }

    /// <summary>
    /// 处理报废操作
    /// </summary>
    /// <param name="summary">库存记录</param>
    /// <param name="detail">明细记录</param>
    /// <param name="materialInfo">物料信息</param>
    /// <param name="locationDesc">库位描述</param>
    /// <param name="totalCost"> 总报废成本</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>是否发生变化</returns>
    private async Task<bool> ProcessDamageOperationAsync(RealTimeSummary summary, RealTimeDetail detail, string materialInfo,
        List<LocationItem>? locationDesc, decimal totalCost, CancellationToken cancellationToken)
    {
        // Stays false unless quantity or cost changes.
        var isChanged = false;

        // Damaged goods leave on-hand and available stock and are counted in DamageNum.
        if (detail.Num > 0)
        {
            summary.Num -= detail.Num;
            summary.AvailableNum -= detail.Num;
            summary.DamageNum += detail.Num;
            isChanged = true;
        }

        // The amount is taken from the caller, so a damage with a price of zero changes only
        // quantities.
        if (totalCost > 0)
        {
            summary.Cost -= totalCost;
            summary.TotalDamageCost += totalCost;
            isChanged = true;
        }
        
        // Damaged quantities are removed from their locations.
        if (locationDesc.HasVal())
        {
            await CombineLocationAsync(summary.MaterialNameListId, materialInfo, locationDesc, false, cancellationToken).ConfigureAwait(false);
        }

        // True if either the quantity or the cost moved.
        return isChanged;
    }

    /// <summary>
    /// 处理取消报废（回收报废）的操作
    /// </summary>
    /// <param name="summary">库存记录</param>
    /// <param name="detail">明细记录</param>
    /// <param name="materialInfo">物料信息</param>
    /// <param name="locationDesc">库位描述</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>是否发生变化</returns>
    private async Task<bool> ProcessNoOkDamageOperationAsync(RealTimeSummary summary, RealTimeDetail detail, string materialInfo,
        List<LocationItem>? locationDesc, CancellationToken cancellationToken)
    {
        // Stays false unless quantity or value changes.
        var isChanged = false;

        // 处理正数量的取消报废（库存增加）
        if (detail.Num > 0)
        {
            // Recovery undoes a damage in Num, AvailableNum and DamageNum, and also lowers LockNum
            // by the same quantity.
            summary.LockNum -= detail.Num;
            summary.Num += detail.Num;
            summary.AvailableNum += detail.Num;
            summary.DamageNum -= detail.Num;
            isChanged = true;
        }

        // The value uses the summary's current PerPrice, not the cost removed when the damage was
        // booked; a null price gives 0. For example, PerPrice 4 and Num 5 give 20.
        var recordValue = summary.PerPrice.HasValue
            ? Math.Max(summary.PerPrice.Value, 0m) * Math.Max(detail.Num, 0)
            : 0;

        // That value is moved from TotalDamageCost back into Cost, so 20 raises Cost by 20 and
        // lowers TotalDamageCost by 20.
        if (recordValue > 0)
        {
            // 处理成本逻辑
            summary.TotalDamageCost -= recordValue;
            summary.Cost += recordValue;
            isChanged = true;
        }

        // Recovered goods are added back to their locations.
        if (locationDesc.HasVal())
        {
            await CombineLocationAsync(summary.MaterialNameListId, materialInfo, locationDesc, true, cancellationToken).ConfigureAwait(false);
        }

        // True if either the quantity or the value moved.
        return isChanged;
    }

    /// <summary>
    /// 处理借用申领操作
    /// </summary>
    /// <param name="summary">库存记录</param>
    /// <param name="detail">明细记录</param>
    /// <param name="materialInfo">物料信息</param>
    /// <param name="locationDesc">库位描述</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>是否发生变化</returns>
    private async Task<bool> ProcessBorrowOperationAsync(RealTimeSummary summary, RealTimeDetail detail, string materialInfo,
        List<LocationItem>? locationDesc, CancellationToken cancellationToken)
    {
        // Stays false unless the quantity is positive.
        var isChanged = false;

        // Borrowing moves quantity from available to locked; Num stays the same because the goods
        // are still counted as stock.
        if (detail.Num > 0)
        {
            summary.LockNum += detail.Num;
            summary.AvailableNum -= detail.Num;
            summary.TotalBorrowNum += detail.Num;
            isChanged = true;
        }

        // The borrowed quantity is removed from its locations even though Num is unchanged.
        if (locationDesc.HasVal())
        {
            await CombineLocationAsync(summary.MaterialNameListId, materialInfo, locationDesc, false, cancellationToken).ConfigureAwait(false);
        }

        // No cost field is touched by a borrow.
        return isChanged;
    }

    /// <summary>
    /// 处理借用归还操作
    /// </summary>
    /// <param name="summary">库存记录</param>
    /// <param name="detail">明细记录</param>
    /// <param name="materialInfo">物料信息</param>
    /// <param name="locationDesc">库位描述</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>是否发生变化</returns>
    private async Task<bool> ProcessBorrowBackOperationAsync(RealTimeSummary summary, RealTimeDetail detail, string materialInfo,
        List<LocationItem>? locationDesc, CancellationToken cancellationToken)
    {
        // Stays false unless the quantity is positive.
        var isChanged = false;

        // Return reverses a borrow: the locked quantity goes back to available, and the lifetime
        // return total grows.
        if (detail.Num > 0)
        {
           summary.LockNum -= detail.Num;
           summary.AvailableNum += detail.Num;
           summary.TotalBorrowBackNum += detail.Num;
           isChanged = true;
        }

        // Returned goods are added back to their locations.
        if (locationDesc.HasVal())
        {
            await CombineLocationAsync(summary.MaterialNameListId, materialInfo, locationDesc, true, cancellationToken).ConfigureAwait(false);
        }

        // No cost field is touched by a return.
        return isChanged;
    }
    
    /// <summary>
    /// 处理盘点操作
    /// </summary>
    /// <param name="summary">库存记录</param>
    /// <param name="detail">明细记录</param>
    /// <param name="locationDesc">库位描述</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>是否发生变化</returns>
    private async Task<bool> ProcessCheckOperationAsync(RealTimeSummary summary, RealTimeDetail detail,
        List<LocationItem>? locationDesc, CancellationToken cancellationToken)
    {
        // For checks, detail.AfterNum holds the counted quantity. When it equals the book quantity
        // nothing changes and the location list is not merged either.
        if (detail.AfterNum == summary.Num) return false;

        // isAdd below picks the location direction: a gain adds locations, a loss removes them.
        var isChanged = false;
        // 判断库位描述增加还是删除
        var isAdd = detail.AfterNum > summary.Num;
        // 处理盘点盘盈的数量
        if (detail.AfterNum > summary.Num)
        {
            // For example, book 20 and counted 26 give a gain of 6.
            decimal winNum = detail.AfterNum - summary.Num;
            if (winNum > 0)
            {
                // The gain raises on-hand and available stock together and is recorded in
                // CheckWinNum.
                summary.Num += winNum;
                summary.AvailableNum += winNum;
                summary.CheckWinNum += winNum;
                // Value is added only when PerPrice is set and positive, so a material with no
                // price gains quantity but no cost.
                if (summary.PerPrice.HasValue)
                {
                    if (summary.PerPrice > 0)
                    {
                        // At PerPrice 5 a gain of 6 adds 30 to both Cost and TotalWinCost.
                        decimal winCost = summary.PerPrice.HasValue ? summary.PerPrice.Value * winNum : 0;
                        summary.Cost += winCost;
                        summary.TotalWinCost += winCost;
                    }
                }

                // Marked changed whether or not a cost was added.
                isChanged = true;
            }
        }
        // 处理盘点盘亏数量
        else if (detail.AfterNum < summary.Num)
        {
            // For example, book 20 and counted 17 give a loss of 3.
            decimal lostNum = summary.Num - detail.AfterNum;
            if (lostNum > 0)
            {
                // The loss lowers on-hand and available stock together and is recorded in
                // CheckLostNum.
                summary.Num -= lostNum;
                summary.AvailableNum -= lostNum;
                summary.CheckLostNum += lostNum;
                // The same price rule applies: no set positive PerPrice means no cost removed.
                if (summary.PerPrice.HasValue)
                {
                    if (summary.PerPrice > 0)
                    {
                        // At PerPrice 5 a loss of 3 removes 15 from Cost and adds it to
                        // TotalLostCost.
                        decimal lostCost = summary.PerPrice.HasValue ? summary.PerPrice.Value * lostNum : 0;
                        summary.Cost -= lostCost;
                        summary.TotalLostCost += lostCost;
                    }
                }

                // Marked changed whether or not a cost was removed.
                isChanged = true;
            }
        }

        if (locationDesc.HasVal())
        {
            // An empty material label is passed here, unlike the other handlers; the direction
            // follows isAdd.
            await CombineLocationAsync(summary.MaterialNameListId, string.Empty, locationDesc, isAdd, cancellationToken).ConfigureAwait(false);
        }

        // True only when a gain or a loss was booked.
        return isChanged;
    }

    /// <summary>
    /// 处理退库操作
    /// </summary>
    /// <param name="summary">库存记录</param>
    /// <param name="detail">明细记录</param>
    /// <param name="materialInfo">物料信息</param>
    /// <param name="locationDesc">库位描述</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>是否发生变化</returns>
    private async Task<bool> ProcessBackOperationAsync( RealTimeSummary summary, RealTimeDetail detail, string materialInfo, 
        List<LocationItem>? locationDesc, CancellationToken cancellationToken)
    {
        // Stays false unless the quantity is positive.
        var isChanged = false;
        if (detail.Num > 0)
        {
           // InBack returns stock to on-hand and available quantity and counts it in TotalBackNum;
           // TotalInNum and TotalCost stay as they are.
           summary.Num += detail.Num;
           summary.AvailableNum += detail.Num;
           summary.TotalBackNum += detail.Num;
           // Value is added at the current PerPrice only when that price is set and positive.
           if (summary.PerPrice.HasValue)
           {
               if (summary.PerPrice.Value > 0)
               {
                   // For example, PerPrice 6 and Num 4 add 24 to Cost.
                   decimal curValue = summary.PerPrice.HasValue ? summary.PerPrice.Value * detail.Num : 0;
                   summary.Cost += curValue;
               }
           }
           // Marked changed even when no value was added.
           isChanged = true;
        }

        if (locationDesc.HasVal())
        {
            // Returned stock is added back to its locations.
            await CombineLocationAsync( summary.MaterialNameListId, materialInfo, locationDesc, true, cancellationToken).ConfigureAwait(false);
        }

        // True only for a positive quantity.
        return isChanged;
    }

    /// <summary>
    /// 处理退货操作
    /// </summary>
    /// <param name="summary">库存记录</param>
    /// <param name="detail">明细记录</param>
    /// <param name="materialInfo">物料信息</param>
    /// <param name="locationDesc">库位描述</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>是否发生变化</returns>
    private async Task<bool> ProcessRefundOperationAsync(RealTimeSummary summary, RealTimeDetail detail,
        string materialInfo, List<LocationItem>? locationDesc, CancellationToken cancellationToken)
    {
        // Stays false unless the quantity changes or the price gets reset.
        var isChanged = false;
        // Refunds undo part of an in-record, so TotalInNum is reduced along with on-hand and
        // available stock, and TotalRefundNum grows.
        if (detail.Num > 0)
        {
           summary.Num -= detail.Num;
           summary.TotalInNum -= detail.Num;
           summary.AvailableNum -= detail.Num;
           summary.TotalRefundNum += detail.Num;
           // Value is removed at the current PerPrice only when it is set and positive.
           if (summary.PerPrice.HasValue)
           {
               if (summary.PerPrice.Value > 0)
               {
                   // Both Cost and TotalCost drop by PerPrice times quantity; for example, 8 times
                   // 3 removes 24 from each.
                   decimal curValue = summary.PerPrice.HasValue ? summary.PerPrice.Value * detail.Num : 0;
                   summary.Cost -= curValue;
                   summary.TotalCost -= curValue;
               }
           }
           // Marked changed even when no value was removed.
           isChanged = true;
        }

        // 检查是否需要根据退货影响修改库存价格
        var priceUpdated = await UpdatePriceIfNeedByRefundIdAsync(summary, detail.OriginId, cancellationToken);
        // The price check runs after the counts and may set PerPrice to an earlier batch's price
        // or to 0; either change also forces a save.
        if (priceUpdated)
        {
            isChanged = true;
        }

        if (locationDesc.HasVal())
        {
            // Refunded stock is removed from its locations.
            await CombineLocationAsync( summary.MaterialNameListId, materialInfo, locationDesc, false, cancellationToken).ConfigureAwait(false);
        }

        // True when either the counts or the price changed.
        return isChanged;
    }
    
    /// <summary>
    /// 合并库存位置信息
    /// </summary>
    /// <param name="materialId">材料ID</param>
    /// <param name="materialInfo">材料信息（编码和名称）</param>
    /// <param name="newLocation">新增库存位置描述</param>
    /// <param name="isAdd"> 是否增加库位</param>
    /// <param name="cancellationToken">取消令牌</param>
    private async Task<bool> CombineLocationAsync(long materialId, string materialInfo, List<LocationItem>? newLocation, bool isAdd, CancellationToken cancellationToken = default)
    {
        // The location service is resolved on each call; it receives the material id, the label,
        // the locations and the add-or-remove direction.
        var locationService = _provider.GetRequiredService<IRealTimeLocationService>();
        // Whether the merge succeeded is returned as a bool.
        return await locationService.SetCombineLocationAsync(materialId, materialInfo, newLocation, isAdd, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// 检查并更新退货时的库存价格
    /// </summary>
    /// <param name="realTimeSummary">实时库存汇总记录</param>
    /// <param name="refundId">退货记录ID</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>是否进行了价格更新</returns>
    private async Task<bool> UpdatePriceIfNeedByRefundIdAsync(RealTimeSummary realTimeSummary, long refundId, CancellationToken cancellationToken = default)
    {
        // Stays false on every path that leaves the price alone.
        var isChanged = false;

        // 1. 获取退货记录
        var refundRepository = _provider.GetRequiredService<ISqlSugarRepository<InRecordRefund>>();
        // The refund row is loaded by the detail's OriginId.
        var refundRecord = await refundRepository.GetByIdAsync(refundId, cancellationToken);
        // A missing refund row leaves the price alone.
        if (refundRecord == null)
        {
            return false;
        }

        // 2. 获取源入库记录
        var inRecordRepository = _provider.GetRequiredService<ISqlSugarRepository<InRecord>>();
        // The refund points back to the in-record it returns goods from.
        var originInRecord = await inRecordRepository.GetByIdAsync(refundRecord.InRecordId, cancellationToken);
        // A missing source in-record also leaves the price alone.
        if (originInRecord == null)
        {
            return false;
        }

        // The material id is taken from the source in-record, not from the summary.
        var materialNameListId = originInRecord.MaterialNameListId;

        // 源入库记录仍有可退货数量，仓库中还有库存，不修改价格
        if (originInRecord.CanRefundNum != 0)
        {
            // Only when the source in-record has exactly 0 left to refund can the price change;
            // any other value, including a negative one, returns here.
            _logger.LogInformation("退货记录ID={RefundId}, 材料ID={MaterialId}, 仍有剩余库存，不修改价格", 
                refundId, materialNameListId);
            // isChanged is still false at this point.
            return isChanged;
        }

        // 3. 检查该材料在源入库记录之后是否还有入库记录
        // 条件：入库记录的材料ID匹配 + 入库记录的InDate时间在源入库记录之后 + Type为Normal + 未删除
        var remainingRefundAbleRecords = await inRecordRepository.AsQueryable()
            .Where(x => 
                // 材料ID匹配
                x.MaterialNameListId == materialNameListId &&
                // 时间在源入库记录之后
                x.InDate > originInRecord.InDate &&
                // 类型为Normal
                x.Type == InRecordType.Normal &&
                // 未删除
                x.IsDelete == 0)
            .CountAsync(cancellationToken);

        // Any later Normal, undeleted in-record of this material keeps the current price as it is.
        if (remainingRefundAbleRecords > 0)
        {
            _logger.LogInformation("退货记录ID={RefundId}, 材料ID={MaterialId}, 本次退货后仍有后续入库记录，不修改价格", 
                refundId, materialNameListId);
            // No price change in this case.
            return false;
        }

        // 4. 查找该材料在源入库记录之前的最新入库记录
        // 条件：材料ID匹配 + 入库时间在源入库记录之前 + Type为Normal + 仍有可退货数量（表示有实际未退货的入库记录）
        var previousInRecord = await inRecordRepository.AsQueryable()
            .Where(x => 
                // 材料ID匹配
                x.MaterialNameListId == materialNameListId &&
                // 入库时间在源入库记录之前
                x.InDate < originInRecord.InDate &&
                // 类型为Normal（正常入库）
                x.Type == InRecordType.Normal &&
                // 未删除
                x.IsDelete == 0 &&
                // 仍有可退货数量（表示有实际未退货的入库记录）
                x.CanRefundNum > 0)
            .OrderByDescending(x => x.InDate)
            .FirstAsync(cancellationToken);

        // 5. 根据情况更新价格
        if (previousInRecord != null)
        {
            // 存在上一批次的入库记录，使用其价格
            var newPrice = previousInRecord.SinglePrice ?? 0;
            // For example, if the fully refunded batch has no later batch and the newest earlier
            // batch with refundable stock cost 6.5, PerPrice becomes 6.5. A null SinglePrice on
            // that batch is treated as 0.
            if (!Equals(realTimeSummary.PerPrice, newPrice))
            {
                // Only assigned when it differs, so isChanged stays false if the price is already
                // correct.
                realTimeSummary.PerPrice = newPrice;
                isChanged = true;
                _logger.LogInformation("退货记录ID={RefundId}, 材料ID={MaterialId}, 使用上次入库记录ID={PreviousId}的价格", 
                    refundId, materialNameListId, previousInRecord.Id);
            }
        }
        else
        {
            // 没有更早的入库记录，价格设置为0
            if (!Equals(realTimeSummary.PerPrice, 0m))
            {
                // With no earlier batch that still has refundable stock, PerPrice falls back to 0.
                realTimeSummary.PerPrice = 0;
                isChanged = true;
                // Logged only when the price actually changed to 0.
                _logger.LogInformation("退货记录ID={RefundId}, 材料ID={MaterialId}, 无历史入库记录，价格设置为0", 
                    refundId, materialNameListId);
            }
        }

        // True only when PerPrice was assigned a different value.
        return isChanged;
    }

    /// <summary>
    /// 处理单个项目的统计数据
    /// </summary>
    /// <param name="projectId">项目ID</param>
    /// <param name="inRecordRepository">入库记录仓储</param>
    /// <param name="inRecordRefundRepository">退货记录仓储</param>
    /// <param name="outRecordRepository">出库记录仓储</param>
    /// <param name="outRecordBackRepository">退库记录仓储</param>
    /// <param name="checkRecordRepository">盘点记录仓储</param>
    /// <param name="damageRecordRepository">报废记录仓储</param>
    /// <param name="borrowRecordRepository">借用记录仓储</param>
    /// <param name="borrowRecordBackRepository">归还记录仓储</param>
    /// <param name="applyListRepository">申领记录仓储</param>
    /// <param name="materialNameListRepository">材料仓储</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>是否处理成功</returns>
    private async Task<bool> ProcessProjectStatsAsync(long projectId, ISqlSugarRepository<InRecord> inRecordRepository,
        ISqlSugarRepository<InRecordRefund> inRecordRefundRepository, ISqlSugarRepository<OutRecord> outRecordRepository,
        ISqlSugarRepository<OutRecordBack> outRecordBackRepository, ISqlSugarRepository<CheckRecord> checkRecordRepository,
        ISqlSugarRepository<DamageRecord> damageRecordRepository, ISqlSugarRepository<BorrowRecord> borrowRecordRepository,
        ISqlSugarRepository<BorrowRecordBack> borrowRecordBackRepository, ISqlSugarRepository<ApplyList> applyListRepository,
        ISqlSugarRepository<MaterialNameList> materialNameListRepository, CancellationToken cancellationToken = default)
    {
        //获取项目下的所有材料Ids
        List<long> allMaterialIds = await materialNameListRepository.AsQueryable().ClearFilter()
            .Where(it => it.ProjectId == projectId)
            .OrderBy(it => it.Id)
            .Select(it => it.Id).ToListAsync(cancellationToken).ConfigureAwait(false);

        // A project with no materials produces nothing to save and counts as success.
        if (!allMaterialIds.HasVal()) return true;

        // ProcessAllEvents replays these details in the order this list holds, so the running
        // totals and the first-in-first-out cost depend on it.
        List<RealTimeDetail> details = await GetAllProjectDetailsAsync(projectId, cancellationToken).ConfigureAwait(false);
        ProjectStatistics statistics;
        // The record cache is loaded only when there are events to replay.
        if (details.HasVal())
        {
            //预加载各类记录数据并按时间处理所有事件
            MaterialDataCache materialData = await PreloadMaterialDataAsync(projectId, details, inRecordRepository, inRecordRefundRepository,
                outRecordRepository, outRecordBackRepository, checkRecordRepository, damageRecordRepository,
                borrowRecordRepository, borrowRecordBackRepository, applyListRepository, cancellationToken).ConfigureAwait(false);
            // Initialisation must come before the replay, because ProcessAllEvents reads summaries
            // and monthly stats by key without creating them.
            statistics = InitializeProjectStatistics(projectId, details, allMaterialIds, materialData);
            // Mutates the summaries, monthly stats and pointer queues held in statistics.
            ProcessAllEvents(details, statistics, materialData);
        }
        else
        {
            // Without details every material still gets a zeroed summary, so saving writes zeros
            // over any existing summary for that project and material.
            statistics = InitializeProjectStatistics(projectId, null, allMaterialIds, null);
        }

        // The whole project is saved together; a false result stops InitStatsAsync.
        return await SaveStatisticsAsync(statistics, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// 初始化项目统计数据
    /// </summary>
    /// <param name="projectId">项目ID</param>
    /// <param name="details">项目库存明细</param>
    /// <param name="allMaterialIds">项目所有材料ID</param>
    /// <param name="materialData">材料数据缓存</param>
    /// <returns>项目统计数据</returns>
    private ProjectStatistics InitializeProjectStatistics(long projectId, List<RealTimeDetail>? details, List<long> allMaterialIds, MaterialDataCache? materialData)
    {
        // All three dictionaries start empty and are filled per material below.
        var statistics = new ProjectStatistics();
        // An empty material list returns empty statistics.
        if (allMaterialIds.HasVal())
        {
            // Duplicates are removed so each material gets a single summary, pointer queue and set
            // of months.
            allMaterialIds = allMaterialIds.Distinct().ToList();
            foreach (var materialId in allMaterialIds)
            {
                // Ids of zero or less are skipped; they also match the 0 that
                // GetMaterialIdFromDetail returns for unresolved details.
                if (materialId > 0)
                {
                    // Id 0 is a placeholder; SaveStatisticsAsync matches rows by ProjectId and
                    // MaterialNameListId to decide between insert and update.
                    RealTimeSummary summary = CreateRealTimeSummary(0, projectId, materialId);
                    statistics.RealTimeSummaries[materialId] = summary;

                    //初始化入库指针队列
                    if (materialData != null)
                    {
                        // Preloaded pointers are sorted oldest first by OrderTime, so the head of
                        // each queue is the oldest batch, which is what ProcessOutRecord consumes
                        // first.
                        var pointers = materialData.InRecordPointers
                            .Where(p => p.MaterialNameListId == materialId)
                            .OrderBy(p => p.OrderTime)
                            .ToList();
                        // Materials without preloaded pointers get no queue here; ProcessInRecord
                        // creates one on the first in-record.
                        if (pointers.Any())
                        {
                            // The queue holds the cached pointer objects themselves, so BalanceNum
                            // changes during the replay are made on those objects.
                            statistics.InRecordPointers[materialId] = new Queue<RealInRecordPointerItem>(pointers);
                        }
                    }

                    //按月份初始化价值统计
                    if (details.HasVal())
                    {
                        // Collects the months in which some detail resolves to this material; the
                        // cache is dereferenced here because ProcessProjectStatsAsync passes a
                        // cache whenever it passes details. Every detail is scanned once per
                        // material.
                        var months = details!
                            .Where(d => GetMaterialIdFromDetail(d, materialData!) == materialId)
                            .Select(d => NStandard.XDateTime.StartOfMonth(d.CreateTime))
                            .Distinct()
                            .ToList();
                        // One stat per material and month, keyed the same way ProcessAllEvents
                        // looks it up.
                        foreach (var month in months)
                        {
                            // Created with IsValid false, so a month is saved only if some event
                            // marks it valid.
                            RealValueTimeStatItem valueStat = CreateRealValueTimeStat(projectId, materialId, month);
                            statistics.RealValueTimeStats[(materialId, month)] = valueStat;
                        }
                    }
                }
            }
        }

        // Holds zeroed state ready for replay or for saving directly.
        return statistics;
    }

    /// <summary>
    /// 根据明细获取对应的材料ID
    /// </summary>
    /// <param name="detail">库存明细</param>
    /// <param name="cache">材料数据缓存</param>
    /// <returns>材料ID，未找到返回0</returns>
    private long GetMaterialIdFromDetail(RealTimeDetail detail, MaterialDataCache cache)
    {
        // Each event type is resolved through its own cache dictionary keyed by the detail's
        // OriginId; DamageRecovery reads the damage records because a recovery points at the
        // damage it reverses.
        switch (detail.EventType)
        {
            case SummaryDetailEventType.In:
                if (cache.InRecords.TryGetValue(detail.OriginId, out var inRecord)) return inRecord.MaterialId;
                break;
            case SummaryDetailEventType.Out:
                if (cache.OutRecords.TryGetValue(detail.OriginId, out var outRecord)) return outRecord.MaterialId;
                break;
            case SummaryDetailEventType.Check:
                if (cache.CheckRecords.TryGetValue(detail.OriginId, out var checkRecord)) return checkRecord.MaterialId;
                break;
            case SummaryDetailEventType.Damage:
                if (cache.DamageRecords.TryGetValue(detail.OriginId, out var damageRecord)) return damageRecord.MaterialId;
                break;
            case SummaryDetailEventType.DamageRecovery:
                if (cache.DamageRecords.TryGetValue(detail.OriginId, out var recoveryRecord)) return recoveryRecord.MaterialId;
                break;
            case SummaryDetailEventType.InBack:
                if (cache.BackRecords.TryGetValue(detail.OriginId, out var backRecord)) return backRecord.MaterialId;
                break;
            case SummaryDetailEventType.Refund:
                if (cache.RefundRecords.TryGetValue(detail.OriginId, out var refundRecord)) return refundRecord.MaterialId;
                break;
            case SummaryDetailEventType.Receive:
                if (cache.BorrowRecords.TryGetValue(detail.OriginId, out var borrowRecord)) return borrowRecord.MaterialId;
                break;
            case SummaryDetailEventType.Back:
                if (cache.BorrowBackRecords.TryGetValue(detail.OriginId, out var borrowBackRecord)) return borrowBackRecord.MaterialId;
                break;
            case SummaryDetailEventType.Apply:
                if (cache.ApplyRecords.TryGetValue(detail.OriginId, out var applyRecord)) return applyRecord.MaterialId;
                break;
        }

        // 0 covers both an event type with no case here and a record missing from the cache;
        // callers treat 0 as no material.
        return 0;
    }

    /// <summary>
    /// 处理所有库存事件
    /// </summary>
    /// <param name="details">库存明细</param>
    /// <param name="statistics">项目统计数据</param>
    /// <param name="materialData">材料数据缓存</param>
    private void ProcessAllEvents(List<RealTimeDetail> details, ProjectStatistics statistics, MaterialDataCache materialData)
    {
        // Events are applied strictly in list order against the running summary.
        foreach (var detail in details)
        {
            long materialId = GetMaterialIdFromDetail(detail, materialData);
            // Details that resolve to no material are skipped without touching any totals.
            if (materialId <= 0) continue;

            // The indexer relies on InitializeProjectStatistics having created a summary for every
            // material the details resolve to.
            RealTimeSummary summary = statistics.RealTimeSummaries[materialId];
            // The month key is the start of the month of the detail's CreateTime, the same key
            // used when the stats were initialised.
            DateTime month = NStandard.XDateTime.StartOfMonth(detail.CreateTime);
            // Read with the indexer as well, so the month entry must already exist.
            RealValueTimeStatItem valueStat = statistics.RealValueTimeStats[(materialId, month)];
            // Borrow, return and apply events change only quantities, so they are not given the
            // monthly value stat.
            switch (detail.EventType)
            {
                case SummaryDetailEventType.In:
                    ProcessInRecord(detail, summary, valueStat, materialData, statistics);
                    break;
                case SummaryDetailEventType.Out:
                    ProcessOutRecord(detail, summary, valueStat, materialData, statistics);
                    break;
                case SummaryDetailEventType.Check:
                    ProcessCheckRecord(detail, summary, valueStat, materialData);
                    break;
                case SummaryDetailEventType.Damage:
                    ProcessDamageRecord(detail, summary, valueStat, materialData);
                    break;
                case SummaryDetailEventType.InBack:
                    ProcessBackRecord(detail, summary, valueStat, materialData);
                    break;
                case SummaryDetailEventType.Refund:
                    ProcessRefundRecord(detail, summary, valueStat, materialData);
                    break;
                case SummaryDetailEventType.Receive:
                    ProcessBorrowRecord(detail, summary, materialData);
                    break;
                case SummaryDetailEventType.Back:
                    ProcessBorrowBackRecord(detail, summary, materialData);
                    break;
                case SummaryDetailEventType.DamageRecovery:
                    ProcessNoOkDamageRecord(detail, summary, valueStat, materialData);
                    break;
                // Apply is replayed here although the live CalculateAfterNum has no Apply case.
                case SummaryDetailEventType.Apply:
                    ProcessTakeRecord(detail, summary, materialData);
                    break;
            }
        }
    }

    /// <summary>
    /// 统计入库记录
    /// </summary>
    private void ProcessInRecord(RealTimeDetail detail, RealTimeSummary summary, RealValueTimeStatItem valueStat,
        MaterialDataCache materialData, ProjectStatistics statistics)
    {
        // A detail whose in-record is not in the cache is ignored entirely.
        if (!materialData.InRecords.TryGetValue(detail.OriginId, out var inRecord)) return;

        // The cached record's unit price values this batch and is also stored on its pointer.
        decimal unitPrice = inRecord.UnitPrice;
        decimal inCost = detail.Num * unitPrice;
        // The record's locations are added into the running location text of the summary.
        string locationDesc = LocationExtension.AddLocationDesc(summary.LocationDesc, inRecord.LocationDesc);
        // PerPrice is a weighted average. For example, Cost 100 with Num 20 plus 10 at 7 gives
        // inCost 70, newCost 170, newNum 30 and PerPrice 170/30, about 5.67.
        decimal newCost = summary.Cost + inCost;
        decimal newNum = summary.Num + detail.Num;
        // When the new quantity is zero or less, the batch's unit price is used instead of
        // dividing.
        summary.PerPrice = newNum > 0 ? newCost / newNum : unitPrice;
        // Counters move only after the average has been taken from the old values.
        summary.Num += detail.Num;
        summary.AvailableNum += detail.Num;
        summary.TotalInNum += detail.Num;
        summary.Cost += inCost;
        summary.TotalCost += inCost;
        summary.LocationDesc = locationDesc;

        // The month stat keeps a snapshot of the running totals, so after the replay each month
        // holds the values as of its last event.
        valueStat.TotalValue = summary.TotalCost;
        valueStat.CurrentTotalValue = summary.Cost;
        // InventoryValue adds up only this month's in-record cost.
        valueStat.InventoryValue += inCost;
        // Marks the month to be saved.
        valueStat.IsValid = true;

        //记录入库指针
        if (!statistics.InRecordPointers.TryGetValue(inRecord.MaterialId, out var pointers))
        {
            pointers = new Queue<RealInRecordPointerItem>();
            statistics.InRecordPointers[inRecord.MaterialId] = pointers;
        }

        // A pointer already queued for this in-record, such as one preloaded from the cache, is
        // kept with its own BalanceNum rather than queued a second time.
        if (!pointers.Any(it => it.InRecordId == detail.OriginId))
        {
            // A new pointer starts with the whole quantity of this event as its remaining balance.
            pointers.Enqueue(new RealInRecordPointerItem
            {
                ProjectId = summary.ProjectId,
                MaterialNameListId = inRecord.MaterialId,
                InRecordId = inRecord.Id,
                BalanceNum = detail.Num,
                SinglePrice = unitPrice,
                OrderTime = inRecord.OrderTime
            });
        }
    }

    /// <summary>
    /// 统计出库记录（按先进先出计算出库成本）
    /// </summary>
    private void ProcessOutRecord(RealTimeDetail detail, RealTimeSummary summary, RealValueTimeStatItem valueStat,
        MaterialDataCache materialData, ProjectStatistics statistics)
    {
        // A detail whose out-record is not in the cache is ignored.
        if (!materialData.OutRecords.TryGetValue(detail.OriginId, out var outRecord)) return;

        decimal outCost = 0;
        // remainNum counts down as batches are consumed.
        decimal remainNum = detail.Num;
        // The record's locations are removed from the running location text.
        string locationDesc = LocationExtension.SubtractLocationDesc(summary.LocationDesc, outRecord.LocationDesc);
        // Cost is taken first in, first out from the material's pointer queue; without a queue the
        // out-record carries no cost.
        if (statistics.InRecordPointers.TryGetValue(outRecord.MaterialId, out var pointers))
        {
            // For example, a queue of 8 at 2 then 10 at 3 and an out of 12 give 8 times 2 = 16,
            // then 4 times 3 = 12, so outCost is 28 and the second batch keeps 6.
            while (remainNum > 0 && pointers.Any())
            {
                var pointer = pointers.Peek();
                // The head batch covers the rest of the quantity.
                if (pointer.BalanceNum >= remainNum)
                {
                    outCost += pointer.SinglePrice * remainNum;
                    pointer.BalanceNum -= remainNum;
                    remainNum = 0;
                    // A batch used up exactly is dequeued, so the head always has a positive
                    // balance.
                    if (pointer.BalanceNum == 0)
                    {
                        pointers.Dequeue();
                    }
                }
                else
                {
                    // The head batch is too small: all of it is used and the loop moves on to the
                    // next batch.
                    outCost += pointer.SinglePrice * pointer.BalanceNum;
                    remainNum -= pointer.BalanceNum;
                    pointers.Dequeue();
                }
            }
        }

        // Quantities always drop by the full detail.Num, even when the queue ran out and part of
        // it got no cost.
        summary.Num -= detail.Num;
        summary.AvailableNum -= detail.Num;
        summary.TotalOutNum += detail.Num;
        // Cost drops by the first-in-first-out amount, not by PerPrice times quantity.
        summary.Cost -= outCost;
        summary.TotalOutCost += outCost;
        summary.LocationDesc = locationDesc;

        // Month snapshot of running totals, plus this month's out value.
        valueStat.TotalValue = summary.TotalCost;
        valueStat.CurrentTotalValue = summary.Cost;
        valueStat.OutboundValue += outCost;
        valueStat.IsValid = true;
    }

    /// <summary>
    /// 统计盘点记录
    /// </summary>
    private void ProcessCheckRecord(RealTimeDetail detail, RealTimeSummary summary, RealValueTimeStatItem valueStat,
        MaterialDataCache materialData)
    {
        // A detail whose check record is not in the cache is ignored.
        if (!materialData.CheckRecords.TryGetValue(detail.OriginId, out var checkRecord)) return;

        // A null PerPrice values gains and losses at 0.
        decimal perPrice = summary.PerPrice ?? 0;
        bool isChanged = false;
        decimal winNum = 0;
        decimal lostNum = 0;
        // detail.Num is the counted quantity and is compared with the running Num; for example,
        // running 12 and counted 9 give a loss of 3.
        if (summary.Num > detail.Num)
        {
            lostNum = summary.Num - detail.Num;
        }
        else
        {
            // Also reached when the two are equal, which gives a gain of 0 and no change.
            winNum = detail.Num - summary.Num;
        }

        // For example, running 9 and counted 14 give a gain of 5, worth 5 times PerPrice.
        if (winNum > 0)
        {
            summary.Num += winNum;
            summary.AvailableNum += winNum;
            summary.CheckWinNum += winNum;
            decimal winCost = perPrice * winNum;
            summary.Cost += winCost;
            summary.TotalWinCost += winCost;
            isChanged = true;
        }
        else if (lostNum > 0)
        {
            // The loss is valued at the running average price.
            summary.Num -= lostNum;
            summary.AvailableNum -= lostNum;
            summary.CheckLostNum += lostNum;
            decimal lostCost = perPrice * lostNum;
            summary.Cost -= lostCost;
            summary.TotalLostCost += lostCost;
            isChanged = true;
        }

        // The month stat and the locations are updated only when the count differed from the
        // running quantity.
        if (isChanged)
        {
            valueStat.TotalValue = summary.TotalCost;
            valueStat.CurrentTotalValue = summary.Cost;
            // Check locations are merged with their own rule rather than added or subtracted.
            summary.LocationDesc = LocationExtension.MergeCheckLocation(summary.LocationDesc, checkRecord.LocationDesc);
            valueStat.IsValid = true;
        }
    }

    /// <summary>
    /// 统计报废记录
    /// </summary>
    private void ProcessDamageRecord(RealTimeDetail detail, RealTimeSummary summary, RealValueTimeStatItem valueStat,
        MaterialDataCache materialData)
    {
        // A detail whose damage record is not in the cache is ignored.
        if (!materialData.DamageRecords.TryGetValue(detail.OriginId, out var damageRecord)) return;

        decimal perPrice = summary.PerPrice ?? 0;
        string locationDesc = LocationExtension.SubtractLocationDesc(summary.LocationDesc, damageRecord.LocationDesc);
        // The damage is valued at the running average; for example, PerPrice 5.5 and Num 2 give
        // 11.
        decimal damageCost = perPrice * detail.Num;
        summary.Num -= detail.Num;
        summary.AvailableNum -= detail.Num;
        summary.DamageNum += detail.Num;
        summary.Cost -= damageCost;
        summary.TotalDamageCost += damageCost;
        summary.LocationDesc = locationDesc;

        valueStat.TotalValue = summary.TotalCost;
        valueStat.CurrentTotalValue = summary.Cost;
        // ScrapValue adds up this month's damaged value.
        valueStat.ScrapValue += damageCost;
        valueStat.IsValid = true;
    }

    /// <summary>
    /// 统计取消报废记录
    /// </summary>
    private void ProcessNoOkDamageRecord(RealTimeDetail detail, RealTimeSummary summary, RealValueTimeStatItem valueStat,
        MaterialDataCache materialData)
    {
        // A recovery looks up the damage record it reverses; without it the detail is ignored.
        if (!materialData.DamageRecords.TryGetValue(detail.OriginId, out var damageRecord)) return;

        decimal perPrice = summary.PerPrice ?? 0;
        string locationDesc = LocationExtension.AddLocationDesc(summary.LocationDesc, damageRecord.LocationDesc);
        // Recovered stock is valued at the current running average. LockNum is not changed here.
        decimal recoveryCost = perPrice * detail.Num;
        summary.Num += detail.Num;
        summary.AvailableNum += detail.Num;
        summary.DamageNum -= detail.Num;
        summary.Cost += recoveryCost;
        summary.TotalDamageCost -= recoveryCost;
        summary.LocationDesc = locationDesc;

        valueStat.TotalValue = summary.TotalCost;
        valueStat.CurrentTotalValue = summary.Cost;
        // A recovery lowers this month's ScrapValue and can take it below zero if the damage fell
        // in an earlier month.
        valueStat.ScrapValue -= recoveryCost;
        valueStat.IsValid = true;
    }

    /// <summary>
    /// 统计退库记录
    /// </summary>
    private void ProcessBackRecord(RealTimeDetail detail, RealTimeSummary summary, RealValueTimeStatItem valueStat,
        MaterialDataCache materialData)
    {
        // A detail whose back record is not in the cache is ignored.
        if (!materialData.BackRecords.TryGetValue(detail.OriginId, out var backRecord)) return;

        decimal perPrice = summary.PerPrice ?? 0;
        string locationDesc = LocationExtension.AddLocationDesc(summary.LocationDesc, backRecord.LocationDesc);
        // Returned stock is valued at the running average and added to Cost only; TotalCost and
        // the month's InventoryValue stay as they are.
        decimal backCost = perPrice * detail.Num;
        summary.Num += detail.Num;
        summary.AvailableNum += detail.Num;
        summary.TotalBackNum += detail.Num;
        summary.Cost += backCost;
        summary.LocationDesc = locationDesc;

        valueStat.TotalValue = summary.TotalCost;
        valueStat.CurrentTotalValue = summary.Cost;
        valueStat.IsValid = true;
    }

    /// <summary>
    /// 统计退货记录
    /// </summary>
    private void ProcessRefundRecord(RealTimeDetail detail, RealTimeSummary summary, RealValueTimeStatItem valueStat,
        MaterialDataCache materialData)
    {
        // A detail whose refund record is not in the cache is ignored.
        if (!materialData.RefundRecords.TryGetValue(detail.OriginId, out var refundRecord)) return;

        // A refund is valued at the refund record's own unit price, not the running average.
        decimal unitPrice = refundRecord.UnitPrice;
        decimal refundCost = detail.Num * unitPrice;
        string locationDesc = LocationExtension.SubtractLocationDesc(summary.LocationDesc, refundRecord.LocationDesc);
        summary.Num -= detail.Num;
        summary.TotalInNum -= detail.Num;
        summary.AvailableNum -= detail.Num;
        summary.TotalRefundNum += detail.Num;
        // Both current Cost and lifetime TotalCost drop, treating the refund as a reversed
        // in-record.
        summary.Cost -= refundCost;
        summary.TotalCost -= refundCost;
        summary.LocationDesc = locationDesc;

        valueStat.TotalValue = summary.TotalCost;
        valueStat.CurrentTotalValue = summary.Cost;
        // This month's InventoryValue drops by the refunded amount.
        valueStat.InventoryValue -= refundCost;
        valueStat.IsValid = true;
    }

    /// <summary>
    /// 统计借用记录
    /// </summary>
    private void ProcessBorrowRecord(RealTimeDetail detail, RealTimeSummary summary, MaterialDataCache materialData)
    {
        // A detail whose borrow record is not in the cache is ignored.
        if (!materialData.BorrowRecords.TryGetValue(detail.OriginId, out var borrowRecord)) return;

        string locationDesc = LocationExtension.SubtractLocationDesc(summary.LocationDesc, borrowRecord.LocationDesc);
        // Borrowing moves quantity from available to locked; no value or month stat changes.
        summary.LockNum += detail.Num;
        summary.AvailableNum -= detail.Num;
        summary.TotalBorrowNum += detail.Num;
        summary.LocationDesc = locationDesc;
    }

    /// <summary>
    /// 统计归还记录
    /// </summary>
    private void ProcessBorrowBackRecord(RealTimeDetail detail, RealTimeSummary summary, MaterialDataCache materialData)
    {
        // A detail whose return record is not in the cache is ignored.
        if (!materialData.BorrowBackRecords.TryGetValue(detail.OriginId, out var borrowBackRecord)) return;

        string locationDesc = LocationExtension.AddLocationDesc(summary.LocationDesc, borrowBackRecord.LocationDesc);
        // Return moves the quantity from locked back to available.
        summary.LockNum -= detail.Num;
        summary.AvailableNum += detail.Num;
        summary.TotalBorrowBackNum += detail.Num;
        summary.LocationDesc = locationDesc;
    }

    /// <summary>
    /// 统计申领记录
    /// </summary>
    private void ProcessTakeRecord(RealTimeDetail detail, RealTimeSummary summary, MaterialDataCache materialData)
    {
        // A detail whose apply record is not in the cache is ignored.
        if (!materialData.ApplyRecords.TryGetValue(detail.OriginId, out var applyRecord)) return;

        // The quantity comes from the cached apply record rather than detail.Num, and Num itself
        // does not change.
        summary.AvailableNum -= applyRecord.Num;
        summary.LockNum += applyRecord.Num;
    }

    /// <summary>
    /// 保存项目统计数据
    /// </summary>
    /// <param name="statistics">项目统计数据</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>是否保存成功</returns>
    private async Task<bool> SaveStatisticsAsync(ProjectStatistics statistics, CancellationToken cancellationToken = default)
    {
        // Reused for each of the three saves below.
        int insertCount;
        //保存实时库存汇总
        if (statistics.RealTimeSummaries.Values.Any())
        {
            // Storageable splits the summaries into inserts and updates by matching ProjectId and
            // MaterialNameListId against existing rows.
            var storageableSummaries = await _repository.Context.Storageable(statistics.RealTimeSummaries.Values.ToList())
                .WhereColumns(it => new { it.ProjectId, it.MaterialNameListId })
                .ToStorageAsync().ConfigureAwait(false);
            // New project-material pairs are inserted.
            insertCount = await storageableSummaries.AsInsertable.ExecuteCommandAsync(cancellationToken).ConfigureAwait(false);
            // Existing pairs are overwritten with the rebuilt values.
            bool summaryUpdated = await storageableSummaries.AsUpdateable.ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
            // The single bar evaluates both sides; the save fails only when nothing was inserted
            // and the update reported no change.
            if (!(insertCount > 0 | summaryUpdated)) return false;
        }

        //保存实时价值统计
        if (statistics.RealValueTimeStats.Values.Any(it => it.IsValid))
        {
            // Months never touched by an event keep IsValid false and are left out of the save.
            var valueStats = statistics.RealValueTimeStats.Values
                .Where(it => it.IsValid)
                .Select(it => it.Adapt<RealValueTimeStat>())
                .ToList();
            if (valueStats.Any())
            {
                // Value stats are matched on project, month and material, so re-running the
                // rebuild updates the same monthly rows.
                var storageableValueStats = await _repository.Context.Storageable(valueStats)
                    .WhereColumns(it => new { it.ProjectId, it.Month, it.MaterialNameListId })
                    .ToStorageAsync().ConfigureAwait(false);
                insertCount = await storageableValueStats.AsInsertable.ExecuteCommandAsync(cancellationToken).ConfigureAwait(false);
                bool valueStatUpdated = await storageableValueStats.AsUpdateable.ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
                // Same rule as for summaries: failure only when neither the insert nor the update
                // changed anything.
                if (!(insertCount > 0 | valueStatUpdated)) return false;
            }
        }

        //保存入库指针
        if (statistics.InRecordPointers.Values.Any(q => q.Any()))
        {
            // Only the head of each queue is saved: the oldest batch that still has a balance.
            // With the key being project and material, there is one stored pointer per material.
            var pointers = statistics.InRecordPointers.Values
                .Where(q => q.Any())
                .Select(q => q.Peek().Adapt<RealInRecordPointer>())
                .ToList();
            if (pointers.Any())
            {
                var storageablePointers = await _repository.Context.Storageable(pointers)
                    .WhereColumns(it => new { it.ProjectId, it.MaterialNameListId })
                    .ToStorageAsync().ConfigureAwait(false);
                insertCount = await storageablePointers.AsInsertable.ExecuteCommandAsync(cancellationToken).ConfigureAwait(false);
                bool pointerUpdated = await storageablePointers.AsUpdateable.ExecuteCommandHasChangeAsync(cancellationToken).ConfigureAwait(false);
                // Same rule again; a false result stops this project's save with the value stats
                // already written.
                if (!(insertCount > 0 | pointerUpdated)) return false;
            }
        }

        // Sections with nothing to save are skipped and do not count as failure.
        return true;
    }

    /// <summary>
    /// 创建初始的实时库存汇总
    /// </summary>
    private RealTimeSummary CreateRealTimeSummary(long id, long projectId, long materialNameListId)
    {
        // Unlike CreateSummaryByInRecordAsync, this sets ProjectId and zeroes the refund, back and
        // cost totals. PerPrice starts at 0 rather than null.
        return new RealTimeSummary
        {
            Id = id,
            ProjectId = projectId,
            MaterialNameListId = materialNameListId,
            Num = 0,
            PerPrice = 0,
            LocationDesc = "[]",
            TotalOutNum = 0,
            CheckWinNum = 0,
            CheckLostNum = 0,
            DamageNum = 0,
            AvailableNum = 0,
            LockNum = 0,
            TotalInNum = 0,
            TotalBorrowNum = 0,
            TotalBorrowBackNum = 0,
            TotalRefundNum = 0,
            TotalBackNum = 0,
            TotalLostCost = 0,
            TotalWinCost = 0,
            TotalDamageCost = 0,
        };
    }

    /// <summary>
    /// 创建初始的实时价值统计项
    /// </summary>
    private RealValueTimeStatItem CreateRealValueTimeStat(long projectId, long materialNameListId, DateTime month)
    {
        // All values start at zero and IsValid is false until some event in that month updates it.
        return new RealValueTimeStatItem
        {
            ProjectId = projectId,
            MaterialNameListId = materialNameListId,
            TotalValue = 0,
            CurrentTotalValue = 0,
            InventoryValue = 0,
            OutboundValue = 0,
            ScrapValue = 0,
            Month = month,
            IsValid = false
        };
    }

    /// <summary>
    /// 获取实时库存明细分页列表
    /// </summary>
    /// <param name="request">分页请求参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>分页结果</returns>
    [DisplayName("获取实时库存明细分页列表")]
    [ApiDescriptionSettings(Name = "page")]
    [HttpPost]
    public virtual async Task<IPagedList<RealTimeDetailItemResponse>> PageAsync(PageRealTimeDetailRequest request, CancellationToken cancellationToken = default)
    {
        // OrderBuilder applies the request's sorting, falling back to the Id column per its
        // arguments; ToPagedListAsync maps each row to the response type.
        return await _repository.AsQueryable()
            .OrderBuilder(request, "", "Id", true)
            .ToPagedListAsync<RealTimeDetail, RealTimeDetailItemResponse>(request, cancellationToken);
    }

    /// <summary>
    /// 获取实时库存明细列表
    /// </summary>
    /// <param name="request">请求参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>明细列表</returns>
    [DisplayName("获取实时库存明细列表")]
    [ApiDescriptionSettings(Name = "list")]
    [HttpPost]
    public virtual async Task<IEnumerable<RealTimeDetailItemResponse>> GetListAsync(ListRealTimeDetailRequest request, CancellationToken cancellationToken = default)
    {
        // Projects every detail row into the item response without paging.
        return await _repository.AsQueryable().Select<RealTimeDetailItemResponse>().ToListAsync(cancellationToken);
    }

    /// <summary>
    /// 获取单条实时库存明细
    /// </summary>
    /// <param name="request">主键请求</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>明细对象</returns>
    [ApiDescriptionSettings(Name = "Get")]
    [HttpGet]
    [DisplayName("获取单条实时库存明细对象实例")]
    public virtual Task<RealTimeDetailResponse> GetAsync([FromQuery] KeyRealTimeDetailRequest request, CancellationToken cancellationToken = default)
    {
        // A null request is rejected with the framework's parameter-null error before any query
        // runs.
        if (request == null) throw Oops.Oh(ErrorCode.ParamNull);

        // Looks up the single detail whose Id equals the requested key and maps it to the response
        // type.
        return _repository.AsQueryable()
            .Where(x => x.Id == request.Id)
            .Select<RealTimeDetailResponse>()
            .FirstAsync(cancellationToken);
    }

    /// <summary>
    /// 设置实时库存明细（存在则更新，否则新增）
    /// </summary>
    /// <param name="request">设置请求</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>是否成功</returns>
    [ApiDescriptionSettings(Name = "Set")]
    [HttpPost]
    [DisplayName("设置实时库存明细")]
    public virtual async Task<bool> SetAsync(SetRealTimeDetailRequest request, CancellationToken cancellationToken = default)
    {
        // A null request is rejected before deciding between update and insert.
        if (request == null) throw Oops.Oh(ErrorCode.ParamNull);

        // An Id of zero or less skips the lookup and always leads to an insert.
        bool exists = request.Id > 0 && await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        bool result;
        if (exists)
        {
            // Update path: only the request's non-null columns are written.
            result = await UpdateAsync(request, cancellationToken);
        }
        else
        {
            // Insert path: only the success flag is returned and the new id is discarded.
            result = (await AddAsync(request, cancellationToken)).Item1;
        }

        // True when the chosen write succeeded.
        return result;
    }

    /// <summary>
    /// 同步实时库存明细
    /// </summary>
    /// <param name="request">同步请求</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>是否同步成功并已发布结果</returns>
    [NonAction]
    [DisplayName("同步实时库存明细")]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetRealTimeDetailRequest> request, CancellationToken cancellationToken = default)
    {
        // Starts as a failure, so a request that is neither a delete with a business id nor
        // carrying data ends as failed.
        SyncResult result = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        // Deletes are keyed by BusinessId, the local detail id, not by the sync request's own Id.
        if (request.IsDeleted && request.BusinessId > 0)
        {
            var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
            // A row that no longer exists counts as deleted. The check is needed because
            // DeleteAsync throws DataNotExist for a missing row.
            bool deleted = !exists || await DeleteAsync(new KeyRealTimeDetailRequest { Id = request.BusinessId }, cancellationToken);
            result = deleted
                ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        else if (!request.IsDeleted && request.Data.HasVal())
        {
            // A positive BusinessId overrides whatever Id the data carries, so the sync targets
            // the row already linked to it.
            if (request.BusinessId > 0)
            {
                request.Data.Id = request.BusinessId;
            }

            // An Id of zero or less goes straight to the insert branch.
            bool exists = request.Data.Id > 0 && await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);
            if (exists)
            {
                // Keeps BusinessId equal to the row being updated, so the published result carries
                // it.
                request.BusinessId = request.Data.Id;
                // Writes only the non-null columns of the data.
                bool updated = await UpdateAsync(request.Data, cancellationToken);
                result = updated
                    ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                    : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                // The new identity comes back with the success flag.
                var (success, id) = await AddAsync(request.Data, cancellationToken);
                if (success)
                {
                    // On success the new local id becomes the BusinessId reported back.
                    request.BusinessId = id;
                }
                result = success
                    ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                    : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
        }

        // The result is published only on success and when a result event id is given; a
        // successful sync without that id still returns false.
        if (result != null && result.SyncStatus == SyncStatus.Success && !string.IsNullOrWhiteSpace(request.ResultEventId))
        {
            // Sends the sync result to the event named by ResultEventId through the message
            // center.
            await MessageCenter.PublishSyncResultAsync(request.ResultEventId, result, cancellationToken);
            return true;
        }

        // Also reached for failed syncs, which are not published.
        return false;
    }

    /// <summary>
    /// 删除实时库存明细
    /// </summary>
    /// <param name="request">主键请求</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>是否删除成功</returns>
    [ApiDescriptionSettings(Name = "Delete")]
    [HttpDelete]
    [DisplayName("删除实时库存明细")]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyRealTimeDetailRequest request, CancellationToken cancellationToken = default)
    {
        // A null request is rejected before the existence check.
        if (request == null) throw Oops.Oh(ErrorCode.ParamNull);

        // Missing rows raise DataNotExist rather than returning false.
        if (!await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken))
        {
            throw Oops.Oh(ErrorCode.DataNotExist);
        }

        // Deletes by Id; the result reports whether the repository delete succeeded.
        return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
    }

    /// <summary>
    /// 新增实时库存明细
    /// </summary>
    /// <param name="request">设置请求</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>是否成功及新增ID</returns>
    private async Task<(bool, long)> AddAsync(SetRealTimeDetailRequest request, CancellationToken cancellationToken = default)
    {
        // A null request is rejected before mapping.
        if (request == null) throw Oops.Oh(ErrorCode.ParamNull);

        // Mapster copies the request's matching properties into a new entity.
        RealTimeDetail item = request.Adapt<RealTimeDetail>();
        bool success = false;
        // Nothing is inserted when the mapped entity does not pass HasVal.
        if (item.HasVal())
        {
            // The returned identity is written back onto the entity.
            item.Id = await _repository.InsertReturnBigIdentityAsync(item, cancellationToken);
            // Success means a positive identity came back.
            success = item.Id > 0;
        }

        // The id is 0 whenever the insert did not succeed.
        return (success, success ? item.Id : 0);
    }

    /// <summary>
    /// 更新实时库存明细
    /// </summary>
    /// <param name="request">设置请求</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>是否成功</returns>
    private async Task<bool> UpdateAsync(SetRealTimeDetailRequest request, CancellationToken cancellationToken = default)
    {
        // A null request is rejected before mapping.
        if (request == null) throw Oops.Oh(ErrorCode.ParamNull);

        // Mapster copies the request's matching properties into a new entity.
        RealTimeDetail item = request.Adapt<RealTimeDetail>();
        bool success = false;
        if (item.HasVal())
        {
            // The row is found by the entity's primary key. IgnoreColumns with
            // ignoreAllNullColumns skips null properties, so a partial request leaves those
            // columns as they are.
            success = await _repository.AsUpdateable(item)
                .IgnoreColumns(ignoreAllNullColumns: true)
                .ExecuteCommandAsync(cancellationToken) > 0;
        }

        // True only when at least one row was affected.
        return success;
    }
}
