/*
 * Backs the real-time inventory listing. GetApplyItemsAsync turns a user's applies or purchase
 * requests into materials ranked by last request time. GetAsQueryable pages the project's stock
 * joined to its materials under optional keyword, type, favourite and recent filters. It then maps
 * the page to the caller's response type, takes locations from the real-time location table where
 * present, optionally attaches lock records, and finishes with FullEndDataAsync.
 */
using RenneVik.Warehouse.DataEntity;

namespace RenneVik.Warehouse.Service
{
    public partial class RealTimeSummaryService
    {
        /// <summary>
        /// 当前用户最近申领的物料及其最后申领时间（最近的在前）
        /// </summary>
        private async Task<List<ValueText<long, DateTime>>> GetApplyItemsAsync(bool isApplyTask, string userId, CancellationToken cancellationToken = default)
        {
            // isApplyTask selects apply records; otherwise purchase records are used.
            var applyType = isApplyTask ? ApplyType.Apply : ApplyType.Purchase;
            var applies = await _provider.GetRequiredService<ISqlSugarRepository<ApplyList>>().AsQueryable()
                .Where(it => it.CreateUserId == userId && it.ApplyType == applyType && it.ProjectId == User.ProjectId)
                .Select(it => new { it.MaterialNameListId, it.CreateTime })
                .ToListAsync(cancellationToken).ConfigureAwait(false);
            // Keeps each material's latest request time, newest first; material 5 requested at t1
            // and t3 and material 8 at t2 give 5 then 8. Value is the material id and Text is the
            // time.
            return applies.GroupBy(it => it.MaterialNameListId)
                .Select(g => new ValueText<long, DateTime>(g.Key, g.Max(it => it.CreateTime)))
                .OrderByDescending(it => it.Text)
                .ToList();
        }

