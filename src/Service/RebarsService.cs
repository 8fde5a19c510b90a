/*
 * Manages rebar material rows, each linking a material ID to a specification, single length and
 * weight, with enable and use flags. Creating and enabling rows first asks the concrete service
 * which materials are enabled there, so that a material is not enabled in both modules. The two
 * NonAction GetEnableMaterialAsync overloads answer the same kind of question for this module's
 * own enabled rows. SetAsync and SyncAsync both go through the private AddAsync and UpdateAsync,
 * and DeleteAsync resets the material's big type through the budget tree client after removing the
 * row. GetMaterialTypeTreeAsync collects the ancestor chains of the enabled materials' types and
 * nests them by ParentId through GetTree and BuildTreeRecursive.
 */
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using RenneVik.CAP;
using RenneVik.CBP.Client;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.HardCost.Client;
using RenneVik.Localization;
using RenneVik.Project.Client;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service;

/// <summary>
/// 钢筋物资服务类
/// </summary>
[Description("钢筋物资服务类")]
[DisplayName("钢筋物资服务类")]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
public class RebarsService : IDynamicApiController, IRebarsService
{
    private readonly IServiceProvider _provider;
    /// <summary>
    /// Every read and write of rebar rows in this class goes through this repository.
    /// </summary>
    private readonly ISqlSugarRepository<Rebars> _repository;
    /// <summary>
    /// Read only by GetMaterialTypeTreeAsync, which uses it to walk type ancestors.
    /// </summary>
    private readonly ISqlSugarRepository<MaterialType> _materialTypeRepository;

    /// <summary>
    /// 批量添加钢筋物资信息
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [HttpPost]
    [ApiDescriptionSettings(Name = "BatchCreate")]
    [DisplayName("批量添加钢筋物资信息")]
    public async Task<bool> BatchCreateAsync([FromBody] IEnumerable<AddRebarsRequest> request, CancellationToken cancellationToken = default)
    {
        // Validation is all-or-nothing: one item with an empty specification or a non-positive
        // MaterialId rejects the whole batch before any lookup or insert.
        if (request.Any(g => g.Specifications.IsEmpty() || g.MaterialId <= 0)) throw Oops.Oh(ErrorCode.D1002);

        // Sends every requested material ID, duplicates included, and gets back the ones the
        // concrete module has enabled.
        var result = await App.GetRequiredService<IConcretesService>().GetEnableMaterialAsync(request.Select(s => s.MaterialId).ToList(), cancellationToken);
        if (result.HasVal())
        {
            //排除已被混凝土模块启用的物料
            var exists = result.SelectMany(materialId => request.Where(g => g.MaterialId == materialId), (materialId, item) => item).ToList();
            // exists holds the same instances taken from request, so Except removes them. For
            // example, with items for materials 5 and 7 and a result of [7], only the item for 5
            // remains. Except also returns each remaining element only once.
            request = request.Except(exists).ToList();
        }

        // If every item was filtered out, false comes back without a database call, so false can
        // mean nothing was left to insert as well as a failed insert.
        if (!request.HasVal()) return false;

        // Mapster maps each request to a Rebars entity. Unlike SetAsync, this path makes no
        // duplicate check on MaterialId or specification.
        return await _repository.InsertRangeAsync(request.Adapt<List<Rebars>>(), cancellationToken);
    }

