/*
 * Serves real-time stock summary rows over HTTP: paged and full listing, value details that show
 * either cumulative or current figures with an Excel export, summary and special-material pages,
 * moves between locations, single lookup, upsert, delete, and sync from queued messages. Every
 * query and write goes through the injected summary repository. Other services and repositories
 * are resolved from the provider at call time. SetAsync and SyncAsync both choose between the
 * private insert and update helpers by checking whether the target id exists. SyncAsync publishes
 * its outcome only on success. The Full* helpers fill location text, type names and lock location
 * text onto response items after they are loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using SqlSugar;
using RenneVik.CAP;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Request;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service
{
    /// <summary>
    /// 实时库存汇总服务类
    /// </summary>
    [Description("实时库存汇总服务类")]
    [DisplayName("实时库存汇总服务类")]
    [ApiDescriptionSettings("Warehouse", Module = "wh")]
    public partial class RealTimeSummaryService : BaseService, IRealTimeSummaryService
    {
        /// <summary>
        /// Resolves the location, material type, collection and real-time location dependencies
        /// inside the methods that need them, not in the constructor.
        /// </summary>
        private readonly IServiceProvider _provider;
        /// <summary>
        /// Summary rows are the base for every query, insert, update and delete here.
        /// </summary>
        private readonly ISqlSugarRepository<RealTimeSummary> _repository;

        public RealTimeSummaryService(IServiceProvider provider, ISqlSugarRepository<RealTimeSummary> repository) : base(provider)
        {
            _provider = provider;
            _repository = repository;
        }

        /// <summary>
        /// 获取实时库存汇总分页列表
        /// </summary>
        /// <param name="request">查询条件</param>
        /// <param name="cancellationToken"></param>
        /// <returns>分页结果+Items明细</returns>
        [DisplayName("获取实时库存汇总分页列表")]
        [ApiDescriptionSettings(Name = "page")]
        [HttpPost]
        public virtual async Task<IPagedList<RealTimeSummaryItemResponse>> PageAsync(PageRealTimeSummaryRequest request, CancellationToken cancellationToken = default)
        {
            // Applies ordering built from the request, then pages and projects the rows to the
            // item response in one call.
            return await _repository.AsQueryable()
                .OrderBuilder(request)
                .ToPagedListAsync<RealTimeSummary, RealTimeSummaryItemResponse>(request, cancellationToken);
        }

        /// <summary>
        /// 获取实时库存汇总列表
        /// </summary>
        /// <param name="request">查询条件</param>
        /// <param name="cancellationToken"></param>
        /// <returns>符合条件的明细</returns>
        [DisplayName("获取实时库存汇总列表")]
        [ApiDescriptionSettings(Name = "list")]
        [HttpPost]
        public virtual async Task<IEnumerable<RealTimeSummaryItemResponse>> GetListAsync(ListRealTimeSummaryRequest request, CancellationToken cancellationToken = default)
        {
            // Projects every summary row into the item response and returns them as one unpaged
            // list.
            return await _repository.AsQueryable().Select<RealTimeSummaryItemResponse>().ToListAsync(cancellationToken);
        }

        #region:MaterialSummaryService 物资汇总

        /// <summary>
        /// 获取开累/当前库存价值明细）
        /// </summary>
        /// <param name="request">查询条件</param>
        /// <param name="cancellationToken"></param>
        /// <returns>符合条件的明细</returns>
        [DisplayName("获取开累/当前库存价值明细）")]
        [ApiDescriptionSettings(Name = "DetailItems")]
        [HttpGet]
        [NonAction]
        public async Task<IPagedList<InventoryValueDetailResponse>> GetDetailItemsAsync(InventoryValueDetailRequest request, CancellationToken cancellationToken = default)
        {
            // Receives the total matching row count from ToPageListAsync after the query runs, and
            // becomes Total in the returned page.
            RefAsync<int> _total = 0;
            // The inner joins drop summary rows whose material name or material type row is
            // missing. The type filter applies only when MaterialTypeId > 0, and the name-contains
            // filter only when KeyWord is non-empty. Type 0 picks cumulative inbound quantity and
            // total cost, and any other value picks current quantity and cost; e.g. Type=1 gives
            // Num=r.Num and TotalValue=r.Cost.
            var query = await _repository.AsQueryable().InnerJoin<MaterialNameList>((r, m) => m.Id == r.MaterialNameListId)
                .InnerJoin<MaterialType>((r, m, t) => t.Id == m.MaterialTypeId)
                .WhereIF(request.MaterialTypeId > 0, (r, m) => m.MaterialTypeId == request.MaterialTypeId)
                .WhereIF(!request.KeyWord.IsEmpty(), (r, m) => SqlFunc.Contains(m.Name, request.KeyWord))
                .Select((r, m, t) => new InventoryValueDetailResponse
                {
                    Id = r.Id,
                    Name = m.Name,
                    MaterialType = t.Name,
                    Num = request.Type == 0 ? r.TotalInNum : r.Num,  //0开累，1当前；
                    Unit = m.UnitName,
                    TotalValue = request.Type == 0 ? r.TotalCost : r.Cost,  //0开累，1当前；
                })
                .OrderBuilder(request)
                .ToPageListAsync(request.Page, request.Size, _total, cancellationToken);
            // Page and PageSize are echoed from the request as given, not recalculated from the
            // total.
            return new PagedList<InventoryValueDetailResponse>() { Items = query, Page = request.Page, PageSize = request.Size, Total = _total };
        }




        /// <summary>
        /// 导出开累/当前库存价值明细）
        /// </summary>
        /// <param name="request">查询条件</param>
        /// <param name="cancellationToken"></param>
        /// <returns>符合条件的明细</returns>
        [DisplayName("导出开累/当前库存价值明细）")]
        [ApiDescriptionSettings(Name = "ExportDetailItems")]
        [HttpGet]
        [NonAction]
        public async Task<FileResult> ExportDetailItemsAsync(InventoryValueDetailRequest request, CancellationToken cancellationToken = default)
        {
            // Runs the same joins, filters and Type switch as GetDetailItemsAsync but with no
            // paging, so every matching row goes into the file; filter changes must be made in
            // both methods to keep screen and export in step.
            var query = await _repository.AsQueryable().InnerJoin<MaterialNameList>((r, m) => m.Id == r.MaterialNameListId)
                .InnerJoin<MaterialType>((r, m, t) => t.Id == m.MaterialTypeId)
                .WhereIF(request.MaterialTypeId > 0, (r, m) => m.MaterialTypeId == request.MaterialTypeId)
                .WhereIF(!request.KeyWord.IsEmpty(), (r, m) => SqlFunc.Contains(m.Name, request.KeyWord))
                .Select((r, m, t) => new InventoryValueDetailResponse
                {
                    Id = r.Id,
                    Name = m.Name,
                    MaterialType = t.Name,
                    Num = request.Type == 0 ? r.TotalInNum : r.Num,  //0开累，1当前；
                    Unit = m.UnitName,
                    TotalValue = request.Type == 0 ? r.TotalCost : r.Cost,  //0开累，1当前；
                })
                .OrderBuilder(request)
                .ToListAsync(cancellationToken);
            // Hands the whole unpaged list to Excel, which builds the returned file result.
            return Excel(query);
        }

        /// <summary>
        /// 获取实时库存汇总分页数据）
        /// </summary>
        /// <param name="request">查询条件</param>
        /// <param name="cancellationToken"></param>
        /// <returns>符合条件的明细</returns>
        [DisplayName("获取实时库存汇总分页数据）")]
        [ApiDescriptionSettings(Name = "SummaryPage")]
        [HttpPost]
        public async Task<IPagedList<InventoryDataVoResponse>> GetMaterialSummaryPageAsync(QueryInventoryDataRequest request, CancellationToken cancellationToken = default)
        {

            // Always asks for lock information to be completed on the inventory summary page.
            return await GetSummaryPageAsync(request, true, cancellationToken);
        }

        #endregion:MaterialSummaryService 物资汇总

        #region:SpecialMaterialSummaryService 特殊物资

        /// <summary>
        /// 获取特殊物资实时库存汇总分页数据）
        /// </summary>
        /// <param name="request">查询条件</param>
        /// <param name="cancellationToken"></param>
        /// <returns>符合条件的明细</returns>
        [DisplayName("获取特殊物资实时库存汇总分页数据）")]
        [ApiDescriptionSettings(Name = "SpecialMaterialPage")]
        [HttpPost]
        public async Task<IPagedList<ApplyForDataVoResponse>> GetSpecialMaterialForSummaryPageAsync(QueryApplyDataRequest request, CancellationToken cancellationToken = default)
        {
            // Always asks for lock information to be completed on the special-material page.
            return await GetApplyForSummaryPageAsync(request, true, cancellationToken);
        }

        /// <summary>
        /// 移动仓库）
        /// </summary>
        /// <param name="request">查询条件</param>
        /// <param name="cancellationToken"></param>
        /// <returns>true/false</returns>
        [DisplayName("移动仓库）")]
        [ApiDescriptionSettings(Name = "move")]
        [HttpPost]
        public async Task<bool> MoveAsync(MoveInventoryDataRequest request, CancellationToken cancellationToken = default)
        {
            // Checks run cheapest first: the request and a positive Id, then the source list, then
            // the destinations. A bad request is rejected before any database lookup.
            if (!request.HasVal() || request.Id <= 0)
            {
                throw Oops.Oh(ErrorCode.BadRequest);
            }

            // The source list must be non-empty, and every source id must be positive.
            if (!request.FromLocationIds.HasVal() || request.FromLocationIds.Any(g => g <= 0))
            {
                throw Oops.Oh(string.Format(L.Get("RealTimeSummary_Required_Move", "{0}不能为空或数据有误"), "移出地"));
            }

            // Every destination needs both a positive Id and a positive Num. A single
            // zero-quantity destination rejects the whole move.
            if (!request.ToLocations.HasVal() || request.ToLocations.Any(g => g.Id <= 0 || g.Num <= 0))
            {
                throw Oops.Oh(string.Format(L.Get("RealTimeSummary_Required_Move", "{0}不能为空或数据有误"), "移入地"));
            }

            // Confirms that the summary row exists before delegating, so an unknown id yields
            // NoFoundData instead of a downstream failure.
            var entity = await _repository.GetByIdAsync(request.Id, cancellationToken).ConfigureAwait(false);
            if (!entity.HasVal())
            {
                throw Oops.Oh(ErrorCode.NoFoundData);
            }

            // The caller sends the summary row's id, which is replaced here with that row's
            // MaterialNameListId. The move service therefore receives a material id, and the
            // caller's request object is changed in place.
            request.Id = entity.MaterialNameListId;

            // The actual move and its result come entirely from the real-time location service.
            return await _provider.GetRequiredService<IRealTimeLocationService>().MoveByMaterialAsync(request, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// 获取领料数据分页
        /// </summary>
        /// <param name="request">查询条件</param>
        /// <param name="isLockInfo">是否补全锁定信息</param>
        /// <returns>符合条件的明细</returns>
        private async Task<IPagedList<ApplyForDataVoResponse>> GetApplyForSummaryPageAsync(QueryApplyDataRequest request, bool isLockInfo = false, CancellationToken cancellationToken = default)
        {
            // Short-circuits before the main query. When the user has no collections, or the
            // requested page starts past the last one, an empty page comes back. E.g. count 15,
            // Size 10: Page 2 starts at 10 < 15 and continues, while Page 3 starts at 20 ≥ 15 and
            // returns empty.
            if (request.IsMyCollection) //当只显示我常用的时候可以直接判断存在不存在进行返回，不存在返回的时候直接返回空对象
            {
                var count = await GetMyCollectionCountAsync(request.IsApplyTask, cancellationToken);
                if (count <= 0 || count <= (request.Page - 1) * request.Size)
                {
                    // The empty result keeps the requested Page and Size with Total 0, so clients
                    // still see which page they asked for.
                    return new PagedList<ApplyForDataVoResponse>() { Items = [], Page = request.Page, PageSize = request.Size, Total = 0 };
                }
            }

            // Stays null unless the recently-used filter is on, and is passed to GetAsQueryable
            // either way.
            List<ValueText<long, DateTime>>? applyItems = null;
            var userIdStr = User.UserId.ToString();
            if (request.IsRecentlyUsed)  //当只显示最近使用的时候可以直接判断存在不存在进行返回，不存在返回的时候直接返回空对象
            {
                // The fetched list drives the same page-start check as the collection branch, and
                // is then handed on to the query rather than fetched again.
                applyItems = await GetApplyItemsAsync(request.IsApplyTask, userIdStr, cancellationToken);
                if (!applyItems.HasVal() || applyItems.Count <= (request.Page - 1) * request.Size)
                {
                    return new PagedList<ApplyForDataVoResponse>() { Items = [], Page = request.Page, PageSize = request.Size, Total = 0 };
                }
            }

            // Both response page methods end here with their own response type, and isLockInfo is
            // forwarded unchanged.
            return await GetAsQueryable<ApplyForDataVoResponse>(request, userIdStr, applyItems, isLockInfo, cancellationToken);
        }


        /// <summary>
        /// 获取登录人的自定义常用的个数
        /// </summary>
        /// <param name="isApplyTask">true申领类</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<int> GetMyCollectionCountAsync(bool isApplyTask, CancellationToken cancellationToken = default)
        {
            var _collectionRep = _provider.GetRequiredService<ISqlSugarRepository<Collection>>();
            // Counts only collections created by the current user, using the Apply type when
            // isApplyTask is true and Stockings otherwise.
            return await _collectionRep.CountAsync(g => g.Type == (isApplyTask ? MaterialCollectionType.Apply : MaterialCollectionType.Stockings) && g.CreateBy == User.UserId, cancellationToken);
        }


        /// <summary>
        /// 获取物资汇总分页数据
        /// </summary>
        /// <param name="request"></param>
        /// <param name="isLockInfo"></param>
        /// <returns></returns>
        private async Task<IPagedList<InventoryDataVoResponse>> GetSummaryPageAsync(QueryInventoryDataRequest request, bool isLockInfo = false, CancellationToken cancellationToken = default)
        {
            // Mapster converts the inventory request into the apply request shape so both pages
            // share one query path. No recently-used list is passed.
            return await GetAsQueryable<InventoryDataVoResponse>(request.Adapt<QueryApplyDataRequest>(), User.UserId.ToString(), null, isLockInfo, cancellationToken);
        }

        /// <summary>
        /// 补齐领用数据
        /// </summary>
        /// <param name="items">所有物资对象</param>
        private async Task FullEndDataAsync<T>(List<T> items, bool isLockInfo = false, CancellationToken cancellationToken = default) where T : InventoryDataVoResponse
        {
            // The location lookup runs only when at least one item carries location items, which
            // avoids an empty remote call.
            if (items.Any(g => g.LocationItems.HasVal()))
            {
                await FullLocationAsync(items, cancellationToken);
            }

            // Type names are filled in every case, whatever isLockInfo is.
            await FullMaterialTypeNameAsync(items, cancellationToken);

            if (isLockInfo)
            {
                // Lock locations are resolved only when isLockInfo is set and at least one lock
                // entry has both a LocationId and a LocationItemVo. The helper filters with the
                // same predicate.
                if (items.Any(g => g.LockRealTimeVos.HasVal() && g.LockRealTimeVos!.Any(l => l.LocationId.HasValue && l.LocationItemVo.HasVal())))
                {
                    await FullLockRealTimeLocationAsync(items, cancellationToken);
                }
            }
        }

        /// <summary>
        /// 补全位置名称
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="items">物资实时对象</param>
        /// <param name="cancellationToken"></param>
        private async Task FullLocationAsync<T>(List<T> items, CancellationToken cancellationToken = default) where T : InventoryDataVoResponse
        {
            // Sends one entry per item that has locations, keyed by item Id, so the results can be
            // matched back to items by Id.
            var result = await _provider.GetRequiredService<ILocationService>().GetLocationDescAsync(items.Where(g => g.LocationItems.HasVal()).Select(s => new ValueText<long, List<LocationItem>>() { Value = s.Id, Text = s.LocationItems }).ToList(), cancellationToken);
            if (!result.HasVal())
            {
                return;
            }

            // Each result with non-empty text is paired with every item of the same Id, and items
            // without a match keep their earlier values. The display text joins entries with ';'
            // as Name(Num), but shows the entry's Id when Name is "unknown". E.g. [{A, Num 5},
            // {unknown, Id 7}] gives "A(5);unknown(7)".
            foreach (var (acc, by) in result.Where(g => g.Text.HasVal()).SelectMany(result => items.Where(g => g.Id == result.Value), (result, item) => (result, item)))
            {
                by.LocationDescJSONStrWithName = JsonConvert.SerializeObject(acc.Text!, JsonConstant.CacheSerializerSettings);
                by.LocationShowTxt = string.Join(';', acc.Text!.Select(s => $"{s.Name}({("unknown".Equals(s.Name) ? s.Id : s.Num)})"));
            }
        }

        /// <summary>
        /// 补全类型名字
        /// </summary>
        /// <param name="items">物资实时对象</param>
        private async Task FullMaterialTypeNameAsync<T>(List<T> items, CancellationToken cancellationToken = default) where T : InventoryDataVoResponse
        {
            // Distinct type ids are sent, so items sharing a type cost one lookup entry.
            var all = await _provider.GetRequiredService<IMaterialTypeService>().GetAllTypeNameAsync(items.Select(s => s.TypeId).Distinct(), cancellationToken);
            if (!all.HasVal())
            {
                return;
            }

            // Items whose TypeId has no match in the result keep whatever TypeName they had.
            foreach (var (type, by) in all.SelectMany(type => items.Where(l => l.TypeId == type.Value), (type, item) => (type, item)))
            {
                by.TypeName = type.Text!;
            }
        }

        /// <summary>
        /// 补全锁定库存的位置名称
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="items">物资实时对象</param>
        /// <param name="cancellationToken"></param>
        private async Task FullLockRealTimeLocationAsync<T>(List<T> items, CancellationToken cancellationToken = default) where T : InventoryDataVoResponse
        {
            var _loss = _provider.GetRequiredService<ILocationService>();
            // Collects one entry per distinct LocationId. When several locks share a location, the
            // first lock's LocationItemVo is the one sent.
            var locationIds = new List<ValueText<long, List<LocationItem>>>();
            foreach (var item in items.Where(g => g.LockRealTimeVos.HasVal() && g.LockRealTimeVos!.Any(l => l.LocationId.HasValue && l.LocationItemVo.HasVal())))
            {
                foreach (var _lock in item.LockRealTimeVos!.Where(l => l.LocationId.HasValue && l.LocationItemVo.HasVal()))
                {
                    if (!locationIds.Any(g => g.Value == _lock.LocationId!.Value))
                    {
                        locationIds.Add(new ValueText<long, List<LocationItem>>() { Value = _lock.LocationId!.Value, Text = [_lock.LocationItemVo!] });
                    }
                }
            }
            // One batched call covers every qualifying lock across all items.
            var result = await _loss.GetLocationDescAsync(locationIds, cancellationToken);
            if (!result.HasVal())
            {
                return;
            }

            // Declared once and reassigned for each lock below.
            List<LocationItem>? _accounts = null;

            foreach (var by in items.Where(g => g.LockRealTimeVos.HasVal() && g.LockRealTimeVos!.Any(l => l.LocationId.HasValue && l.LocationItemVo.HasVal())))
            {
                foreach (var _lock in by.LockRealTimeVos!.Where(l => l.LocationId.HasValue && l.LocationItemVo.HasVal()))
                {
                    // Takes the first result whose Value equals this lock's location; a missing or
                    // empty match falls to the unknown text.
                    _accounts = result.FirstOrDefault(f => f.Value == _lock.LocationId!.Value)?.Text;
                    // The text uses the lock's own Num rather than the location entry's quantity,
                    // except that "unknown" names show the entry's Id. E.g. a lock with Num 3 at
                    // location 12: with entry B the text is "B(3)", and with no match it is
                    // "unknown(12)".
                    _lock.LocationShowTxt = !_accounts.HasVal() ? $"unknown({_lock.LocationId!.Value})" : string.Join(';', _accounts!.Select(s => $"{s.Name}({("unknown".Equals(s.Name) ? s.Id : _lock.Num)})"));
                }
            }
        }

        #endregion:SpecialMaterialSummaryService 特殊物资

        #region:common

        /// <summary>
        /// 获取单条实时库存汇总对象实例
        /// </summary>
        /// <param name="request">条件查询对象</param>
        /// <param name="cancellationToken"></param>
        /// <returns>单条实时库存汇总结果</returns>
        [DisplayName("获取单条实时库存汇总对象实例")]
        [ApiDescriptionSettings(Name = "Get")]
        [HttpGet]
        public virtual Task<RealTimeSummaryResponse> GetAsync([FromQuery] KeyRealTimeSummaryRequest request, CancellationToken cancellationToken = default)
        {
            if (request == null)
            {
                throw Oops.Oh(ErrorCode.BadRequest);
            }
            // Looks up by Id only and projects straight to the response.
            return _repository.AsQueryable().Where(x => x.Id == request.Id).Select<RealTimeSummaryResponse>().FirstAsync(cancellationToken);
        }

        /// <summary>
        /// 设置实时库存汇总
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <param name="cancellationToken"></param>
        /// <returns>true/false</returns>
        [DisplayName("设置实时库存汇总")]
        [ApiDescriptionSettings(Name = "Set")]
        [HttpPost]
        public virtual async Task<bool> SetAsync(SetRealTimeSummaryRequest request, CancellationToken cancellationToken = default)
        {
            if (request == null)
            {
                throw Oops.Oh(ErrorCode.BadRequest);
            }

            // An Id > 0 that matches a row is updated. Anything else is inserted, including a
            // positive Id with no row. The insert's new id is discarded and only the success flag
            // is returned.
            var bOk = false;
            var flag = request.Id > 0;
            if (flag)
            {
                flag = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
            }

            if (flag)
            {
                bOk = await UpdateAsync(request, cancellationToken);
            }
            else
            {
                (bOk, _) = await AddAsync(request, cancellationToken);
            }

            return bOk;
        }

        /// <summary>
        /// 同步实时库存汇总
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <param name="cancellationToken"></param>
        /// <returns>true/false</returns>
        [DisplayName("同步实时库存汇总")]
        [NonAction]
        public virtual async Task<bool> SyncAsync(SyncRequest<SetRealTimeSummaryRequest> request, CancellationToken cancellationToken = default)
        {
            // Starts as a failure, so a delete with no positive BusinessId, or an upsert with no
            // Data, ends with false and nothing published.
            var syncResult = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            if (request.IsDeleted && request.BusinessId > 0)
            {
                // A row that is already gone locally counts as deleted, so a redelivered delete succeeds.
                var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
                // Goes through the public DeleteAsync, which repeats the existence check before
                // deleting.
                syncResult = (!exists || await DeleteAsync(new() { Id = request.BusinessId }, cancellationToken)) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else if (!request.IsDeleted && request.Data.HasVal())
            {
                if (request.BusinessId > 0)
                {
                    // A positive BusinessId overrides whatever Id the payload carried, so the sync
                    // targets that row.
                    request.Data!.Id = request.BusinessId;
                }
                // Uses the same existence-based insert-or-update choice as SetAsync.
                var flag = request.Data!.Id > 0;
                if (flag)
                {
                    flag = await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);
                }

                if (flag)
                {
                    // BusinessId is set to the updated row's id so the published result names it.
                    request.BusinessId = request.Data!.Id;
                    syncResult = (await UpdateAsync(request.Data, cancellationToken)) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
                }
                else
                {
                    var (Result, relationId) = await AddAsync(request.Data, cancellationToken);
                    // After a successful insert, BusinessId becomes the new identity; after a
                    // failure, it keeps its incoming value.
                    request.BusinessId = Result ? relationId : request.BusinessId;
                    syncResult = Result ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
                }
            }

            // Publishes only a successful result that has a ResultEventId. True means it was
            // published; a failure, or a success with no event id, returns false.
            if (syncResult != null && syncResult.SyncStatus == SyncStatus.Success && !string.IsNullOrWhiteSpace(request.ResultEventId))
            {
                await MessageCenter.PublishSyncResultAsync(request.ResultEventId, syncResult, cancellationToken);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 删除实时库存汇总
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <param name="cancellationToken"></param>
        /// <returns>true/false</returns>
        [DisplayName("删除实时库存汇总")]
        [ApiDescriptionSettings(Name = "Delete")]
        [HttpDelete]
        public virtual async Task<bool> DeleteAsync([FromQuery] KeyRealTimeSummaryRequest request, CancellationToken cancellationToken = default)
        {
            if (request == null)
            {
                throw Oops.Oh(ErrorCode.BadRequest);
            }

            // Checks existence first so a missing row raises NoFoundData instead of quietly
            // returning false.
            if (!await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken))
            {
                throw Oops.Oh(ErrorCode.NoFoundData);
            }
            return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
        }

        #endregion:common

        #region:private

        /// <summary>
        /// 添加实时库存汇总
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <param name="cancellationToken"></param>
        /// <returns>true/false</returns>
        private async Task<(bool Result, long RelationId)> AddAsync(SetRealTimeSummaryRequest request, CancellationToken cancellationToken = default)
        {
            if (request == null)
            {
                throw Oops.Oh(ErrorCode.BadRequest);
            }

            // Mapster maps the request onto a new entity, and the insert runs only if that mapping
            // produced a value.
            var newItem = request.Adapt<RealTimeSummary>();
            var result = false;
            if (newItem.HasVal())
            {
                // The database-generated identity is written back onto the entity, and a positive
                // value counts as success.
                newItem.Id = await _repository.InsertReturnBigIdentityAsync(newItem, cancellationToken);
                result = newItem.Id > 0;
            }

            // RelationId is 0 whenever the insert did not succeed.
            return (result, result ? newItem.Id : 0);
        }


        /// <summary>
        /// 更新实时库存汇总
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <param name="cancellationToken"></param>
        /// <returns>true/false</returns>
        private async Task<bool> UpdateAsync(SetRealTimeSummaryRequest request, CancellationToken cancellationToken = default)
        {
            if (request == null)
            {
                throw Oops.Oh(ErrorCode.BadRequest);
            }

            // The update matches the row by the Id copied from the request.
            var update = request.Adapt<RealTimeSummary>();
            var result = false;
            if (update.HasVal())
            {
                // With SqlSugar's ignore-null-columns argument set, null properties on the mapped
                // entity are left out of the SQL, so columns the request left null keep their
                // stored values. Success means at least one row was affected.
                result = await _repository.AsUpdateable(update).IgnoreColumns(true, false, false).ExecuteCommandAsync(cancellationToken) > 0;
            }

            return result;
        }

        #endregion:private
    }
}