        /// <summary>
        /// 当前项目的实时库存分页：关键字、物料分类（含子分类）、我的常用、最近使用（applyItems）筛选，并补全位置、分类名称与锁定信息
        /// </summary>
        private async Task<IPagedList<T>> GetAsQueryable<T>(QueryApplyDataRequest request, string userId, List<ValueText<long, DateTime>>? applyItems,
            bool isLockInfo, CancellationToken cancellationToken = default) where T : InventoryDataVoResponse
        {
            var projectId = User.ProjectId;
            // The type filter covers all levels of children of the given type and is looked up
            // only for an id above 0; null leaves types unfiltered.
            List<long>? typeIds = request.MaterialTypeId > 0
                ? await _provider.GetRequiredService<IMaterialTypeService>().GetAllLevelChildrenAsync([request.MaterialTypeId], cancellationToken: cancellationToken).ConfigureAwait(false)
                : null;
            List<long>? collected = null;
            // Favourites come from the current user's collections of the kind that matches
            // IsApplyTask; a user with none still gets a non-null empty list, so the filter stays
            // on.
            if (request.IsMyCollection)
            {
                var type = request.IsApplyTask ? MaterialCollectionType.Apply : MaterialCollectionType.Stockings;
                collected = await _provider.GetRequiredService<ISqlSugarRepository<Collection>>().AsQueryable()
                    .Where(g => g.Type == type && g.CreateBy == User.UserId)
                    .Select(g => g.MaterialId).ToListAsync(cancellationToken).ConfigureAwait(false);
            }
            // Null applyItems means no recent filter; otherwise only these material ids pass, and
            // their order is reused below.
            var recent = applyItems?.Select(it => it.Value).ToList();

            // ToPageListAsync fills this with the count of all matching rows, not just those on
            // this page.
            RefAsync<int> total = 0;
            var rows = await _repository.AsQueryable()
                .InnerJoin<MaterialNameList>((r, m) => m.Id == r.MaterialNameListId)
                .Where((r, m) => r.ProjectId == projectId)
                .WhereIF(!request.KeyWord.IsEmpty(), (r, m) => m.Name.Contains(request.KeyWord!) || m.Code.Contains(request.KeyWord!))
                .WhereIF(typeIds != null, (r, m) => typeIds!.Contains(m.MaterialTypeId))
                .WhereIF(collected != null, (r, m) => collected!.Contains(m.Id))
                .WhereIF(recent != null, (r, m) => recent!.Contains(m.Id))
                .OrderBy((r, m) => m.Code)
                .Select((r, m) => new SummaryRow
                {
                    Id = r.Id, MaterialNameListId = m.Id, Code = m.Code, Name = m.Name, MSize = m.MSize, UnitName = m.UnitName,
                    PhotoUrl = m.PhotoUrl, Num = r.Num, LockNum = r.LockNum, AvailableNum = r.AvailableNum, TypeId = m.MaterialTypeId,
                    LocationDesc = r.LocationDesc,
                })
                .ToPageListAsync(request.Page, request.Size, total, cancellationToken).ConfigureAwait(false);

            var items = rows.Select(row =>
            {
                var item = row.Adapt<T>();
                item.LocationItems = string.IsNullOrWhiteSpace(row.LocationDesc) ? null
                    : JsonConvert.DeserializeObject<List<LocationItem>>(row.LocationDesc, JsonConstant.CacheSerializerSettings);
                return item;
            }).ToList();
            // The page is already cut in code order, so recency ordering holds only within a page;
            // IndexOf scans the list once for each item.
            if (recent != null) items = items.OrderBy(it => recent.IndexOf(it.MaterialNameListId)).ToList();

            // 库位取实时库位表（入库、出库、移库所写），没有时取汇总记录上的库位
            var materialIds = items.Select(it => it.MaterialNameListId).ToList();
            // One query covers every material on the page; any material with rows here has the
            // JSON locations from its summary row fully replaced.
            var placed = (await _provider.GetRequiredService<ISqlSugarRepository<RealTimeLocation>>().AsQueryable()
                .Where(l => materialIds.Contains(l.MaterialId)).ToListAsync(cancellationToken).ConfigureAwait(false)).ToLookup(l => l.MaterialId);
            foreach (var item in items.Where(it => placed.Contains(it.MaterialNameListId)))
                item.LocationItems = placed[item.MaterialNameListId].Select(l => new LocationItem { Id = l.LocationId, Num = l.Num }).ToList();

            // Lock records are read in one query for the whole page, and only when requested and
            // when the page is not empty.
            if (isLockInfo && items.Count > 0)
            {
                var locks = await _provider.GetRequiredService<ISqlSugarRepository<LockRealtime>>().AsQueryable()
                    .Where(l => materialIds.Contains(l.MaterialNameListId))
                    .ToListAsync(cancellationToken).ConfigureAwait(false);
                foreach (var item in items)
                {
                    // Filters the shared lock list for each item; LocationItemVo is built only
                    // when the lock has a location.
                    item.LockRealTimeVos = locks.Where(l => l.MaterialNameListId == item.MaterialNameListId).Select(l => new LockRealTimeVoResponse
                    {
                        EventType = l.EventType, Num = l.Num, CreateTime = l.CreateTime, CreateUserName = l.CreateUserName, LocationId = l.LocationId,
                        LocationItemVo = l.LocationId.HasValue ? new LocationItem { Id = l.LocationId.Value, Num = l.Num } : null,
                    }).ToList();
                }
            }

            await FullEndDataAsync(items, isLockInfo, cancellationToken).ConfigureAwait(false);

            // The total comes from the query, so it can exceed items.Count.
            return new PagedList<T>(items, total, request.Page, request.Size);
        }

        /// <summary>实时库存与物料的一行</summary>
        private sealed class SummaryRow
        {
            public long Id { get; set; }
            public long MaterialNameListId { get; set; }
            public string? Code { get; set; }
            public string? Name { get; set; }
            public string? MSize { get; set; }
            public string? UnitName { get; set; }
            public string? PhotoUrl { get; set; }
            public decimal Num { get; set; }
            public decimal LockNum { get; set; }
            public decimal AvailableNum { get; set; }
            public long TypeId { get; set; }
            /// <summary>
            /// A JSON list of LocationItem, deserialized into LocationItems when it is not blank.
            /// </summary>
            public string? LocationDesc { get; set; }
        }
    }
}
