/*
 * Adds the concrete material endpoints beyond the basic set: batch creation, enable and in-use
 * switches, joined lists for selection and paging, and lookups other services use to ask whether a
 * material is enabled as concrete. Most queries join Concretes to MaterialNameList by MaterialId
 * and keep only materials with State 1. GetConcreteItemsAsync marks each concrete with the ratio
 * item that references it and collects the material ids in that ratio. It then hands them to
 * ConcreteConversionAsync, which loads the materials and fills each concrete's Details with
 * per-material quantities. Other services are resolved at call time from App or _provider.
 */
using RenneVik.Warehouse.Request;
using SqlSugar;
using Microsoft.AspNetCore.Mvc;
using Furion;
using Furion.FriendlyException;
using System.Linq.Expressions;
using RenneVik.Service;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Warehouse.Response;
using RenneVik.Warehouse.DataEntity;
using SqlSugar.Extensions;
using Furion.DynamicApiController;
using RenneVik.Service.Extensions;
using RenneVik.Request;

namespace RenneVik.Warehouse.Service;
/// <summary>
/// 混凝土物资服务类
/// </summary>
[Description("混凝土物资服务类")]
[DisplayName("混凝土物资服务类")]
[ApiDescriptionSettings("Warehouse", Module = "wh")]
public partial class ConcretesService : IConcretesService
{
    /// <summary>
    /// Resolves the warehousing and material-name services inside methods at call time, not through
    /// the constructor.
    /// </summary>
    private readonly IServiceProvider _provider;
    private readonly ISqlSugarRepository<Concretes> _repository;
    private readonly ISqlSugarRepository<MaterialNameList> _materialRepository;

    public ConcretesService(IServiceProvider provider, ISqlSugarRepository<Concretes> repository, ISqlSugarRepository<MaterialNameList> materialRepository)
    {
        _provider = provider;
        _repository = repository;
        _materialRepository = materialRepository;
    }

    /// <summary>
    /// 批量添加混凝土物料信息
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [HttpPost]
    [DisplayName("批量添加混凝土物料信息")]
    [ApiDescriptionSettings(Name = "BatchCreate")]
    public async Task<bool> BatchCreateAsync([FromBody] IEnumerable<LabelRequest> request, CancellationToken cancellationToken = default)
    {
        // Keeps entries with a positive MaterialId and a non-empty Label, takes each MaterialId
        // once, and uses the first labelled entry for it. For example, (5,"C30"), (5,""),
        // (5,"C35") and (0,"C20") produce one add for material 5 with label C30. No check against
        // existing rows is made here.
        foreach (var rebar in request.Where(x => !(x.MaterialId <= 0 || x.Label.IsEmpty())).Select(s => s.MaterialId).Distinct().Select(rebar => request.Where(g => g.MaterialId == rebar).FirstOrDefault(f => !f.Label.IsEmpty()) ?? request.First(f => f.MaterialId == rebar)))
        {
            await AddAsync(new SetConcretesRequest
            {
                MaterialId = rebar.MaterialId,
                Label = rebar.Label
            }, cancellationToken);
        }
        // The results of the individual adds are not inspected, so the method returns true once
        // the loop finishes.
        return true;
    }

    /// <summary>
    /// 设置启用/禁用操作
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [HttpPost]
    [DisplayName("设置启用/禁用操作")]
    [ApiDescriptionSettings(Name = "SetEnable")]
    public async Task<bool> SetEnableAsync([FromBody] KeyValuePair<long, bool> request, CancellationToken cancellationToken = default)
    {
        // A non-positive key, or one that matches no row, is rejected with D1000.
        if (!request.HasVal() || request.Key <= 0)
        {
            throw Oops.Oh(ErrorCode.D1000);
        }
        var _model = await _repository.GetByIdAsync(request.Key, cancellationToken);
        if (!_model.HasVal())
        {
            throw Oops.Oh(ErrorCode.D1000);
        }
        // Setting the current value again returns true without writing anything or touching
        // ModifyTime.
        if (_model.IsEnable == request.Value)
        {
            return true;
        }

        if (request.Value)
        {
            // A material may be enabled in only one module. If the rebar service already has this
            // material enabled, enabling it here throws the localized Material_Exists message,
            // filled in with the rebar module name.
            if (await App.GetRequiredService<IRebarsService>().GetEnableMaterialAsync(_model.MaterialId, cancellationToken))
            {
                throw Oops.Oh(string.Format(L.Get("Material_Exists", "物料已被{0}模块启用，当前无法启用"), "钢筋"));
            }
        }

        _model.IsEnable = request.Value;

        // ModifyBy is set only when a user manager resolves, while ModifyTime is set in every
        // case.
        var userManager = App.GetRequiredService<IUserManager>();
        if (userManager.HasVal())
        {
            _model.ModifyBy = userManager.UserId;
        }

        _model.ModifyTime = DateTime.Now;
        // Only the three changed columns are written. The result is true when at least one row was
        // affected.
        return await _repository.AsUpdateable(_model).UpdateColumns(it => new { it.IsEnable, it.ModifyBy, it.ModifyTime }).ExecuteCommandAsync(cancellationToken) > 0;
    }

