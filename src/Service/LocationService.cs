/*
 * Serves the warehouse location (Location) table over a SqlSugar repository and attaches full
 * root-to-node location paths to arbitrary items. SetLocationValueAsync parses each item's
 * LocationDesc into a LocationItem, loads the matching location tree, resolves each path once per
 * location id, and hands every item its path, carrying the item's own Num, through a
 * caller-supplied function. The HTTP endpoints page, list and build trees, add or toggle
 * locations, and move contents between locations by delegating to IRealTimeLocationService.
 * SetAsync and SyncAsync share the private AddAsync/UpdateAsync pair, choosing insert or update by
 * whether the given Id already exists.
 */
using System.ComponentModel;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using RenneVik.Attributes;
using RenneVik.CAP;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Request;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
///     库位服务类
/// </summary>
[Description("库位服务类")]
[DisplayName("库位服务类")]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
public class LocationService(IServiceProvider provider, ISqlSugarRepository<Location> repository)
    : IDynamicApiController, ILocationService, ITransient
{
    /// <summary>
    ///     读取物料位置并设置
    /// </summary>
    public async Task SetLocationValueAsync<TResult, TItem>(IEnumerable<TItem> items,
        Func<IEnumerable<LocationItem>, TResult> setFunc, CancellationToken cancellationToken = default)
        where TItem : ILocationDesc<TResult>
    {
        // Null arguments throw; an empty sequence returns before any database work.
        ArgumentNullException.ThrowIfNull(items);
        ArgumentNullException.ThrowIfNull(setFunc);
        if (!items.Any())
        {
            return;
        }

        // Null comes back when no item has a convertible LocationDesc, no parsed location id is
        // positive, or the tree query finds nothing; in those cases no item is touched.
        var locationMap = await ExtractAndBuildLocationsAsync(items, cancellationToken).ConfigureAwait(false);
        if (locationMap == null || !locationMap.Any())
        {
            return;
        }

        // 并行设置位置值（避免线程竞争）
        var parallelOptions = new ParallelOptions
        {
            CancellationToken = cancellationToken,
            MaxDegreeOfParallelism = Environment.ProcessorCount
        };
        // The dictionary is only read here and each iteration writes only its own item's
        // LocationValue, so setFunc is the one piece that must tolerate concurrent calls.
        Parallel.ForEach(items, parallelOptions, elm =>
        {
            // Keys are the items' LocationId values; an item whose id has no resolved path keeps
            // its current LocationValue. The mapped sequences are deferred Selects, so every
            // enumeration inside setFunc builds fresh LocationItem objects.
            if (locationMap.TryGetValue(elm.LocationId!, out var locations))
            {
                elm.LocationValue = setFunc(locations);
            }
        });
    }

    /// <summary>
    ///     获取库位完整名称
    /// </summary>
    public async Task<List<ValueText<long, List<LocationItem>>>> GetLocationDescAsync(
        List<ValueText<long, List<LocationItem>>> request, CancellationToken cancellationToken = default)
    {
        // The whole Location table is loaded once, and FullLocationName then searches this list in
        // memory instead of querying per row.
        var locations = await repository.AsQueryable().ToListAsync(cancellationToken).ConfigureAwait(false);
        if (!locations.HasVal())
        {
            // With an empty table the request is not echoed back; an empty list is returned
            // instead.
            return new List<ValueText<long, List<LocationItem>>>();
        }

        // Names are written directly onto the LocationItem objects inside the request, and that
        // same request list is returned.
        foreach (var location in request.SelectMany(item => item.Text))
        {
            var model = locations.FirstOrDefault(f => f.Id == location.Id);
            // An id with no matching row gets "unknown" rather than a partial path.
            location.Name = model.HasVal() ? FullLocationName(locations, model!) : "unknown";
        }

        return request;
    }

    /// <summary>
    ///     拼接库位完整路径名称
    /// </summary>
    private static string FullLocationName(List<Location> locations, Location location)
    {
        // Walks up the ParentId chain, prepending each ancestor's name, until a parent id of 0 or
        // less or a parent missing from the list. Example: C (Id 9, Parent 5) under B (Id 5,
        // Parent 1) under A (Id 1, Parent 0) gives [C], then [B, C], then [A, B, C] with parentId
        // 0, so the loop ends.
        var parentId = location.ParentId;
        var names = new List<string> { location.Name };
        do
        {
            location = locations.FirstOrDefault(g => g.Id == parentId)!;
            if (location.HasVal())
            {
                names.Insert(0, location.Name);
                parentId = location.ParentId;
            }
            else
            {
                parentId = 0;
            }
        } while (parentId > 0);

        // The example above yields "A\B\C".
        return string.Join("\\", names);
    }

    /// <summary>
    ///     提取ID并构建库位映射字典
    /// </summary>
    private async Task<Dictionary<long, IEnumerable<LocationItem>>?> ExtractAndBuildLocationsAsync<TItem>(
        IEnumerable<TItem> items, CancellationToken cancellationToken = default) where TItem : ILocationDesc
    {
        // Items with blank descriptions or descriptions that convert to null are dropped.
        // DistinctBy keeps the first item per LocationId, so a later item with the same LocationId
        // but a different description is ignored.
        var locationDict = items
            .Where(item => !string.IsNullOrWhiteSpace(item.LocationDesc))
            .Select(item => new
            {
                ItemId = item.LocationId,
                Location = item.LocationDesc?.ConvertTo<LocationItem>()!
            })
            .Where(x => x.Location != null)
            .DistinctBy(x => x.ItemId)
            .ToDictionary(x => x.ItemId, x => x.Location);

        if (!locationDict.Any())
        {
            // Null rather than an empty dictionary tells the caller there is nothing to resolve.
            return null;
        }

        return await BuildLocationPathsAsync(locationDict, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    ///     构建完整路径字典
    /// </summary>
    private async Task<Dictionary<long, IEnumerable<LocationItem>>?> BuildLocationPathsAsync(
        Dictionary<long, LocationItem> locationDict, CancellationToken cancellationToken = default)
    {
        // 过滤有效ID（避免0值和无效ID）
        var validLocationIds = locationDict.Values
            .Select(loc => loc.Id)
            .Where(id => id > 0)
            .Distinct()
            .ToArray();
        // Every parsed id was 0 or negative, so no tree query is issued.
        if (validLocationIds.Length == 0)
        {
            return null;
        }

        // 转换为object数组（适配SqlSugar查询参数要求）
        var validIdsAsObj = validLocationIds.Select(v => (object)v).ToArray();
        // Builds the Children tree from ParentId links starting at root parent 0, restricted to
        // the requested ids, so path lookups afterwards run in memory.
        var allLocations = await repository.AsQueryable().ToTreeAsync(it => it.Children, it => it.ParentId, 0L,
            validIdsAsObj, it => it.Id).ConfigureAwait(false);

        if (allLocations == null || !allLocations.Any())
        {
            return null;
        }

        // 创建路径查找器（对查询结果构建的树形结构进行路径查询，效率比数据库查询要高）
        var pathFinder = new TreeCollectionFinder<Location>(allLocations);

        // 为每个有效ID预先计算完整路径
        var locationPathCache = new Dictionary<long, IEnumerable<LocationItem>>();
        foreach (var locationId in validLocationIds)
        {
            // A null path means the id was not found in the loaded tree; that id gets no cache
            // entry, and items pointing to it get no value.
            var path = pathFinder.FindPathFast(locationId);
            if (path != null)
            {
                // 构建路径：根节点 -> ... -> 当前节点（LocationItem序列）
                locationPathCache[locationId] = path.Select(node => new LocationItem
                {
                    Id = node.Id,
                    Name = node.Name
                });
            }
        }

        // 映射原始库位项（保留物料数量）
        var locationItemMap = new Dictionary<long, IEnumerable<LocationItem>>();
        // Paths are cached per location, but each item needs its own Num. Example: items 100 (Num
        // 3) and 101 (Num 7), both at location 12, share the cached path for 12, yet item 100's
        // copy carries Num 3 on every node and item 101's carries 7.
        foreach (var kv in locationDict.Where(kv => kv.Value != null))
        {
            var location = kv.Value;
            if (locationPathCache.TryGetValue(location.Id, out var locations) && locations != null)
            {
                locationItemMap[kv.Key] = locations.Select(node => new LocationItem
                {
                    Id = node.Id,
                    Name = node.Name,
                    Num = location.Num // 保留原始物料数量
                });
            }
        }

        // Can be an empty dictionary when no path resolved; SetLocationValueAsync treats that the
        // same as null.
        return locationItemMap;
    }

    /// <summary>
    ///     获取库位分页列表
    /// </summary>
    [DisplayName("获取库位分页列表")]
    [ApiDescriptionSettings(Name = "page")]
    [HttpPost]
    public virtual async Task<IPagedList<LocationItemResponse>> PageAsync(PageLocationRequest request,
        CancellationToken cancellationToken = default)
    {
        // Sorting comes from the request through OrderBuilder, and paging and mapping from
        // Location to LocationItemResponse happen in ToPagedListAsync.
        return await repository.AsQueryable().OrderBuilder(request)
            .ToPagedListAsync<Location, LocationItemResponse>(request, cancellationToken);
    }

    /// <summary>
    ///     获取列表
    /// </summary>
    [DisplayName("获取库位列表")]
    [ApiDescriptionSettings(Name = "list")]
    [HttpPost]
    public virtual async Task<IEnumerable<LocationItemResponse>> GetListAsync(ListLocationRequest request,
        CancellationToken cancellationToken = default)
    {
        // No filter is applied to the query, so every Location row comes back projected to
        // LocationItemResponse.
        return await repository.AsQueryable().Select<LocationItemResponse>().ToListAsync(cancellationToken);
    }

    /// <summary>
    ///     获取仓库位置树形结构
    /// </summary>
    [DisplayName("获取仓库位置树形结构")]
    [ApiDescriptionSettings(Name = "tree")]
    [HttpGet]
    public async Task<IEnumerable<LocationTreeVoResponse>> GetLocationTreeAsync(bool? state = null,
        CancellationToken cancellationToken = default)
    {
        // A null state means no filter; true matches State 1 and false matches State 0. The flat
        // rows are nested by GetTree starting from ParentId 0.
        var result = await repository.AsQueryable().WhereIF(state != null, l => l.State == (state == true ? 1 : 0))
            .Select(l => new LocationTreeVoResponse
            {
                Id = l.Id,
                Name = l.Name,
                ParentId = l.ParentId,
                State = l.State
            })
            .ToListAsync(cancellationToken).ConfigureAwait(false);
        if (result.HasVal())
        {
            return result.GetTree(0);
        }

        // Reached only with an empty list, which is returned as-is.
        return result;
    }

    /// <summary>
    ///    app盘点-获取仓位物料统计结构
    /// </summary>
    [DisplayName(" app-仓位盘点(获取仓位物料统计结构）")]
    [ApiDescriptionSettings(Name = "treeByMaterialStat")]
    [HttpGet]
    public async Task<IEnumerable<LocationTreeStatVoResponse>> GetLocationStatTreeAsync(bool? state = null,
        CancellationToken cancellationToken = default)
    {
        // Same query and nesting as GetLocationTreeAsync, projected into the statistics response
        // type; only Id, Name, ParentId and State are filled here.
        var result = await repository.AsQueryable().WhereIF(state != null, l => l.State == (state == true ? 1 : 0))
            .Select(l => new LocationTreeStatVoResponse
            {
                Id = l.Id,
                Name = l.Name,
                ParentId = l.ParentId,
                State = l.State
            })
            .ToListAsync(cancellationToken).ConfigureAwait(false);
        if (result.HasVal())
        {
            return result.GetTree(0);
        }
        return result;
    }
    
    [DisplayName("新增仓位")]
    [ApiDescriptionSettings(Name = "add")]
    [HttpPost]
    public async Task<bool> AddAsync([FromBody] KeyValuePair<long, string> request, CancellationToken cancellationToken = default)
    {
        // The key is the parent location id and the value the new name; an empty name is a
        // parameter error.
        if (!request.HasVal() || request.Value.IsEmpty())
        {
            throw Oops.Oh(ErrorCode.Parameter);
        }
        // Names must be unique among siblings under the same parent; the same name under a
        // different parent is allowed.
        if(await repository.IsAnyAsync(g=>g.ParentId==request.Key && g.Name == request.Value))
        {
            throw Oops.Oh(ErrorCode.Exist);
        }

        // New locations always start enabled (State 1).
        return await repository.InsertAsync(new Location
        {
            ParentId = request.Key,
            Name = request.Value,
            State = 1
        }, cancellationToken).ConfigureAwait(false);
    }

    [HttpPost]
    [DisplayName("设置仓位启用/禁用状态")]
    [ApiDescriptionSettings(Name = "state")]
    public async Task<bool> SetStateAsync([FromBody] KeyValuePair<long, bool> request, CancellationToken cancellationToken = default)
    {
        if (!request.HasVal())
        {
            throw Oops.Oh(ErrorCode.Parameter);
        }

        // The lookup uses the key as the location id and throws NotFound when no row exists.
        var model = await repository.GetByIdAsync(request.Key, cancellationToken).ConfigureAwait(false);
        if (!model.HasVal())
        {
            throw Oops.Oh(ErrorCode.NotFound);
        }

        // Already in the requested state: report success without writing.
        if (model.State == (request.Value == true ? 1 : 0))
        {
            return true;
        }

        if (await repository.AsUpdateable().SetColumns(it => it.State == (request.Value ? 1 : 0)).Where(it => it.Id == model.Id)
                .ExecuteCommandAsync(cancellationToken).ConfigureAwait(false) <= 0)
        {
            // A zero-row update reports failure, and descendants are then left unchanged.
            return false;
        }

        // Enabling affects only this location; disabled descendants stay disabled.
        if (request.Value == true)
        {
            return true;
        }
        
        var queryable = repository.AsQueryable().Where(it => it.State == 1);
        // The token is set on the shared Ado context because this ToChildListAsync call takes
        // none.
        queryable.Context.Ado.CancellationToken = cancellationToken;
        // Collects the still-enabled (State 1) rows in the subtree under the key so they can be
        // disabled together.
        var childrenItems = await queryable.ToChildListAsync(it => it.ParentId,
            request.Key, true);

        if (!childrenItems.HasVal())
        {
            return true;
        }
        
        // True only if at least one descendant row was actually changed.
        return await repository.AsUpdateable().SetColumns(it => it.State == 0).Where(it => childrenItems.Select(s=>s.Id).Contains(it.Id)).ExecuteCommandAsync(cancellationToken).ConfigureAwait(false)>0;
    }

    [DisplayName("移动仓库")]
    [ApiDescriptionSettings(Name = "move")]
    [HttpPost]
    [UnitOfWork]
    public async Task<bool> MoveAsync([FromBody] KeyValuePair<long,long> request, CancellationToken cancellationToken = default)
    {
        // The key is the source location and the value the target; both must be positive.
        if (!request.HasVal() || request.Key <= 0 || request.Value <= 0)
        {
            throw Oops.Oh(ErrorCode.Parameter);
        }

        // Both ids must exist and differ: source 4 and target 4 match one row, so the count is 1
        // and NotFound is thrown.
        if (await repository.CountAsync(g => g.Id == request.Key ||g.Id==request.Value,cancellationToken).ConfigureAwait(false)!=2)
        {
            throw Oops.Oh(ErrorCode.NotFound);
        }

        // The actual move is done by IRealTimeLocationService, resolved from the provider at call
        // time, inside the unit of work declared on this method.
        return await provider.GetRequiredService<IRealTimeLocationService>().MoveByLocationAsync(request, cancellationToken).ConfigureAwait(false);
    }
    
    /// <summary>
    ///     获取单条对象实例
    /// </summary>
    [ApiDescriptionSettings(Name = "Get")]
    [HttpGet]
    [DisplayName("获取单条库位对象实例")]
    public virtual Task<LocationResponse> GetAsync([FromQuery] KeyLocationRequest request,
        CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.Parameter);
        }

        return repository.AsQueryable()
            .Where(x => x.Id == request.Id)
            .Select<LocationResponse>().FirstAsync(cancellationToken);
    }

    /// <summary>
    ///     保存
    /// </summary>
    [ApiDescriptionSettings(Name = "Set")]
    [HttpPost]
    [DisplayName("设置库位")]
    public virtual async Task<bool> SetAsync(SetLocationRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.Parameter);
        }

        var exec = false;
        // A positive Id that matches no row falls through to an insert, not an update.
        var isEdit = request.Id > 0;
        if (isEdit)
        {
            isEdit = await repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        }

        if (isEdit)
        {
            exec = await UpdateAsync(request, cancellationToken);
        }
        else
        {
            // Only the success flag is used here; the new id in Item2 is discarded.
            exec = (await AddAsync(request, cancellationToken)).Item1;
        }

        return exec;
    }

    [NonAction]
    [DisplayName("同步库位")]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetLocationRequest> request,
        CancellationToken cancellationToken = default)
    {
        // Starts as a failure, so a delete with BusinessId 0 or a non-delete without Data leaves
        // it failed and returns false.
        var syncResult = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        if (request.IsDeleted && request.BusinessId > 0)
        {
            var exists = await repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
            // Deleting a row that no longer exists counts as a successful sync.
            syncResult = !exists || await DeleteAsync(new KeyLocationRequest { Id = request.BusinessId }, cancellationToken)
                ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        else if (!request.IsDeleted && request.Data.HasVal())
        {
            if (request.BusinessId > 0)
            {
                // A positive BusinessId overrides whatever Id the payload carries.
                request.Data.Id = request.BusinessId;
            }

            var isEdit = request.Data.Id > 0;
            if (isEdit)
            {
                isEdit = await repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);
            }

            if (isEdit)
            {
                // BusinessId is set before the update so the published result carries the local
                // id.
                request.BusinessId = request.Data.Id;
                syncResult = await UpdateAsync(request.Data, cancellationToken)
                    ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                    : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                var add = await AddAsync(request.Data, cancellationToken);
                if (add.Item1)
                {
                    // On insert, the generated id becomes the BusinessId reported back.
                    request.BusinessId = add.Item2;
                }

                syncResult = add.Item1
                    ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                    : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
        }

        // A result is published only for a success with a ResultEventId; a success without an
        // event id still returns false.
        if (syncResult is { SyncStatus: SyncStatus.Success } &&
            !string.IsNullOrWhiteSpace(request.ResultEventId))
        {
            // 发送同步结果消息
            await MessageCenter.PublishSyncResultAsync(request.ResultEventId, syncResult, cancellationToken);
            return true;
        }

        return false;
    }

    /// <summary>
    ///     删除
    /// </summary>
    [ApiDescriptionSettings(Name = "Delete")]
    [HttpDelete]
    [DisplayName("删除库位")]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyLocationRequest request,
        CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.Parameter);
        }

        // A missing row throws NotFound instead of returning false.
        if (!await repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken))
        {
            throw Oops.Oh(ErrorCode.NotFound);
        }

        return await repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
    }

    private async Task<(bool, long)> AddAsync(SetLocationRequest request,
        CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.Parameter);
        }

        // Mapster maps the request to a new Location entity.
        var item = request.Adapt<Location>();
        var result = false;
        if (item.HasVal() && await repository.InsertAsync(item, cancellationToken))
        {
            // Success also requires the insert to have populated a positive Id on the entity,
            // which is then returned as Item2; failures return 0.
            result = item.Id > 0;
        }

        return new ValueTuple<bool, long>(result, result ? item.Id : 0);
    }

    private async Task<bool> UpdateAsync(SetLocationRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.Parameter);
        }

        var item = request.Adapt<Location>();
        var result = false;
        if (item.HasVal())
        {
            // The first IgnoreColumns argument skips null-valued properties, so request fields
            // left null keep their stored values.
            result = await repository.AsUpdateable(item).IgnoreColumns(true, false, false)
                .ExecuteCommandAsync(cancellationToken) > 0;
        }

        return result;
    }
}