    /// <summary>
    /// 设置启用/禁用操作
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [HttpPost]
    [ApiDescriptionSettings(Name = "SetEnable")]
    [DisplayName("设置启用/禁用操作")]
    public async Task<bool> SetEnableAsync([FromBody] KeyValuePair<long, bool> request, CancellationToken cancellationToken = default)
    {
        // Key is the Rebars row Id passed to GetByIdAsync, and Value is the wanted enable state.
        if (!request.HasVal() || request.Key <= 0) throw Oops.Oh(ErrorCode.D1002);

        var _model = await _repository.GetByIdAsync(request.Key, cancellationToken);
        if (!_model.HasVal()) throw Oops.Oh(ErrorCode.D1002);

        // Asking for the state the row already has returns true without writing, so ModifyTime and
        // ModifyBy stay unchanged.
        if (_model.IsEnable == request.Value) return true;

        // Only enabling is checked against the concrete module; disabling is always allowed.
        if (request.Value)
        {
            if (await App.GetRequiredService<IConcretesService>().GetEnableMaterialAsync(_model.MaterialId, cancellationToken))
                throw Oops.Oh(string.Format(L.Get("Material_Exists", "物料已被{0}模块启用，当前无法启用"), "混凝土"));
        }

        _model.IsEnable = request.Value;
        var user = App.GetRequiredService<IUserManager>();
        // When no user manager value is available, ModifyBy keeps its stored value while
        // ModifyTime is still refreshed.
        if (user.HasVal()) _model.ModifyBy = user.UserId;
        _model.ModifyTime = DateTime.Now;
        // Only these three columns are written, so the other fields of the loaded entity are not
        // sent back to the database.
        var result = await _repository.AsUpdateable(_model).UpdateColumns(it => new { it.IsEnable, it.ModifyBy, it.ModifyTime }).ExecuteCommandAsync(cancellationToken);
        return result > 0;
    }

    /// <summary>
    /// 获取启用的钢筋规格
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [ApiDescriptionSettings(Name = "specifications")]
    [DisplayName("获取启用的钢筋规格")]
    [HttpGet]
    public async Task<IEnumerable<string>> GetSpecificationItemsAsync(CancellationToken cancellationToken = default)
    {
        // Loads the full enabled rows and projects them in memory. Distinct makes a specification
        // shared by several rows appear once.
        var items = await _repository.AsQueryable().Where(g => g.IsEnable == true).ToListAsync(cancellationToken);
        return !items.HasVal() ? [] : items.Select(s => s.Specifications).Distinct();
    }

    /// <summary>
    /// 分页获取钢筋物资列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("分页获取钢筋物资列表")]
    [ApiDescriptionSettings(Name = "GetPageList")]
    [HttpPost]
    public async Task<IPagedList<RebarsPageResponse>> GetPageAsync([FromBody] MaterialNameParamRequest request, CancellationToken cancellationToken = default)
    {
        // RefAsync lets ToPageListAsync write back the total row count that matches the filters,
        // independent of the page size.
        RefAsync<int> total = 0;
        PagedList<RebarsPageResponse> paged = new PagedList<RebarsPageResponse>();
        // The inner joins drop rebar rows whose material is not in state 1 or whose material type
        // has no row. The name filter applies only when a name is given, and it matches the
        // trimmed text anywhere in the material name.
        paged.Items = await _repository.AsQueryable()
                                                                            .InnerJoin<MaterialNameList>((r, m) => m.Id == r.MaterialId && m.State == 1)
                                                                            .InnerJoin<MaterialType>((r, m, t) => t.Id == m.MaterialTypeId)
                                                                            .WhereIF(!request.MaterialName.IsEmpty(), (r, m) => SqlFunc.Contains(m.Name, request.MaterialName.Trim()))
                                                                            .Select((r, m, t) => new RebarsPageResponse
                                                                            {
                                                                                Id = r.Id,
                                                                                Code = m.Code,
                                                                                Name = m.Name,
                                                                                UnitName = m.UnitName,
                                                                                TypeName = t.Name,
                                                                                IsEnable = r.IsEnable,
                                                                                IsUse = r.IsUse,
                                                                                CreateTime = r.CreateTime,
                                                                                Specifications = r.Specifications,
                                                                                SingleLength = r.SingleLength,
                                                                                RiceWeight = r.RiceWeight
                                                                            })
                                                                            .ToPageListAsync(request.Page, request.Size, total, cancellationToken);
        // The page number and size are echoed from the request instead of being read back from the
        // query.
        paged.Total = total;
        paged.Page = request.Page;
        paged.PageSize = request.Size;
        return paged;
    }