    /// <summary>
    /// 分页获取混泥土物资列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("分页获取混泥土物资列表")]
    [ApiDescriptionSettings(Name = "GetPageList")]
    [HttpPost]
    public async Task<IPagedList<LabelResponse>> GetPageAsync([FromBody] MaterialNameParamRequest request, CancellationToken cancellationToken = default)
    {
        // ToPageListAsync fills this reference with the row count across all pages, which is
        // copied into the paged result below.
        RefAsync<int> total = 0;
        var paged = new PagedList<LabelResponse>();
        // Both joins are inner joins, so a concrete whose material is not in State 1, or whose
        // material type is missing, is neither listed nor counted. The optional name filter trims
        // the input and matches by substring.
        paged.Items = await _repository.AsQueryable().InnerJoin<MaterialNameList>((c, m) => m.Id == c.MaterialId && m.State == 1).InnerJoin<MaterialType>((c, m, t) => t.Id == m.MaterialTypeId)
             .WhereIF(!request.MaterialName.IsEmpty(), (c, m) => SqlFunc.Contains(m.Name, request.MaterialName.Trim()))
             .Select((c, m, t) => new LabelResponse
             {
                 Id = c.Id,
                 Code = m.Code,
                 Name = m.Name,
                 UnitName = m.UnitName,
                 TypeName = t.Name,
                 Label = c.Label,
                 IsEnable = c.IsEnable,
                 IsUse = c.IsUse,
                 CreateTime = c.CreateTime
             }).ToPageListAsync(request.Page, request.Size, total, cancellationToken);
        paged.Total = total;
        // Page and PageSize are echoed from the request, not computed.
        paged.Page = request.Page;
        paged.PageSize = request.Size;
        return paged;
    }
    /// <summary>
    /// 修改指定混凝土的使用状态
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [HttpPost]
    [DisplayName("修改指定混凝土的使用状态")]
    [ApiDescriptionSettings(Name = "SetUseState")]
    public async Task<bool> SetUseStateAsync([FromBody] KeyValuePair<long, bool> request, CancellationToken cancellationToken)
    {
        if (!request.HasVal() || request.Key <= 0)
        {
            throw Oops.Oh(ErrorCode.D1000);
        }
        var _model = await _repository.GetByIdAsync(request.Key, cancellationToken);
        if (!_model.HasVal())
        {
            throw Oops.Oh(ErrorCode.D1000);
        }
        // Same no-op shortcut as SetEnableAsync. Here only IsUse is written, with no modifier or
        // time recorded, and the result tells whether any row changed.
        if (_model.IsUse == request.Value)
        {
            return true;
        }
        _model.IsUse = request.Value;
        return await _repository.AsUpdateable(_model).UpdateColumns(it => new { it.IsUse }).ExecuteCommandHasChangeAsync(cancellationToken);
    }
    /// <summary>
    /// 获取混凝土物资列表
    /// </summary>
    /// <param name="cancellationToken"></param>
    [HttpGet]
    [DisplayName("获取混凝土物资列表")]
    [ApiDescriptionSettings(Name = "AllList")]
    public async Task<IEnumerable<ConcreteSelectItemsResponse>> GetAllListAsync(CancellationToken cancellationToken = default)
    {
        // Lists only enabled concretes whose material is in State 1, with code, name and unit
        // taken from the material record.
        return await _repository.AsQueryable().InnerJoin<MaterialNameList>((c, m) => m.Id == c.MaterialId).
            Where((c, m) => c.IsEnable == true && m.State == 1).Select((c, m) => new ConcreteSelectItemsResponse
            {
                Id = c.Id,
                MaterialId = m.Id,
                Code = m.Code,
                Name = m.Name,
                UnitName = m.UnitName,
                Label = c.Label
            }).ToListAsync(cancellationToken);
    }

