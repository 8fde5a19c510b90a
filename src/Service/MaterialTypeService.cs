/*
 * Exposes material type records as a Furion dynamic API over one SqlSugar repository: creating,
 * updating, enabling and deleting types, listing and paging them, building trees and parent/child
 * chains, and managing the paired labour-item and tool flags. Every public method reads or writes
 * through _repository directly. SetAsync and SyncAsync route to the private AddAsync or
 * UpdateAsync depending on whether a row with the id already exists, and SyncAsync also publishes
 * its outcome through MessageCenter. Hierarchy queries follow ParentId links, using SqlSugar's
 * ToChildListAsync for descendants and in-memory recursion over a loaded list for nesting and
 * ancestor chains. Labour and tool markings each have a flag (IsLabour, IsTool) and a state
 * (LabourState, ToolState), and enabling one kind is refused while the other kind is active.
 */
using System.ComponentModel;

using Furion.DynamicApiController;
using Furion.FriendlyException;

using Mapster;

using Microsoft.AspNetCore.Mvc;

using SqlSugar;

using RenneVik.CAP;
using RenneVik.CBP.Abstraction;
using RenneVik.Enums;
using RenneVik.Localization;
using RenneVik.Request;
using RenneVik.Warehouse.Abstraction;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;


/// <summary>
/// 材料分类服务接口实现
/// </summary>
[Description("材料分类服务类")]
[DisplayName("材料分类服务类")]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
public class MaterialTypeService : BaseService, IDynamicApiController, IMaterialTypeService
{
    /// <summary>
    /// Kept alongside the same provider handed to BaseService through the constructor.
    /// </summary>
    private readonly IServiceProvider _provider;
    /// <summary>
    /// Repository for the material type table; every query and write in this class goes through it.
    /// </summary>
    private readonly ISqlSugarRepository<RenneVik.Warehouse.DataEntity.MaterialType> _repository;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="provider"></param>
    /// <param name="repository"></param>
    /// <returns></returns>
    public MaterialTypeService(IServiceProvider provider, ISqlSugarRepository<RenneVik.Warehouse.DataEntity.MaterialType> repository) : base(provider)
    {
        _provider = provider;
        _repository = repository;
    }