    /// <summary>
    /// 获取特定物料统计数据
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取特定物料统计数据")]
    [ApiDescriptionSettings(Name = "GetStat")]
    [HttpGet]
    public async Task<IEnumerable<ValueText<MaterialBigType, int>>> GetSpecificMaterialStatAsync(CancellationToken cancellationToken = default)
    {
        // Passes the call through to the budget tree client and turns a null reply into an empty
        // sequence.
        var items = await App.GetRequiredService<IBudgetTreesClient>().GetValueTextAsync(cancellationToken);
        return items.IsNull() ? [] : items;
    }

    /// <summary>
    /// 修改指定钢筋的使用状态
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [HttpPost]
    [ApiDescriptionSettings(Name = "SetUseState")]
    [DisplayName("修改指定钢筋的使用状态")]
    public async Task<bool> SetUseStateAsync([FromBody] KeyValuePair<long, bool> request, CancellationToken cancellationToken)
    {
        // Unlike SetEnableAsync, this makes no concrete-module check and sets no modifier fields;
        // only IsUse is written.
        if (!request.HasVal() || request.Key <= 0) throw Oops.Oh(ErrorCode.D1002);

        var model = await _repository.GetByIdAsync(request.Key, cancellationToken);
        if (!model.HasVal()) throw Oops.Oh(ErrorCode.D1002);

        // Setting the value the row already has returns true with no update.
        if (model.IsUse == request.Value) return true;
        model.IsUse = request.Value;
        var result = await _repository.AsUpdateable(model).UpdateColumns(it => new { it.IsUse }).ExecuteCommandAsync(cancellationToken);
        return result > 0;
    }

    /// <summary>
    /// 根据物资ID获取关联的数据信息
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [HttpPost]
    [ApiDescriptionSettings(Name = "RebarPartDetail")]
    [DisplayName("根据物资ID获取关联的数据信息")]
    public async Task<IEnumerable<RebarPartDetailResponse>> GetRebarPartDetailAsync(List<long> request, CancellationToken cancellationToken = default)
    {
        // The list holds material IDs, not row IDs, and is translated into an IN condition. Every
        // row of a listed material is returned, whether enabled or not.
        var items = await _repository.AsQueryable().Where(g => request.Contains(g.MaterialId)).Select(s => new RebarPartDetailResponse
        {
            MaterialId = s.MaterialId,
            Specifications = s.Specifications,
            SingleLength = s.SingleLength,
            RiceWeight = s.RiceWeight
        }).ToListAsync(cancellationToken).ConfigureAwait(false);

        return items.HasVal() ? items : [];
    }