    /// <summary>
    /// 根据混凝土配比获取并计算对应的信息
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [HttpPost]
    [DisplayName("根据混凝土配比获取并计算对应的信息")]
    [ApiDescriptionSettings(Name = "GetConcreteItems")]
    public async Task<IEnumerable<ConcretesItemClientResponse>> GetConcreteItemsAsync(ConcreteLabelRequest request, CancellationToken cancellationToken = default)
    {
        if (!request.HasVal())
        {
            throw Oops.Oh(ErrorCode.D1000);
        }

        // The label filter is an exact match and applies only when a label is given. Without one,
        // every enabled concrete with an active material is returned.
        var concretesQueryable = _repository.AsQueryable().InnerJoin<MaterialNameList>((c, m) => m.Id == c.MaterialId).
            Where((c, m) => c.IsEnable == true && m.State == 1).WhereIF(!request.Label.IsEmpty(), c => c.Label == request.Label);
        var concretes = await concretesQueryable.Select((c, m) => new
        ConcretesItemClientResponse
        {
            Id = c.Id,
            MaterialId = m.Id,
            Code = m.Code,
            Name = m.Name,
            UnitName = m.UnitName,
            Label = c.Label,
            PhotoUrl = m.PhotoUrl
        }).ToListAsync(cancellationToken);

        if (concretes.HasVal() && request.MaterialRatioItems.HasVal())
        {
            var materialIds = new List<long>();
            // Each concrete is paired with every ratio item whose ConcreteLabelId equals its Id.
            // When several items match, the last one's Id stays in ObjId, and that is the item
            // ConcreteConversionAsync later uses.
            foreach (var (concrete, item) in concretes.SelectMany(concrete => request.MaterialRatioItems.Where(g => g.ConcreteLabelId == concrete.Id), (concrete, item) => (concrete, item)))
            {
                concrete.ObjId = item.Id;

                if (!item.MaterialRatioDetails.HasVal())
                {
                    continue;
                }

                // Only ratio details with a positive MaterialId and a positive Number contribute.
                // For example, details (7, 0.3), (0, 1) and (9, 0) add only material 7.
                if (item.MaterialRatioDetails.Any(g => g.MaterialId > 0 && g.Number > 0))
                {
                    materialIds.AddRange(item.MaterialRatioDetails.Where(g => g.MaterialId > 0 && g.Number > 0).Select(s => s.MaterialId));
                }

            }

            // Conversion runs only when at least one usable material id was collected. Duplicates
            // are removed first, so each material is requested once.
            return materialIds.Count > 0 ? await ConcreteConversionAsync(concretes, request.MaterialRatioItems, materialIds.Distinct().ToList(), cancellationToken) : concretes;
        }

        return concretes;
    }

    /// <summary>
    /// 根据搅拌站车间信息配比获取可申领量
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [HttpPost]
    [DisplayName("根据搅拌站车间信息配比获取可申领量")]
    [ApiDescriptionSettings(Name = "GetShopFloorApplyVolume")]
    public async Task<IEnumerable<ValueText<int, decimal>>> GetShopFloorApplyVolumeAsync(ShopFloorRatioRequest request, CancellationToken cancellationToken = default)
    {
        // Delegates entirely to the warehousing service's GetMaterialTotalUseAmount.
        return await _provider.GetRequiredService<IWarehousingsService>().GetMaterialTotalUseAmount(request, cancellationToken);
    }
    /// <summary>
    /// 获取标号列表
    /// </summary>
    /// <param name="cancellationToken"></param>
    [HttpGet]
    [DisplayName("获取标号列表")]
    [ApiDescriptionSettings(Name = "label")]
    public async Task<IEnumerable<string>> GetLabelAsync(CancellationToken cancellationToken = default)
    {
        // Full enabled rows are loaded and the distinct labels are picked in memory. When no row
        // is enabled, the result is an empty array, not null.
        var data = await _repository.AsQueryable().Where(g => g.IsEnable == true).ToListAsync(cancellationToken);
        return data.HasVal() ? data.Select(s => s.Label).Distinct() : Array.Empty<string>();
    }