    /// <summary>
    /// 类型新增
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("类型新增")]
    [ApiDescriptionSettings(Name = "Add")]
    [HttpPost]
    public async Task<bool> AddAsync(AddMaterialTypeRequest request, CancellationToken cancellationToken = default)
    {
        // A ParentId of 0 or less is treated as top-level: no parent lookup is made and the level
        // stays 1.
        var parentId = request.ParentId;
        var materialType = request.Adapt<RenneVik.Warehouse.DataEntity.MaterialType>();
        var level = 1;

        var parent = parentId > 0 ? await _repository.GetByIdAsync(parentId, cancellationToken).ConfigureAwait(false) : null;

        // Parent1Id starts as the requested parent and is replaced by the parent's own Parent1Id
        // when the parent exists; a top-level parent stores 0 there, so the parent itself is kept
        // as the top ancestor.
        materialType.Parent1Id = parentId;
        if (parent.HasVal())
        {
            // The level is one deeper than the parent's; a parent whose Level is null counts as 0,
            // so its child gets 1. Example: a parent at Level 2 gives the new type Level 3.
            level = parent.Level.GetValueOrDefault() + 1;
            materialType.Parent1Id = parent.Parent1Id > 0 ? parent.Parent1Id : parentId;
        }
        materialType.Level = level;
        // Types created here start enabled, which is the state PageAsync filters on.
        materialType.State = 1;

        // The generated identity is written back onto the entity, and success means it came back
        // positive.
        materialType.Id = await _repository.InsertReturnBigIdentityAsync(materialType, cancellationToken);
        return materialType.Id > 0;
    }

    /// <summary>
    /// 更改物料类型状态
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("更改物料类型状态")]
    [ApiDescriptionSettings(Name = "ChangeStatus")]
    [HttpPost]
    public async Task<bool> ChangeStatusAsync(ChangeEnableRequest request, CancellationToken cancellationToken = default)
    {
        // Matches the row only while it is in the opposite state: enabling looks for State 0,
        // disabling looks for State 1.
        var whereExpression = Expressionable.Create<RenneVik.Warehouse.DataEntity.MaterialType>()
                                            .And(it => it.Id == request.Id)
                                            .And(it => it.State == (request.IsEnable ? 0 : 1))
                                            .ToExpression();

        // No match means the id is absent or the row already has the requested state; both cases
        // report true without writing. Example: IsEnable true on a row with State 1 returns true
        // at once.
        if (!await _repository.IsAnyAsync(whereExpression, cancellationToken).ConfigureAwait(false))
        {
            return true;
        }

        // In SqlSugar's SetColumns the == expression assigns State; the same filter is reused so
        // only a row still in the old state is changed, and the result says whether any row
        // changed.
        return await _repository.AsUpdateable()
                                .SetColumns(it => it.State == (request.IsEnable ? 1 : 0))
                                .Where(whereExpression)
                                .ExecuteCommandHasChangeAsync(cancellationToken)
                                .ConfigureAwait(false);
    }

    /// <summary>
    /// 获取材料分类分页列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取材料分类分页列表")]
    [ApiDescriptionSettings(Name = "page")]
    [HttpPost]
    public virtual async Task<IPagedList<RenneVik.Warehouse.Response.MaterialTypeItemResponse>> PageAsync(PageMaterialTypeRequest request, CancellationToken cancellationToken = default)
    {
        // Only enabled rows are paged. Type 1 keeps labour items, 2 keeps tools, 9 keeps rows that
        // are neither; any other Type applies no type filter. A non-empty Name is trimmed and
        // matched as a substring. Ordering goes through OrderBuilder with Id passed as the column,
        // and rows are mapped to MaterialTypeItemResponse per page.
        return await _repository.AsQueryable().Where(t => t.State == 1)
                                              .WhereIF(request.Type == 1, t => t.IsLabour == 1)
                                              .WhereIF(request.Type == 2, t => t.IsTool == 1)
                                              .WhereIF(request.Type == 9, t => t.IsLabour != 1 && t.IsTool != 1)
                                              .WhereIF(!request.Name.IsEmpty(), t => t.Name.Contains(request.Name.Trim()))
                                              .OrderBuilder(request, "", "Id", true)
                                              .ToPagedListAsync<RenneVik.Warehouse.DataEntity.MaterialType, RenneVik.Warehouse.Response.MaterialTypeItemResponse>(request, cancellationToken);
    }

    /// <summary>
    /// 获取材料分类列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取材料分类列表")]
    [ApiDescriptionSettings(Name = "list")]
    [HttpPost]
    public virtual async Task<IEnumerable<RenneVik.Warehouse.Response.MaterialTypeItemResponse>> GetListAsync(ListMaterialTypeRequest request, CancellationToken cancellationToken = default)
    {
        // Returns every row, enabled or not, projected into MaterialTypeItemResponse.
        return await _repository.AsQueryable()
                                .Select<RenneVik.Warehouse.Response.MaterialTypeItemResponse>()
                                .ToListAsync(cancellationToken);
    }

    /// <summary>
    /// 获取单条材料分类对象实例
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取单条材料分类对象实例")]
    [ApiDescriptionSettings(Name = "Get")]
    [HttpGet]
    public virtual Task<RenneVik.Warehouse.Response.MaterialTypeResponse> GetAsync([FromQuery] KeyMaterialTypeRequest request, CancellationToken cancellationToken = default)
    {
        // A null request is reported as the default error code rather than queried.
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.Default);
        }
        // Looks the row up by Id and projects it straight into MaterialTypeResponse in the query.
        return _repository.AsQueryable()
                          .Where(x => x.Id == request.Id)
                          .Select<RenneVik.Warehouse.Response.MaterialTypeResponse>()
                          .FirstAsync(cancellationToken);
    }

    /// <summary>
    /// 设置材料分类
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("设置材料分类")]
    [ApiDescriptionSettings(Name = "Set")]
    [HttpPost]
    public virtual async Task<bool> SetAsync(SetMaterialTypeRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.Default);
        }

        var res = false;

        // An Id of 0 or less skips the lookup and inserts; a positive Id that is not found also
        // inserts.
        var isExist = request.Id > 0 && await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);

        if (isExist)
        {
            res = await UpdateAsync(request, cancellationToken);
        }
        else
        {
            // Only the success flag of the private AddAsync tuple is used here; the new id is not
            // returned.
            res = (await AddAsync(request, cancellationToken)).Item1;
        }
        return res;
    }

    /// <summary>
    /// 同步材料分类
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [NonAction]
    [DisplayName("同步材料分类")]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetMaterialTypeRequest> request, CancellationToken cancellationToken = default)
    {
        // The result starts as Fail, so any path below that does not replace it leads to a false
        // return and no publish.
        SyncResult resultReq = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);


        // A delete needs a BusinessId; a deleted flag without one writes nothing.
        if (request.IsDeleted && request.BusinessId > 0)
        {
            // A BusinessId already gone is treated as a successful delete, which also keeps
            // DeleteAsync from throwing its not-found error.
            var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
            resultReq = (!exists || await DeleteAsync(new KeyMaterialTypeRequest() { Id = request.BusinessId }, cancellationToken)) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        else if (!request.IsDeleted && request.Data.HasVal())
        {
            // A positive BusinessId overrides Data.Id, so the incoming record targets the local
            // row it is linked to.
            if (request.BusinessId > 0)
            {
                request.Data.Id = request.BusinessId;
            }
            // Updates only when the id exists locally; otherwise the record is inserted, even if
            // it carries a positive id.
            var isUpdate = request.Data.Id > 0 && await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);
            if (isUpdate)
            {
                // Records the local id in BusinessId so the result names the written row,
                // including when the id came from Data rather than BusinessId.
                request.BusinessId = request.Data.Id;
                resultReq = (await UpdateAsync(request.Data, cancellationToken)) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                var resp = await AddAsync(request.Data, cancellationToken);
                if (resp.Item1)
                {
                    // The newly generated identity becomes the BusinessId reported back in the
                    // result.
                    request.BusinessId = resp.Item2;
                }
                resultReq = resp.Item1 ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);

            }
        }

        // Publishes only successful results and only when ResultEventId is non-blank; the method
        // returns true only in that case, so a successful write without an event id still returns
        // false.
        if (resultReq is not null && resultReq.SyncStatus == SyncStatus.Success && !string.IsNullOrWhiteSpace(request.ResultEventId))
        {
            await MessageCenter.PublishSyncResultAsync(request.ResultEventId, resultReq, cancellationToken);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 删除材料分类
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("删除材料分类")]
    [ApiDescriptionSettings(Name = "Delete")]
    [HttpDelete]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyMaterialTypeRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.Default);
        }

        // A missing id raises the D4002 error instead of returning false.
        var isExist = await _repository.IsAnyAsync(x => x.Id == request.Id, cancellationToken);
        if (!isExist)
        {
            throw Oops.Oh(ErrorCode.D4002);
        }

        // Deletes by id and returns the repository's delete result.
        return await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken);
    }

    /// <summary>
    /// 新增材料分类
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<(bool, long)> AddAsync(SetMaterialTypeRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.Default);
        }

        // Mapster copies the request fields onto a new entity; no Level, Parent1Id or State is
        // computed on this path, unlike the public AddAsync.
        var item = request.Adapt<RenneVik.Warehouse.DataEntity.MaterialType>();
        var res = false;
        if (item.HasVal())
        {
            item.Id = await _repository.InsertReturnBigIdentityAsync(item, cancellationToken);
            res = item.Id > 0;
        }
        // Returns (success, new id), with 0 as the id when the insert did not succeed.
        return (res, res ? item.Id : 0);
    }

    /// <summary>
    /// 更新材料分类
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<bool> UpdateAsync(SetMaterialTypeRequest request, CancellationToken cancellationToken = default)
    {
        if (request == null)
        {
            throw Oops.Oh(ErrorCode.Default);
        }

        var item = request.Adapt<RenneVik.Warehouse.DataEntity.MaterialType>();
        var res = false;
        if (item.HasVal())
        {
            // IgnoreColumns(true) makes SqlSugar skip null properties, so fields left null in the
            // request keep their stored values; the row is matched by the entity's primary key.
            res = await _repository.AsUpdateable(item)
                                   .IgnoreColumns(true)
                                   .ExecuteCommandAsync(cancellationToken) > 0;
        }

        return res;
    }

    /// <summary>
    /// 物料类型树
    /// </summary>
    /// <param name="state"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取物料类型树形结构")]
    [ApiDescriptionSettings(Name = $"tree")]
    [HttpGet]
    public async Task<IEnumerable<MaterialTypeTreeVoResponse>> GetTreeAsync(bool? state = null, CancellationToken cancellationToken = default)
    {
        // With no state every row is included; true filters on State 1 and false on State 0.
        var query = _repository.AsQueryable().WhereIF(state.HasValue, g => g.State == (state.Value ? 1 : 0))
            .Select(g => new MaterialTypeTreeVoResponse()
            {
                Id = g.Id,
                Name = g.Name,
                Code = g.Code,
                ParentId = g.ParentId,
                Level = g.Level,
                State = g.State
            });
        var list = await query.ToListAsync(cancellationToken).ConfigureAwait(false);

        // An empty result is returned as is, without building a tree.
        if (!list.HasVal()) return list;

        // Hands the flat list to TreeHelper.GetTree with 0 as the root parent id.
        return TreeHelper.GetTree(list, 0);
    }

    /// <summary>
    /// 获取物料类型下拉列表
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取物料类型下拉列表")]
    [ApiDescriptionSettings(Name = $"MaterialTypeItems")]
    [HttpGet]
    public async Task<IEnumerable<MaterialTypeItemResponse>> GetMaterialTypeItemsAsync(CancellationToken cancellationToken = default)
    {
        // All rows in any state, ordered by Id, are loaded and then mapped with Mapster.
        return (await _repository.AsQueryable().OrderBuilder(item => item.Id).ToListAsync(cancellationToken)).Adapt<IEnumerable<MaterialTypeItemResponse>>();
    }

    /// <summary>
    /// 获取指定物料类型劳保用品
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取指定的物料类型")]
    [ApiDescriptionSettings(Name = $"SpecialMaterialTypeItems")]
    [HttpGet]
    public async Task<IEnumerable<SpecialMaterialTypeResponse>> GetSpecialMaterialTypeItemsAsync(bool isLabour, CancellationToken cancellationToken = default)
    {
        // The two WhereIF conditions are exclusive, so exactly one applies: true keeps
        // labour-flagged rows and false keeps tool-flagged rows, with no check on LabourState or
        // ToolState.
        return (await _repository.AsQueryable()
                                        .WhereIF(isLabour == true, item => item.IsLabour == 1)
                                        .WhereIF(isLabour == false, item => item.IsTool == 1).OrderBuilder(item => item.Id).ToListAsync(cancellationToken)).Adapt<IEnumerable<SpecialMaterialTypeResponse>>();
    }

    /// <summary>
    /// 获取分类（所有级别）
    /// </summary>
    /// <param name="pIds"></param>
    /// <returns></returns>
    [DisplayName("获取指定物料分类的所有子分类")]
    [ApiDescriptionSettings(Name = $"AllLevelChildrens")]
    [HttpPost]
    public async Task<List<long>> GetAllLevelChildrenAsync(List<long> pIds, int? state = null, CancellationToken cancellationToken = default)
    {
        // Null or empty input returns an empty list without querying.
        if (pIds == null || pIds.Count == 0)
        {
            return new();
        }

        // 需要查询分类的直接父级ID列表
        var parentIds = pIds.Distinct().Cast<object>().ToArray();

        // Defaults to 1 but is only applied when state was supplied, so without state all states
        // are searched.
        int status = state.HasValue ? state.Value : 1;
        // 查询分类数据，包括直接父级及其所有子级
        var query = _repository.AsQueryable()
                               .WhereIF(state.HasValue, it => it.State == status);
        // ToChildListAsync takes no token, so cancellation is set on the context's Ado object
        // before the call.
        query.Context.Ado.CancellationToken = cancellationToken;
        // Walks ParentId links down from the given ids; the true argument keeps the starting rows
        // themselves in the result.
        var children = await query.ToChildListAsync(it => it.ParentId, parentIds, true);

        // 提取分类ID列表
        var ids = children.Select(c => c.Id).ToList();

        // Requested ids are added back even if they are absent from the table or filtered out by
        // state.
        ids.AddRange(pIds);

        // Duplicates are removed and ids sorted ascending. Example: pIds [5] with rows 5, 7
        // (parent 5) and 9 (parent 7) gives [5, 7, 9].
        return ids.Distinct().OrderBy(v => v).ToList();
    }

    /// <summary>
    /// 获取分类（所有级别）
    /// </summary>
    /// <param name="pIds"></param>
    /// <returns></returns>
    [DisplayName("获取指定物料分类的所有子分类")]
    [ApiDescriptionSettings(Name = $"Childrens")]
    [HttpPost]
    public async Task<List<Hierarchy>> GetChildrenAsync(List<long> pIds, int? state = null, CancellationToken cancellationToken = default)
    {
        var result = new List<Hierarchy>();
        if (pIds == null || pIds.Count == 0)
        {
            return result;
        }

        // Duplicates are removed first so each requested id yields at most one root entry.
        pIds = pIds.Distinct().ToList();
        // 需要查询分类的直接父级ID列表
        var parentIds = pIds.Cast<object>().ToArray();

        int status = state.HasValue ? state.Value : 1;
        // 查询分类数据，包括直接父级及其所有子级
        var query = _repository.AsQueryable()
                               .WhereIF(state.HasValue, it => it.State == status);
        query.Context.Ado.CancellationToken = cancellationToken;
        // Loads the requested rows and all their descendants in one call, honouring the optional
        // state filter.
        var children = await query.ToChildListAsync(it => it.ParentId, parentIds, true).ConfigureAwait(false);

        // Sorting here puts every nested Children list, built from this list, in Id order.
        children = children.OrderBy(it => it.Id).ToList();

        // Only requested ids found in the loaded set become roots, each nested with its
        // descendants through ChildRecursive; a requested id that is a descendant of another
        // requested id appears both as a root and nested.
        return children.Where(it => pIds.Contains(it.Id))
                                        .Select(it => new Hierarchy
                                        {
                                            Id = it.Id,
                                            Name = it.Name,
                                            ParentId = it.ParentId,
                                            Children = ChildRecursive(children, it.Id)
                                        }).ToList();
    }

    /// <summary>
    /// 获取父级材料类型信息
    /// </summary>
    /// <param name="ids"></param>
    /// <param name="state"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取父级材料类型信息")]
    [ApiDescriptionSettings(Name = $"Parents")]
    [HttpPost]
    public async Task<IReadOnlyDictionary<long, List<IdName>>> GetParentsAsync(List<long> ids, int? state = null, CancellationToken cancellationToken = default)
    {
        var result = new Dictionary<long, List<IdName>>();
        if (ids == null || ids.Count == 0)
        {
            return result;
        }

        // Ids are deduplicated so the dictionary build below gets no duplicate keys.
        ids = ids.Distinct().OrderBy(v => v).ToList();
        int status = state.HasValue ? state.Value : 1;
        // Loads every row passing the state filter as Hierarchy, so ancestor chains can be walked
        // in memory without further queries.
        var materialTypes = await _repository.AsQueryable()
            .WhereIF(state.HasValue, it => it.State == status)
            .OrderBy(it => it.Id)
            .Select(it => new Hierarchy
            {
                Id = it.Id,
                Name = it.Name,
                ParentId = it.ParentId
            })
            .ToListAsync(cancellationToken)
            .ConfigureAwait(false);

        // Maps each requested id that was found to its chain ordered root first and ending with
        // itself; ids not found get no entry. Example: 9 with parent 7 with parent 5 (ParentId 0)
        // maps to [5, 7, 9].
        return materialTypes.Where(it => ids.Contains(it.Id))
                          .ToDictionary(it => it.Id, it => ParentRecursive<IdName>(materialTypes, it.Id));
    }

    /// <summary>
    /// 获取物料类型dic
    /// </summary>
    /// <param name="ids"></param>
    /// <returns></returns>
    [DisplayName("获取指定物料分类的所有子分类")]
    [ApiDescriptionSettings(Name = $"AllTypeName")]
    [HttpPost]
    public async Task<IEnumerable<ValueText<long, string>>> GetAllTypeNameAsync(IEnumerable<long> ids, CancellationToken cancellationToken = default)
    {
        // Loads every row ordered by Id and returns them as id/name pairs.
        var items = await _repository.AsQueryable().OrderBy(it => it.Id)
            .ToListAsync(cancellationToken).ConfigureAwait(false);

        return items.Select(it => new ValueText<long, string>(it.Id,it.Name));

    }

    /// <summary>
    /// 劳保用品
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName($"启动/禁用劳保用品")]
    [ApiDescriptionSettings(Name = "setLabourState")]
    [HttpPost]
    public async Task<bool> SetLabourStateAsync([FromBody] KeyValuePair<long, bool> request, CancellationToken cancellationToken = default)
    {
        // Keys of 0 or less are rejected with the default error code.
        if (!request.HasVal() || request.Key <= 0)
        {
            throw Oops.Oh(ErrorCode.Default);
        }

        var entity = await _repository.GetByIdAsync(request.Key, cancellationToken).ConfigureAwait(false);

        if (!entity.HasVal())
        {
            throw Oops.Oh(ErrorCode.D4002);
        }

        // Only types already flagged as labour items can have their labour state toggled.
        if (entity.IsLabour != 1)
        {
            throw Oops.Oh(string.Format(L.Get("Not_MaterialType_Prohibit", "{0},禁止该操作"), "非劳保用品"));
        }
        // Enabling is refused while the type is also an enabled tool; disabling is always allowed.
        if (request.Value && entity.IsTool == 1)
        {
            if (entity.ToolState == 1)
            {
                throw Oops.Oh(string.Format(L.Get("Not_MaterialType_Prohibit", "{0},禁止该操作"), "该物资类型为工器具"));
            }
        }
        // If the stored state already matches, true is returned without writing; a null
        // LabourState is always written.
        if (entity.LabourState.HasValue)
        {
            if (entity.LabourState.Value == (request.Value == true ? 1 : 0))
            {
                return true;
            }
        }

        entity.LabourState = request.Value == true ? 1 : 0;

        // Only the LabourState column is updated.
        return await _repository.AsUpdateable(entity).UpdateColumns(it => it.LabourState).ExecuteCommandAsync(cancellationToken).ConfigureAwait(false) > 0;
    }

    /// <summary>
    /// 工器具
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName($"启动/禁用工器具")]
    [ApiDescriptionSettings(Name = "setToolState")]
    [HttpPost]
    public async Task<bool> SetToolStateAsync([FromBody] KeyValuePair<long, bool> request, CancellationToken cancellationToken = default)
    {
        if (!request.HasVal() || request.Key <= 0)
        {
            throw Oops.Oh(ErrorCode.Default);
        }

        var entity = await _repository.GetByIdAsync(request.Key, cancellationToken).ConfigureAwait(false);

        if (!entity.HasVal())
        {
            throw Oops.Oh(ErrorCode.D4002);
        }

        // Mirrors SetLabourStateAsync with the roles swapped: only tool-flagged types qualify.
        if (entity.IsTool != 1)
        {
            throw Oops.Oh(string.Format(L.Get("Not_MaterialType_Prohibit", "{0},禁止该操作"), "非工器具"));
        }
        // Enabling the tool state is refused while the type is also an enabled labour item.
        if (request.Value && entity.IsLabour == 1)
        {
            if (entity.LabourState == 1)
            {
                throw Oops.Oh(string.Format(L.Get("Not_MaterialType_Prohibit", "{0},禁止该操作"), "该物资类型为劳保用品"));
            }
        }
        // A matching stored ToolState returns true without writing; a null one is always written.
        if (entity.ToolState.HasValue)
        {
            if (entity.ToolState.Value == (request.Value == true ? 1 : 0))
            {
                return true;
            }
        }
        entity.ToolState = request.Value == true ? 1 : 0;

        // Only the ToolState column is updated.
        return await _repository.AsUpdateable(entity).UpdateColumns(it => it.ToolState).ExecuteCommandAsync(cancellationToken).ConfigureAwait(false) > 0;
    }

    /// <summary>
    /// 设置物料分类类型
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName($"设置物料分类类型（劳保用品/工器具）")]
    [ApiDescriptionSettings(Name = "setMaterialType")]
    [HttpPost]
    public async Task<bool> SetMaterialTypeAsync(SetSpecialMaterialTypeRequest request, CancellationToken cancellationToken = default)
    {
        if (!request.HasVal() || request.MaterialTypId <= 0)
        {
            throw Oops.Oh(ErrorCode.Default);
        }

        var entity = await _repository.GetByIdAsync(request.MaterialTypId, cancellationToken).ConfigureAwait(false);

        if (!entity.HasVal())
        {
            throw Oops.Oh(ErrorCode.D4002);
        }

        // Marking one kind is refused only when the other kind is both flagged and enabled, so a
        // type can carry both flags while one state is 0.
        if (request.IsLabour)
        {
            if (entity.IsTool == 1)
            {
                if (entity.ToolState == 1)
                {
                    throw Oops.Oh(string.Format(L.Get("Not_MaterialType_Prohibit", "{0},禁止该操作"), "已设置为工器具"));
                }
            }
        }
        else
        {
            if (entity.IsLabour == 1)
            {
                if (entity.LabourState == 1)
                {
                    throw Oops.Oh(string.Format(L.Get("Not_MaterialType_Prohibit", "{0},禁止该操作"), "已设置为劳保用品"));
                }
            }
        }

        // Sets the chosen flag and its state to 1 and copies the take-back and cycle settings; the
        // tool side stores no cycle type.
        if (request.IsLabour)
        {
            entity.IsLabour = 1;
            entity.LabourState = 1;
            entity.TakeBackOld = request.TakeBackOld;
            entity.TakeCycle = request.TakeCycle;
            entity.TakeCycleType = request.TakeCycleType;
        }
        else
        {
            entity.IsTool = 1;
            entity.ToolState = 1;
            entity.ToolTakeBackOld = request.TakeBackOld;
            entity.ToolTakeCycle = request.TakeCycle;
        }
        // Writes the whole loaded entity back, including the fields changed above.
        return await _repository.UpdateAsync(entity, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// 取消劳保用品标识
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName($"取消特殊物资类型标识）")]
    [ApiDescriptionSettings(Name = "cancel")]
    [HttpPost]
    public async Task<bool> CancelMaterialTypeAsync([FromBody] KeyValuePair<long, bool> request, CancellationToken cancellationToken = default)
    {
        if (!request.HasVal() || request.Key <= 0)
        {
            throw Oops.Oh(ErrorCode.Default);
        }

        var entity = await _repository.GetByIdAsync(request.Key, cancellationToken).ConfigureAwait(false);

        if (!entity.HasVal())
        {
            throw Oops.Oh(ErrorCode.D4002);
        }
        // Value true targets the labour marking and false the tool marking; a marking already at 0
        // returns true without writing.
        if ((request.Value && entity.IsLabour == 0) || (!request.Value && entity.IsTool == 0))
        {
            return true;
        }

        // 取消劳保用品标识
        if (request.Value)
        {
            entity.IsLabour = 0;
            entity.LabourState = 0;
            entity.TakeBackOld = 0;
            entity.TakeCycle = 0;
            entity.TakeCycleType = 0;
        }
        else
        {
            entity.IsTool = 0;
            entity.ToolState = 0;
            entity.ToolTakeBackOld = 0;
            entity.ToolTakeCycle = 0;
        }

        // Both kinds' columns are listed; those not changed above are written back with their
        // loaded values.
        return await _repository.AsUpdateable(entity).UpdateColumns(it => new { it.IsLabour, it.LabourState, it.IsTool, it.ToolState, it.TakeBackOld, it.TakeCycle, it.TakeCycleType, it.ToolTakeCycle, it.ToolTakeBackOld }).ExecuteCommandAsync(cancellationToken).ConfigureAwait(false) > 0;
    }

    /// <summary>
    /// 子材料类型递归获取
    /// </summary>
    /// <param name="list"></param>
    /// <param name="parentId"></param>
    /// <returns></returns>
    private List<Hierarchy> ChildRecursive(List<RenneVik.Warehouse.DataEntity.MaterialType> list, long parentId)
    {
        // Builds the nested children of parentId by recursing on each matching row's id over the
        // same in-memory list.
        return list.Where(it => it.ParentId == parentId)
                       .Select(it => new Hierarchy
                        {
                            Id = it.Id,
                            Name = it.Name,
                            ParentId = it.ParentId,
                            Children = ChildRecursive(list, it.Id),
                        }).ToList();
    }

    /// <summary>
    /// 父级材料类型递归获取
    /// </summary>
    /// <param name="list"></param>
    /// <param name="id"></param>
    /// <returns></returns>
    private List<TResult> ParentRecursive<TResult>(List<Hierarchy> list, long id)
    {
        // Walks up the ParentId links from id, producing a list ordered root first.
        var result = new List<TResult>();

        var item = list.FirstOrDefault(it => it.Id == id);
        if (item.HasVal())
        {
            // Each node is converted to TResult with Mapster before being placed at the front.
            result.Insert(0, item.Adapt<TResult>());
            if (item.ParentId > 0)
            {
                // Ancestors are inserted ahead of the current node; the walk stops at ParentId 0
                // or when the parent is not in the list, for example because the state filter
                // excluded it.
                result.InsertRange(0, ParentRecursive<TResult>(list, item.ParentId));
            }
        }

        return result;
    }

    /// <summary>
    /// 父级材料类型递归获取
    /// </summary>
    /// <param name="list"></param>
    /// <param name="id"></param>
    /// <returns></returns>
    private List<Hierarchy> ParentRecursive(List<Hierarchy> list, long id)
    {
        // Same upward walk as the generic version, but keeps the Hierarchy instances themselves
        // instead of mapping them.
        var result = new List<Hierarchy>();

        var item = list.FirstOrDefault(it => it.Id == id);
        if (item.HasVal())
        {
            result.Insert(0, item);
            if (item.ParentId > 0)
            {
                result.InsertRange(0, ParentRecursive(list, item.ParentId));
            }
        }

        return result;
    }

}