    /// <summary>
    /// 根据物资ID获取关联的数据信息
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [HttpGet]
    [ApiDescriptionSettings(Name = "OnlyRebarPartDetail")]
    [DisplayName("根据物资ID获取关联的数据信息")]
    public async Task<RebarPartDetailResponse> GetOnlyRebarPartDetailAsync(long id, CancellationToken cancellationToken = default)
    {
        // A non-positive ID is rejected before the query. If several rows share the material, the
        // first row the query returns is used.
        if (id <= 0) throw Oops.Oh(ErrorCode.D1002);

        return await _repository.AsQueryable().Where(g => g.MaterialId == id).Select(s => new RebarPartDetailResponse
        {
            MaterialId = s.MaterialId,
            Specifications = s.Specifications,
            SingleLength = s.SingleLength,
            RiceWeight = s.RiceWeight
        }).FirstAsync(cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// 获取指定范围启用的混凝土信息
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取指定范围启用的混凝土信息")]
    [NonAction]
    public async Task<IEnumerable<long>> GetEnableMaterialAsync(List<long> request, CancellationToken cancellationToken = default)
    {
        // A null or empty list returns an empty result without querying.
        if (!request.HasVal()) return [];

        // Only enabled rows count. A material ID repeats in the result once for each enabled row
        // that has it.
        var materialIds = await _repository.AsQueryable().Where(g => g.IsEnable == true && request.Contains(g.MaterialId)).Select(it => it.MaterialId).ToListAsync(cancellationToken);
        return materialIds.IsEmpty() ? [] : materialIds;
    }

    /// <summary>
    /// 获取指定范围启用的钢筋信息
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取指定范围启用的钢筋信息")]
    [NonAction]
    public async Task<bool> GetEnableMaterialAsync(long request, CancellationToken cancellationToken = default)
    {
        // A non-positive ID returns false without a query.
        if (request <= 0) return false;
        // The result is true when an enabled row for the material is found.
        return (await _repository.AsQueryable().Where(g => g.IsEnable == true && g.MaterialId == request).FirstAsync(cancellationToken)).HasVal();
    }

    /// <summary>
    /// 获取钢筋定义的类型目录树
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取钢筋定义的类型目录树")]
    [ApiDescriptionSettings(Name = "rabarTypeTree")]
    [HttpGet]
    public async Task<IEnumerable<MaterialTypeTreeResponse>> GetMaterialTypeTreeAsync(CancellationToken cancellationToken = default)
    {
        // Gets the material type ID of each enabled rebar by joining to the material list. The
        // same type appears once per rebar row.
        List<long> items = await _repository.AsQueryable().InnerJoin<MaterialNameList>((r, m) => r.MaterialId == m.Id && r.IsEnable == true).Select((r, m) => m.MaterialTypeId).ToListAsync(cancellationToken);
        if (!items.HasVal()) return [];
        // Removes duplicate type IDs so each type starts at most one ancestor lookup.
        items = [.. items.Distinct()];
        List<MaterialType> _items = [];
        foreach (var node in items)
        {
            // A type already collected as part of an earlier ancestor chain is skipped, which
            // saves one query per shared node.
            if (!_items.HasVal() || !_items.Any(g => g.Id == node))
            {
                // Fetches the node's chain of parents by following ParentId. For example, types 3
                // and 4 under root 1 give chains [3, 1] and [4, 1], so 1 is collected twice.
                var _parents = await _materialTypeRepository.AsQueryable().ToParentListAsync(it => it.ParentId, node);
                _items.AddRange(_parents);
            }
        }

        if (!_items.Any()) return [];
        // DistinctBy removes the repeats that overlapping chains produce, such as root 1 in the
        // example above, before the tree is built.
        var list = _items.Adapt<List<MaterialTypeTreeResponse>>().DistinctBy(m => m.Id);
        // Starts from rootId 0, so only nodes whose ParentId is 0 become top-level entries.
        return GetTree(list);
    }

    /// <summary>
    /// 查询当前物料编码是否被启用
    /// </summary>
    /// <param name="materialId">物料编码</param>
    /// <param name="cancellationToken">异步取消标记</param>
    /// <returns>是否存在</returns>
    public Task<bool> IsAsync(long materialId, CancellationToken cancellationToken = default) => _repository.IsAnyAsync(it => it.MaterialId == materialId && it.IsEnable == true, cancellationToken);

    /// <summary>
    /// Groups the nodes by ParentId once. Building from rootId keeps only nodes reachable from it,
    /// so a node whose parent is absent from the set is left out.
    /// </summary>
    private IEnumerable<MaterialTypeTreeResponse> GetTree(IEnumerable<MaterialTypeTreeResponse> request, long rootId = 0)
    {
        var tree = new List<MaterialTypeTreeResponse>();
        // Looking up a key that has no entry in an ILookup gives an empty group, and this is what
        // ends the recursion at leaf nodes.
        var lookup = request.ToLookup(g => g.ParentId);
        BuildTreeRecursive(lookup, tree, rootId);
        return tree;
    }

    /// <summary>
    /// Appends each child of parentId to container, then fills that child's own Child list from the
    /// same lookup, depth first.
    /// </summary>
    private void BuildTreeRecursive(ILookup<long, MaterialTypeTreeResponse> lookup, List<MaterialTypeTreeResponse> container, long parentId = 0)
    {
        foreach (var group in lookup[parentId])
        {
            container.Add(group);
            BuildTreeRecursive(lookup, group.Child, group.Id);
        }
    }

    /// <summary>
    /// 构造-钢筋服务类
    /// </summary>
    /// <param name="provider"></param>
    /// <param name="repository"></param>
    /// <param name="materialTypeRepository"></param>
    public RebarsService(IServiceProvider provider, ISqlSugarRepository<Rebars> repository, ISqlSugarRepository<MaterialType> materialTypeRepository)
    {
        _provider = provider;
        _repository = repository;
        _materialTypeRepository = materialTypeRepository;
    }

    /// <summary>
    /// 获取钢筋物资分页列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取钢筋物资分页列表")]
    [ApiDescriptionSettings(Name = "page"), HttpPost]
    public virtual async Task<IPagedList<RebarsItemResponse>> PageAsync(PageRebarsRequest request, CancellationToken cancellationToken = default) => await _repository.AsQueryable().OrderBuilder(request, selector: "Id").ToPagedListAsync<Rebars, RebarsItemResponse>(request, cancellationToken);

    /// <summary>
    /// 获取钢筋物资列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取钢筋物资列表")]
    [ApiDescriptionSettings(Name = "list"), HttpPost]
    public virtual async Task<IEnumerable<RebarsItemResponse>> GetListAsync(ListRebarsRequest request, CancellationToken cancellationToken = default) => await _repository.AsQueryable().OrderByDescending(x => x.ModifyTime).Select<RebarsItemResponse>().ToListAsync(cancellationToken);

    /// <summary>
    /// 获取单条钢筋物资对象实例
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("获取单条钢筋物资对象实例")]
    [ApiDescriptionSettings(Name = "Get"), HttpGet]
    public virtual Task<RebarsResponse> GetAsync([FromQuery] KeyRebarsRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null) throw Oops.Oh(ErrorCode.D1002);

        // Filters by row Id and maps the row to RebarsResponse through Select.
        return _repository.AsQueryable().Where(x => x.Id == request.Id).Select<RebarsResponse>().FirstAsync(cancellationToken);
    }