    [NonAction]
    [DisplayName("获取指定范围启用的混凝土信息")]
    public async Task<IEnumerable<long>> GetEnableMaterialAsync(List<long> request, CancellationToken cancellationToken = default)
    {
        if (!request.HasVal())
        {
            // An empty input and a query with no matches both produce null rather than an empty
            // sequence, so callers must check for null.
            return null;
        }

        var models = await _repository.AsQueryable().Where(g => g.IsEnable == true && request.Contains(g.MaterialId)).ToListAsync(cancellationToken);
        return models.HasVal() ? models.Select(s => s.MaterialId) : null;
    }

    [NonAction]
    [DisplayName("获取指定范围启用的混凝土信息")]
    public async Task<bool> GetEnableMaterialAsync(long request, CancellationToken cancellationToken = default)
    {
        // A non-positive material id returns false without querying. Otherwise the result is
        // whether any enabled row uses the material.
        if (request <= 0)
        {
            return false;
        }

        var models = await _repository.AsQueryable().Where(g => g.IsEnable == true && g.MaterialId == request).FirstAsync(cancellationToken);
        return models.HasVal();
    }

    public Task<bool> IsAsync(long materialId, CancellationToken cancellationToken = default)
    {
        // Runs the same test as the single-id GetEnableMaterialAsync as an existence query without
        // loading a row. Unlike that method, a non-positive id still reaches the database.
        return _repository.IsAnyAsync(it => it.MaterialId == materialId && it.IsEnable == true, cancellationToken);
    }

    #region 属性转换成客户端所需格式
    /// <summary>
    /// 属性转换
    /// </summary>
    /// <param name="items"></param>
    /// <param name="request"></param>
    /// <param name="materialIds"></param>
    /// <returns></returns>
    private async Task<IEnumerable<ConcretesItemClientResponse>> ConcreteConversionAsync(List<ConcretesItemClientResponse> items, IEnumerable<MaterialRatioRequest> request, List<long> materialIds, CancellationToken cancellationToken = default)
    {
        // Materials for all collected ids are fetched in one call, with requiredCheck passed as
        // true to the material-name service.
        var materials = await _provider.GetRequiredService<IMaterialNameListsService>().GetListByIdsAsync(materialIds, requiredCheck: true, cancellationToken: cancellationToken);
        // For each concrete, only the ratio item remembered in ObjId is used, and only if it has
        // at least one usable detail.
        foreach (var (concrete, item) in items.SelectMany(concrete => request.Where(g => g.ConcreteLabelId == concrete.Id && g.Id == concrete.ObjId && g.MaterialRatioDetails.Any(m => m.MaterialId > 0 && m.Number > 0)), (concrete, item) => (concrete, item)))
        {

            foreach (var material in item.MaterialRatioDetails.Where(g => g.MaterialId > 0 && g.Number > 0))
            {
                // break leaves the detail loop for this concrete. Once the material lookup is
                // empty or a material is missing from it, the remaining details of that ratio item
                // get no entries.
                if (!materials.HasVal())
                {
                    break;
                }
                var materialRecord = materials[material.MaterialId];
                if (!materialRecord.HasVal())
                {
                    break;
                }
                if (concrete.Details.HasVal())
                {
                    concrete.Details.Add(Mapster.TypeAdapter.Adapt<ConcretesItemDetailClientResponse>(materialRecord));

                    var detail = concrete.Details.FirstOrDefault(f => f.Id == material.MaterialId);
                    if (detail.HasVal())
                    {
                        // Quantity is the ratio item's ConvertedQuantity times the detail's
                        // Number. For example, 2.5 × 0.3 gives 0.75.
                        detail.Quantity = item.ConvertedQuantity * material.Number;
                    }
                }
                else
                {
                    var detail = Mapster.TypeAdapter.Adapt<ConcretesItemDetailClientResponse>(materialRecord);
                    detail.Quantity = item.ConvertedQuantity * material.Number;
                    // The first detail for a concrete starts a new list holding just that entry.
                    concrete.Details =
                    [
                        detail
                    ];
                }
            }
        }
        // Details are filled on the same objects passed in, so the returned sequence is the input
        // list itself.
        return items;
    }
    #endregion
}