    /// <summary>
    /// 设置钢筋物资
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    [DisplayName("设置钢筋物资")]
    [ApiDescriptionSettings(Name = "Set"), HttpPost]
    [IfException(ErrorCode.D6000, "钢筋物料已存在，无法重复添加")]
    public virtual async Task<bool> SetAsync(SetRebarsRequest request, CancellationToken cancellationToken = default)
    {
        // Id decides the branch: a positive Id that matches a row updates it, and anything else
        // inserts a new row.
        if (request is null) throw Oops.Oh(ErrorCode.D1002);

        bool result = false;

        // A non-positive Id skips the lookup and goes straight to insert.
        var _model = request.Id <= 0 ? null : await _repository.GetByIdAsync(request.Id, cancellationToken);
        if (_model.HasVal())
        {
            // The duplicate check runs only when the specification changes. Because the new value
            // differs from this row's own, any match is another row. For example, renaming to a
            // specification another row already has throws, while keeping the old specification
            // does not.
            if (!request.Specifications.Equals(_model.Specifications) && await _repository.IsAnyAsync(g => g.Specifications == request.Specifications)) throw Oops.Oh(L.Get("Rebars_Exists", "钢筋物料或规格已存在，无法重复添加"));
            // MaterialId is forced back to the stored value, so an update can never move the row
            // to another material.
            request.MaterialId = _model.MaterialId;
            result = await UpdateAsync(request, cancellationToken);
        }
        else
        {
            //检查物料ID和规格
            if (await _repository.IsAnyAsync(g => g.MaterialId == request.MaterialId || g.Specifications == request.Specifications)) throw Oops.Oh(ErrorCode.D6000);
            // Only the success flag is used here; the new Id is discarded.
            result = (await AddAsync(request, cancellationToken)).Item1;
        }

        return result;
    }

    /// <summary>
    /// 同步钢筋物资
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    [NonAction, DisplayName("同步钢筋物资")]
    public virtual async Task<bool> SyncAsync(SyncRequest<SetRebarsRequest> request, CancellationToken cancellationToken = default)
    {
        // Starts as a failure, so a request that matches neither branch, such as a deletion with
        // no BusinessId or an upsert with no data, ends up returning false.
        var result = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        if (request.IsDeleted && request.BusinessId > 0)
        {
            var exists = await _repository.IsAnyAsync(x => x.Id == request.BusinessId, cancellationToken);
            result = !exists || await DeleteAsync(new() { Id = request.BusinessId }, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
        }
        else if (!request.IsDeleted && request.Data.HasVal())
        {
            // A positive BusinessId overrides the Id carried in the data.
            if (request.BusinessId > 0) request.Data.Id = request.BusinessId;
            bool isAny = request.Data.Id > 0;
            // A positive Id with no matching row falls through to insert, and the insert's new Id
            // then replaces BusinessId.
            if (isAny) isAny = await _repository.IsAnyAsync(x => x.Id == request.Data.Id, cancellationToken);
            if (isAny)
            {
                // BusinessId is set to the updated row's Id so the published result carries it.
                request.BusinessId = request.Data.Id;
                result = await UpdateAsync(request.Data, cancellationToken) ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else
            {
                var id = await AddAsync(request.Data, cancellationToken);
                // On a failed insert, BusinessId keeps its previous value.
                if (id.Item1) request.BusinessId = id.Item2;
                result = id.Item1 ? SyncResult.Success(request.TableName, request.Id, request.BusinessId) : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
        }

        // True comes back only when the sync succeeded and there is a result event ID to publish
        // to. A success without an event ID still returns false.
        if (result is not null && result.SyncStatus == SyncStatus.Success)
        {
            if (!string.IsNullOrWhiteSpace(request.ResultEventId))
            {
                await MessageCenter.PublishSyncResultAsync(request.ResultEventId, result, cancellationToken: cancellationToken);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 删除钢筋物资
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    [DisplayName("删除钢筋物资")]
    [ApiDescriptionSettings(Name = "Delete"), HttpDelete]
    public virtual async Task<bool> DeleteAsync([FromQuery] KeyRebarsRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null) throw Oops.Oh(ErrorCode.D1002);

        var _model = await _repository.GetByIdAsync(request.Id, cancellationToken);
        // A missing row throws a different error code from the null-request check above.
        if (!_model.HasVal()) throw Oops.Oh(ErrorCode.D1017);
        // If the delete affects nothing, false is returned and the budget tree is left untouched.
        if (!await _repository.DeleteAsync(x => x.Id == request.Id, cancellationToken)) return false;

        // After the row is removed, its material's big type is set back to Default through the
        // budget tree client.
        await App.GetRequiredService<IBudgetTreesClient>().SetMaterialBigTypeAsync(new ValueText<List<long>, MaterialBigType>
        {
            Value = [_model.MaterialId],
            Text = MaterialBigType.Default
        }, cancellationToken: cancellationToken);
        return true;
    }

    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private async Task<(bool, long)> AddAsync(SetRebarsRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null) throw Oops.Oh(ErrorCode.D1002);

        // Mapster builds the entity from the request, Id included.
        var item = request.Adapt<Rebars>();
        bool result = false;
        if (item.HasVal())
        {
            var inserted = await _repository.InsertAsync(item, cancellationToken);
            if (inserted)
            {
                // Success also requires the entity's Id to be positive after the insert, because
                // that Id is returned to callers such as SyncAsync.
                result = item.Id > 0;
            }
        }

        // A failure always comes back as (false, 0), so callers never see a partial Id.
        return (result, result ? item.Id : 0);
    }

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    private async Task<bool> UpdateAsync(SetRebarsRequest request, CancellationToken cancellationToken = default)
    {
        if (request is null) throw Oops.Oh(ErrorCode.D1002);

        // The entity's Id picks the row to update.
        var item = request.Adapt<Rebars>();
        bool result = false;
        // The true first argument makes SqlSugar skip columns whose value is null, so fields the
        // request leaves null keep their stored values. True means at least one row changed.
        if (item.HasVal()) result = await _repository.AsUpdateable(item).IgnoreColumns(true, false, false).ExecuteCommandAsync(cancellationToken) > 0;
        return result;
    }
}
