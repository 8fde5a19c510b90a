/*
 * Serves the warehouse material list as dynamic API endpoints. It offers create, read, update and
 * delete over MaterialNameList rows, plus filtered and paged lookups that join material types,
 * real-time stock summaries, stock locations and lock records, and a sync entry point that is not
 * exposed as an action. Writes go through SetAsync or SyncAsync into the private AddAsync and
 * UpdateAsync, which map requests with Mapster; AddAsync rejects a duplicate name or code and
 * always stores the new row as enabled. Other repositories and services are mostly resolved per
 * call from the injected provider, and the service holds no state between calls beyond its
 * injected references.
 */
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using System.ComponentModel;
using System.Text.RegularExpressions;
using RenneVik.Authentification.Abstraction;
using RenneVik.CAP;
using RenneVik.CBP.Abstraction;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Enums;
using RenneVik.Request;
using RenneVik.Warehouse.Config;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;
using RenneVik.Warehouse.Response;

namespace RenneVik.Warehouse.Service {
    /// <summary>
    /// 材料清单服务类
    /// </summary>
    [Description("材料清单服务类")]
    [DisplayName("材料清单服务类")]
    [ApiDescriptionSettings(new[] { "Warehouse" }, Module = "wh")]
    public class MaterialNameListService : BaseService, IDynamicApiController, IMaterialNameListService,
        RenneVik.Service.IService, ITransient, IPrivateDependency {
        /// <summary>
        /// 服务提供者
        /// </summary>
        private readonly IServiceProvider _provider;

        /// <summary>
        /// 仓储层
        /// </summary>
        private readonly ISqlSugarRepository<MaterialNameList> _repository;

        readonly IConfiguration _configuration;

        /// <summary>
        /// 依赖注入构造函数
        /// </summary>
        public MaterialNameListService(IServiceProvider provider,
            ISqlSugarRepository<MaterialNameList> repository,
            IConfiguration configuration) : base(provider) {
            // The same provider is also handed to the base class; here it is kept so that other
            // services and repositories, such as the material type, location, rebar and concrete
            // services, can be resolved per call rather than injected up front.
            _provider = provider;
            _repository = repository;
            _configuration = configuration;
        }

        /// <summary>
        /// 获取材料清单分页列表
        /// </summary>
        /// <param name="request">分页查询参数</param>
        /// <param name="cancellationToken">取消令牌</param>
        /// <returns>材料清单分页列表</returns>
        [DisplayName("获取材料清单分页列表")]
        [ApiDescriptionSettings(Name = "page")]
        [HttpPost]
        public virtual async Task<IPagedList<MaterialNameListItemResponse>> PageAsync(PageMaterialNameListRequest request,
            CancellationToken cancellationToken = default) {
            // Paging and sorting are driven by the request through OrderBuilder, with "Id" passed
            // as the field name argument; ToPagedListAsync is given both the entity and the item
            // response type, so each page row is converted from MaterialNameList to
            // MaterialNameListItemResponse.
            return await _repository.AsQueryable()
                .OrderBuilder(request, "", "Id", true)
                .ToPagedListAsync<MaterialNameList, MaterialNameListItemResponse>(request, cancellationToken);
        }

        /// <summary>
        /// 获取材料清单列表
        /// </summary>
        /// <param name="request">查询参数</param>
        /// <param name="cancellationToken">取消令牌</param>
        /// <returns>材料清单列表</returns>
        [DisplayName("获取材料清单列表")]
        [ApiDescriptionSettings(Name = "list")]
        [HttpPost]
        public virtual async Task<IEnumerable<MaterialNameListItemResponse>> GetListAsync(ListMaterialNameListRequest request,
            CancellationToken cancellationToken = default) {
            // Returns every row of the table, projected onto MaterialNameListItemResponse by
            // matching property names, with no paging.
            return await _repository.AsQueryable()
                .Select<MaterialNameListItemResponse>()
                .ToListAsync(cancellationToken);
        }

        /// <summary>
        /// 获取单条材料清单对象实例
        /// </summary>
        /// <param name="request">主键参数</param>
        /// <param name="cancellationToken">取消令牌</param>
        /// <returns>材料清单对象实例</returns>
        [ApiDescriptionSettings(Name = "Get")]
        [HttpGet]
        [DisplayName("获取单条材料清单对象实例")]
        public virtual Task<MaterialNameListResponse> GetAsync([FromQuery] KeyMaterialNameListRequest request,
            CancellationToken cancellationToken = default) {
            // A missing request is rejected with D1000 before any query runs, so the Id access
            // below never sees null.
            if (request == null) {
                throw Oops.Oh(ErrorCode.D1000);
            }
            // Filters on the single primary key and projects by property name; with SqlSugar's
            // FirstAsync an id that matches no row yields null instead of an error, unlike
            // DeleteAsync, which throws D2001.
            return _repository.AsQueryable()
                .Where((x) => x.Id == request.Id)
                .Select<MaterialNameListResponse>()
                .FirstAsync(cancellationToken);
        }

        /// <summary>
        /// 设置材料清单
        /// </summary>
        /// <param name="request">材料清单参数</param>
        /// <param name="cancellationToken">取消令牌</param>
        /// <returns>是否成功</returns>
        [ApiDescriptionSettings(Name = "Set")]
        [HttpPost]
        [DisplayName("设置材料清单")]
        public virtual async Task<bool> SetAsync(SetMaterialNameListRequest request,
            CancellationToken cancellationToken = default) {
            // A null request is rejected with D1000; AddAsync and UpdateAsync repeat the same
            // check for their other callers.
            if (request == null) {
                throw Oops.Oh(ErrorCode.D1000);
            }
            var result = false;
            // Only a positive Id is looked up. An Id of 0, or a positive Id that matches no row,
            // takes the add path. For example, Id 15 with no row 15 in the table is inserted as a
            // new record rather than updated.
            var exists = request.Id > 0;
            if (exists) {
                exists = await _repository.IsAnyAsync((x) => x.Id == request.Id, cancellationToken);
            }
            if (exists) {
                result = await UpdateAsync(request, cancellationToken);
            }
            else {
                // Only the success flag of the add is returned here; the new key in Item2 is used
                // only by SyncAsync.
                result = (await AddAsync(request, cancellationToken)).Item1;
            }
            return result;
        }

        /// <summary>
        /// 同步材料清单
        /// </summary>
        /// <param name="request">同步参数</param>
        /// <param name="cancellationToken">取消令牌</param>
        /// <returns>是否同步成功并已发布结果</returns>
        [NonAction]
        [DisplayName("同步材料清单")]
        public virtual async Task<bool> SyncAsync(SyncRequest<SetMaterialNameListRequest> request,
            CancellationToken cancellationToken = default) {
            // The result starts as a failure carrying the incoming table name, message id and
            // business id. Any branch that writes nothing leaves it failed, and the method then
            // returns false without publishing.
            var result = SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            // A delete needs a positive BusinessId. A deleted message without one writes nothing
            // and stays failed.
            if (request.IsDeleted && request.BusinessId > 0) {
                var key = new KeyMaterialNameListRequest() {
                    Id = request.BusinessId
                };
                // DeleteAsync throws D2001 when no row has this BusinessId, so deleting a record
                // that is already gone ends with an exception rather than a failed result.
                result = await DeleteAsync(key, cancellationToken)
                    ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                    : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
            }
            else if (!request.IsDeleted && request.Data.HasVal()) {
                // A positive BusinessId overrides the id inside Data, so the incoming message's
                // key decides which row is updated. With BusinessId 0, Data.Id is used as sent.
                if (request.BusinessId > 0) {
                    request.Data.Id = request.BusinessId;
                }
                var exists = request.Data.Id > 0;
                if (exists) {
                    exists = await _repository.IsAnyAsync((x) => x.Id == request.Data.Id, cancellationToken);
                }
                if (exists) {
                    // Copies the resolved row id back into BusinessId so the published success
                    // result names the row that was actually updated.
                    request.BusinessId = request.Data.Id;
                    result = await UpdateAsync(request.Data, cancellationToken)
                        ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                        : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
                }
                else {
                    // AddAsync throws when a row with the same name or code already exists, so a
                    // duplicate does not produce a failed result here; the exception leaves the
                    // method instead.
                    var added = await AddAsync(request.Data, cancellationToken);
                    if (added.Item1) {
                        // Example: BusinessId 0 and Data.Id 0 take this path; if the insert
                        // returns identity 42, BusinessId becomes 42 and the success result
                        // carries 42.
                        request.BusinessId = added.Item2;
                    }
                    result = added.Item1
                        ? SyncResult.Success(request.TableName, request.Id, request.BusinessId)
                        : SyncResult.Fail(request.TableName, request.Id, request.BusinessId);
                }
            }
            // Publishing needs both a success status and a non-blank ResultEventId. A successful
            // write with a blank ResultEventId still changes the table but returns false, so the
            // return value means "written and announced", not just "written".
            if (result != null && result.SyncStatus == SyncStatus.Success
                && !string.IsNullOrWhiteSpace(request.ResultEventId)) {
                await MessageCenter.PublishSyncResultAsync(request.ResultEventId, result, cancellationToken);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 删除材料清单
        /// </summary>
        /// <param name="request">主键参数</param>
        /// <param name="cancellationToken">取消令牌</param>
        /// <returns>是否删除成功</returns>
        [ApiDescriptionSettings(Name = "Delete")]
        [HttpDelete]
        [DisplayName("删除材料清单")]
        public virtual async Task<bool> DeleteAsync([FromQuery] KeyMaterialNameListRequest request,
            CancellationToken cancellationToken = default) {
            if (request == null) {
                throw Oops.Oh(ErrorCode.D1000);
            }
            // The existence check runs first, so a missing id raises D2001 instead of the delete
            // quietly affecting no rows and returning false.
            if (!await _repository.IsAnyAsync((x) => x.Id == request.Id, cancellationToken)) {
                throw Oops.Oh(ErrorCode.D2001);
            }
            return await _repository.DeleteAsync((x) => x.Id == request.Id, cancellationToken);
        }

        /// <summary>
        /// 获取简单材料列表
        /// 同时返回物料的类型、编码、名称以及是否存在匹配过程
        /// </summary>
        /// <param name="request">分页查询参数</param>
        /// <param name="cancellationToken">取消令牌</param>
        /// <returns>材料清单分页列表</returns>
        [DisplayName("获取简单材料列表")]
        [ApiDescriptionSettings(Name = "GetSimples")]
        [HttpPost]
        public async Task<IPagedList<SimpleMaterialItem>> GetSimplesAsync(SimpleMaterialRequest request, 
            CancellationToken cancellationToken = default) {
            var status = request.Status;
            var typeId = request.MaterialTypeId;
            var keyword = request.Keyword;
            // The keyword filter is only added when the keyword is non-empty, and it matches a
            // substring of either name or code. Rows are ordered by type id, and MaterialTypeName
            // is left blank for now and filled after paging.
            var query = _repository.AsQueryable()
                .Where(!string.IsNullOrEmpty(keyword),
                    (item) => item.Name.Contains(keyword) || item.Code.Contains(keyword))
                .OrderBy((item) => item.MaterialTypeId)
                .Select((item) => new SimpleMaterialItem() {
                    Id = item.Id,
                    Code = item.Code,
                    Name = item.Name,
                    UnitName = item.UnitName,
                    MaterialTypeId = item.MaterialTypeId,
                    PhotoUrl = item.PhotoUrl,
                    MatchState = item.MatchState,
                    SuggestionWare = item.SuggestionWare,
                    MaterialTypeName = "",
                    Parameters = item.Parameters
                });
            // Only match states 0 and 1 narrow the query; any other value, for example -1, returns
            // both states. The filter runs on the projected MatchState, which is copied straight
            // from the entity.
            if (status == 0 || status == 1) {
                query = query.Where((item) => item.MatchState == status);
            }
            if (typeId > 0) {
                // The type filter covers the chosen type and its direct children only. Example:
                // type 7 with children 8 and 9 gives the set {7, 8, 9}; a grandchild of 7 whose
                // ParentId is 8 is left out. This differs from GetMaterialPageAsync, which asks
                // the type service for all levels.
                var _mTypeIds = new List<long>() { typeId };
                var _subIds = await _repository.Db.Queryable<MaterialType>()
                    .Where((item) => item.ParentId == typeId)
                    .Select((item) => item.Id)
                    .ToListAsync(cancellationToken)
                    .ConfigureAwait(false);
                // With no children, the set holds only the chosen type id, so the filter still
                // limits the page to that one type.
                if (_subIds != null && _subIds.Count > 0) {
                    _mTypeIds.AddRange(_subIds);
                }
                query = query.Where((item) => _mTypeIds.Contains(item.MaterialTypeId));
            }
            var page = await query.ToPagedListAsync(request)
                .ConfigureAwait(false);
            // Type names are looked up only for the rows on the current page, so one call to the
            // type service covers the whole page rather than one call per row.
            if (page.Items != null && page.Items.Count > 0) {
                var mTypeIds = page.Items.Select((it) => it.MaterialTypeId).ToList();
                var materialTypeService = _provider.GetRequiredService<IMaterialTypeService>();
                var parents = await materialTypeService.GetParentsAsync(mTypeIds, cancellationToken: cancellationToken)
                    .ConfigureAwait(false);
                if (parents != null && parents.Count > 0) {
                    // Each item takes the type list stored under its own type id and joins the
                    // names in list order with " / ". For example, a list holding "Steel" and then
                    // "Rebar" gives "Steel / Rebar".
                    page.Items.ForEach((it) => {
                        var _parent = parents[it.MaterialTypeId];
                        it.MaterialTypes = _parent;
                        it.MaterialTypeName = string.Join(" / ", _parent.Select((t) => t.Name));
                    });
                }
            }
            return page;
        }

        /// <summary>
        /// 根据物料类型获取关联的物料列表
        /// </summary>
        /// <param name="materialTypeId">类型主键</param>
        /// <param name="cancellationToken">取消令牌</param>
        /// <returns>物料列表</returns>
        [DisplayName("根据物料类型获取关联的物料列表")]
        [ApiDescriptionSettings(Name = "MaterialItems")]
        [HttpGet]
        public async Task<IEnumerable<MaterialItemResponse>> GetListByMaterialTypeIdAsync(
            long materialTypeId, CancellationToken cancellationToken = default) {
            // Only enabled materials of exactly this type are returned; child types are not
            // included. The big type is chosen in priority order: rebar flag, concrete flag, a
            // tool type whose tool state is on, a labour type whose labour state is on, else
            // Common. Example: IsRebar 1 and IsConcrete 1 gives Rebar; a type with IsTool on but
            // ToolState off and both labour fields on gives Labour. With the left join, a material
            // whose type row is missing falls through to Common.
            return await _repository
                 .AsQueryable()
                .LeftJoin<MaterialType>((m, t) => t.Id == m.MaterialTypeId)
                .Where((m) => m.MaterialTypeId == materialTypeId
                  && m.State == (int)SwitchStatus.On)
                .Select((m, t) => new MaterialItemResponse() {
                    Id = m.Id,
                    Code = m.Code,
                    Name = m.Name,
                    UnitId = m.UnitId,
                    UnitName = m.UnitName,
                    PhotoUrl = m.PhotoUrl,
                    WarningNumYellow = m.WarningNumYellow,
                    WarningNumRed = m.WarningNumRed,
                    MaterialBigType =
                        m.IsRebar == 1 ? MaterialBigType.Rebar :
                        m.IsConcrete == 1 ? MaterialBigType.Concrete :
                        t.IsTool == (int)SwitchStatus.On && t.ToolState == (int)SwitchStatus.On ? MaterialBigType.Tool :
                        t.IsLabour == (int)SwitchStatus.On && t.LabourState == (int)SwitchStatus.On ? MaterialBigType.Labour :
                        MaterialBigType.Common
                })
                .ToListAsync(cancellationToken);
        }

        /// <summary>
        /// 物料定义-根据物料类型获取关联的物料列表
        /// </summary>
        /// <param name="materialTypeId">类型主键</param>
        /// <param name="cancellationToken">取消令牌</param>
        /// <returns>物料列表</returns>
        [DisplayName("物料定义-根据物料类型获取关联的物料列表")]
        [ApiDescriptionSettings(Name = "MaterialDefineItems")]
        [HttpGet]
        public async Task<IEnumerable<MaterialItemResponse>> GetListByMaterialDefineAsync(
            long materialTypeId, CancellationToken cancellationToken = default) {
            // Same type match and big type rules as GetListByMaterialTypeIdAsync, but materials in
            // any state are returned. The state, type id, type name and parameters as text are
            // included so that disabled items can be shown and edited.
            return await _repository
                 .AsQueryable()
                .LeftJoin<MaterialType>((m, t) => t.Id == m.MaterialTypeId)
                .Where((m) => m.MaterialTypeId == materialTypeId)
                .Select((m, t) => new MaterialItemResponse() {
                    Id = m.Id,
                    Code = m.Code,
                    Name = m.Name,
                    UnitId = m.UnitId,
                    UnitName = m.UnitName,
                    PhotoUrl = m.PhotoUrl,
                    Parameters = m.Parameters.ToString(),
                    WarningNumYellow = m.WarningNumYellow,
                    WarningNumRed = m.WarningNumRed,
                    State = m.State,
                    MaterialTypeId = m.MaterialTypeId,
                    MaterialTypeName = t.Name,
                    MaterialBigType =
                        m.IsRebar == 1 ? MaterialBigType.Rebar :
                        m.IsConcrete == 1 ? MaterialBigType.Concrete :
                        t.IsTool == (int)SwitchStatus.On && t.ToolState == (int)SwitchStatus.On ? MaterialBigType.Tool :
                        t.IsLabour == (int)SwitchStatus.On && t.LabourState == (int)SwitchStatus.On ? MaterialBigType.Labour :
                        MaterialBigType.Common
                })
                .ToListAsync(cancellationToken);
        }

        /// <summary>
        /// 获取匹配到的钢筋列表
        /// </summary>
        /// <param name="cancellationToken">取消令牌</param>
        /// <returns>匹配到的钢筋列表</returns>
        [DisplayName("获取匹配到的钢筋列表")]
        [ApiDescriptionSettings(Name = "matchRebar")]
        [HttpGet]
        public async Task<IEnumerable<BaseMaterialResponse>> GetMatchRebarItemsAsync(CancellationToken cancellationToken = default) {
            // Diameter bounds come from the RebarMatchConfig resolved from the provider on each
            // call.
            var _matchConfig = _provider.GetService<RebarMatchConfig>();
            // A material matches when its rebar parameter lies within the configured range,
            // inclusive at both ends. For example, with MinDiam 6 and MaxDiam 32, values of 6 and
            // 32 both match and 40 does not. No state filter is applied, and the range test runs
            // on the projected ParameterValue.
            return await _repository.AsQueryable()
                .LeftJoin<MaterialType>((m, t) => t.Id == m.MaterialTypeId)
                .Select((m, t) => new BaseMaterialResponse {
                    Id = m.Id,
                    Code = m.Code,
                    Name = m.Name,
                    UnitName = m.UnitName,
                    MaterialTypeId = m.MaterialTypeId,
                    MaterialTypeName = t.Name,
                    ParameterValue = m.ParameterRebar
                })
                .Where((item) => item.ParameterValue >= _matchConfig.MinDiam
                    && item.ParameterValue <= _matchConfig.MaxDiam)
                .ToListAsync(cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// 获取匹配到的混泥土列表
        /// </summary>
        /// <param name="cancellationToken">取消令牌</param>
        /// <returns>匹配到的混泥土列表</returns>
        [DisplayName("获取匹配到的混泥土列表")]
        [ApiDescriptionSettings(Name = "matchConcrete")]
        [HttpGet]
        public async Task<IEnumerable<BaseMaterialResponse>> GetMatchConcreteItemsAsync(CancellationToken cancellationToken = default) {
            // The configured name is matched as a substring of the material name, so every
            // material whose name contains it is returned, in any state.
            var _matchConfig = _provider.GetService<ConcreteMatchConfig>();
            return await _repository.AsQueryable()
                .LeftJoin<MaterialType>((m, t) => t.Id == m.MaterialTypeId)
                .Select((m, t) => new BaseMaterialResponse {
                    Id = m.Id,
                    Code = m.Code,
                    Name = m.Name,
                    UnitName = m.UnitName,
                    MaterialTypeId = m.MaterialTypeId,
                    MaterialTypeName = t.Name,
                })
                .Where((item) => item.Name.Contains(_matchConfig.Name))
                .ToListAsync(cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// 获取指定物料的信息
        /// </summary>
        /// <param name="request">查询请求</param>
        /// <param name="cancellationToken">取消标志</param>
        /// <returns>指定物料的信息</returns>
        [DisplayName("获取指定物料的信息")]
        [ApiDescriptionSettings(Name = "includeMaterials")]
        [HttpPost]
        public async Task<IEnumerable<SpecialMaterialResponse>> GetIncludeMaterialsAsync(
            KeyMaterialRequest request, 
            CancellationToken cancellationToken = default) {
            // Only enabled materials whose id is in request.Ids are considered. A row is kept when
            // its type code equals the literal "100001" whatever the summary holds, or when the
            // joined summary is a general one held by the team in request.TeamId. The rows are not
            // grouped, so a material has one entry per joined row.
            return await _repository.AsQueryable()
                .LeftJoin<MaterialType>((m, t) => m.MaterialTypeId == t.Id)
                .Where((m, t) => m.State == (int)SwitchStatus.On 
                    && request.Ids.Contains(m.Id))
                .LeftJoin<RealTimeSummary>((m, t, r) => r.MaterialNameListId == m.Id)
                .Where((m, t, r) => t.Code == "100001"
                    || (r.Type == (int)WareMaterialType.General
                    && r.TakerType == (int)TakerType.Team && r.TakerId == request.TeamId))
                .Select((m, t, r) => new SpecialMaterialResponse {
                    Id = m.Id,
                    Code = m.Code,
                    Name = m.Name,
                    MaterialTypeId = m.MaterialTypeId,
                    PhotoUrl = m.PhotoUrl,
                    Unit = new IdName {
                        Id = m.UnitId,
                        Name = m.UnitName
                    },
                })
                .ToListAsync(cancellationToken);
        }

        /// <summary>
        /// 获取非指定项目的物资信息
        /// </summary>
        /// <param name="request">获取非指定项目物资请求</param>
        /// <param name="cancellationToken">取消标志</param>
        /// <returns>非指定项目的物资信息</returns>
        [DisplayName("获取非指定项目的物资信息")]
        [ApiDescriptionSettings(Name = "notIncludeMaterials")]
        [HttpPost]
        public async Task<IPagedList<SpecialMaterialResponse>> GetPageByNotIncludeMaterialsAsync(
            PageKeyMaterialRequest request, 
            CancellationToken cancellationToken = default) {
            var userId = request.UserId;
            var teamId = request.TeamId;

            // Rows are always ordered by type id first; the branch below either filters to one
            // type or adds a secondary order by type name.
            var query = _repository.AsQueryable()
                 .LeftJoin<MaterialType>((m, t) => m.MaterialTypeId == t.Id)
                 .OrderBy((item) => item.MaterialTypeId);
            // A positive type id filters to that exact type. Only a type id of exactly 0 adds the
            // name ordering in the else branch, so a negative id such as -1 gets neither the
            // filter nor the name order.
            if (request.MaterialTypeId > 0) {
                query = query.Where((m, t) => m.MaterialTypeId == request.MaterialTypeId);
            }
            else {
                // 获取全部的时候，需要排序
                query = query.OrderByIF(request.MaterialTypeId == 0, (m, t) => t.Name);
            }
            // Only enabled materials with a general summary row are kept, and at least one of
            // userId and teamId must be non-empty, or nothing is returned. A non-empty userId
            // selects summaries held by that user and teamId is then ignored; otherwise the team's
            // summaries are used. Unless ShowIgnore is set, rows with a quantity of 0 or less are
            // dropped.
            return await query.Where((m, t) => m.State == (int)SwitchStatus.On)
                .LeftJoin<RealTimeSummary>((m, t, r) => r.MaterialNameListId == m.Id)
                .Where((m, t, r) => r.Type == (int)WareMaterialType.General 
                    && (!string.IsNullOrEmpty(userId) 
                    || !string.IsNullOrEmpty(teamId)))
                .Where((m, t, r) => !string.IsNullOrEmpty(userId) ? (r.TakerType == (int)TakerType.User
                    && r.TakerId == userId) : r.TakerType == (int)TakerType.Team
                    && r.TakerId == teamId)
                .WhereIF(!request.ShowIgnore, (m, t, r) => r.Num > 0)
                .Select((m, t, r) => new SpecialMaterialResponse {
                    Id = m.Id,
                    Code = m.Code,
                    Name = m.Name,
                    MaterialTypeId = m.MaterialTypeId,
                    Unit = new IdName {
                        Id = m.UnitId,
                        Name = m.UnitName
                    },
                    Num = r.Num,
                    MaterialTypeName = t.Name,
                    IsRebar = m.IsRebar,
                    PhotoUrl = m.PhotoUrl,
                })
                .ToPagedListAsync(request)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// 根据编码获取对应的物资信息
        /// </summary>
        /// <param name="request">查询字符串</param>
        /// <returns>物资信息</returns>
        [DisplayName("根据编码获取对应的物资信息")]
        [ApiDescriptionSettings(Name = "ItemsByCode")]
        [HttpPost]
        public async Task<IEnumerable<MaterialItemTypeResponse>> GetItemsByCodeAsync(
            IEnumerable<string> request,
            CancellationToken cancellationToken = default) {
            // Returns the materials whose code is in the given list, one row per code found, with
            // the type name from the left join and parameters converted to text.
            return await _repository.AsQueryable()
                .LeftJoin<MaterialType>((m, t) => t.Id == m.MaterialTypeId)
                .Where((m, t) => request.Contains(m.Code))
                .Select((m, t) => new MaterialItemTypeResponse {
                    Id = m.Id,
                    Code = m.Code,
                    Name = m.Name,
                    UnitName = m.UnitName,
                    PhotoUrl = m.PhotoUrl,
                    MaterialTypeId = m.MaterialTypeId,
                    MaterialTypeName = t.Name,
                    Parameters = m.Parameters.ToString()
                })
                .ToListAsync(cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// 获取指定物资信息
        /// </summary>
        /// <param name="id">物资主键</param>
        /// <param name="projectId">项目主键</param>
        /// <param name="cancellationToken">取消令牌</param>
        /// <returns>物资信息</returns>
        [DisplayName("获取指定物资信息")]
        [ApiDescriptionSettings(Name = "MaterialDetail")]
        [HttpGet]
        public async Task<SyncMaterialRequest> GetMaterialDetailAsync(long id
            , long projectId
            , CancellationToken cancellationToken = default) {
            // Looks up the row by primary key and maps it onto SyncMaterialRequest by matching
            // property names; a missing id yields null from FirstAsync.
            return await _repository.AsQueryable()
                .Where((m) => m.Id == id)
                .Select<SyncMaterialRequest>()
                .FirstAsync(cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// 根据物资code获取物资信息
        /// </summary>
        /// <param name="code">物资编码</param>
        /// <param name="cancellationToken">取消令牌</param>
        /// <returns>物资信息</returns>
        [DisplayName("根据物资code获取物资信息")]
        [ApiDescriptionSettings(Name = "code")]
        [HttpGet]
        public async Task<MaterialRealDetailResponse> GetDetailByCodeAsync(string code,
            CancellationToken cancellationToken = default) {
            // The local _repository hides the field here: it is the RealTimeSummary repository, so
            // this query starts from stock summary rows and joins the material and its type. The
            // type is matched by code through TypeCode, not by id.
            var _repository = _provider.GetRequiredService<ISqlSugarRepository<RealTimeSummary>>();
            var query = _repository.AsQueryable()
                .LeftJoin<MaterialNameList>((r, m) => r.MaterialNameListId == m.Id)
                .LeftJoin<MaterialType>((r, m, t) => t.Code == m.TypeCode);
            // An empty code adds no code filter, so the result is then simply the first
            // project-level general summary row found.
            if (!code.IsEmpty()) {
                query = query.Where((r, m, t) => m.Code == code);
            }
            // The project taker and general type tests sit in WHERE on the summary side, so a
            // material without such a summary row gives no result here; FindByCodeAsync puts them
            // in the join instead and still returns the material. Both stock figures are filled
            // from the same summary quantity.
            var item = await query.Where((r, m, t) => r.TakerType == (int)TakerType.Project 
                    && r.Type == (int)WareMaterialType.General)
                .Select((r, m, t) => new MaterialRealDetailResponse {
                    Id = m.Id,
                    Code = m.Code,
                    Name = m.Name,
                    UnitName = m.UnitName,
                    PhotoUrl = m.PhotoUrl,
                    Parameters = m.Parameters.ToString(),
                    VisualStockNum = r.Num,
                    StockNum = r.Num,
                    State = m.State,
                    WarningNumYellow = m.WarningNumYellow,
                    WarningNumRed = m.WarningNumRed,
                    MaterialTypeTitle = m.MaterialTypeTitle,
                    MaterialTypeId = m.MaterialTypeId,
                    Remark = m.Remark,
                    MaterialBigType = m.IsRebar == 1 ? MaterialBigType.Rebar :
                        m.IsConcrete == 1 ? MaterialBigType.Concrete :
                        t.IsTool == (int)SwitchStatus.On && t.ToolState == (int)SwitchStatus.On ? MaterialBigType.Tool :
                        t.IsLabour == (int)SwitchStatus.On && t.LabourState == (int)SwitchStatus.On ? MaterialBigType.Labour :
                        MaterialBigType.Common
                })
                .FirstAsync(cancellationToken);
            // Location text and lock records are only loaded once a row has been found, since both
            // need its material id.
            if (item.HasVal()) {
                await FullLocationAsync(item, cancellationToken).ConfigureAwait(false);
                // 获取该材料实时库存的操作记录以供app端展示
                var _lockTime = await GetLockRealTimeItemsAsync(item.Id, cancellationToken);
                if (_lockTime != null) {
                    item.LockTimes = _lockTime.ToList();
                }
            }
            return item;
        }

        /// <summary>
        /// 设置物资告警阈值
        /// </summary>
        /// <param name="request">阈值请求参数</param>
        /// <param name="cancellationToken">取消令牌</param>
        /// <returns>阈值设置成功</returns>
        [DisplayName("设置物资告警阈值")]
        [ApiDescriptionSettings(Name = "setWarningNum")]
        [HttpPost]
        public async Task<bool> SetWarningNumAsync(IEnumerable<SetWarningNumItemRequest> request, 
            CancellationToken cancellationToken = default) {
            // Entries with a non-positive material id are dropped. If none are left, the method
            // reports success without touching the database.
            var items = request.Where((g) => g.MaterialNameListId > 0);
            if (!items.Any()) {
                return true;
            }
            // Loads the current entities for all the requested ids in one query, so the update
            // below writes back whole rows matched by primary key.
            var _itemsAsync = _repository.AsQueryable()
                .Where((item) => items.Select((it) => it.MaterialNameListId).Contains(item.Id))
                .ToListAsync(cancellationToken);
            // Pairs each loaded entity with every request entry that carries its id. If the same
            // id appears twice, for example red 10 and then red 20 for id 5, the same entity
            // object is changed twice and added twice, so both list entries end up with red 20.
            var entities = (await _itemsAsync.ConfigureAwait(false)).SelectMany(
                (item) => request.Where((g) => g.MaterialNameListId == item.Id),
                (item, r) => (item, r));
            var updates = new List<MaterialNameList>();
            foreach (var (item, r) in entities) {
                item.WarningNumRed = r.WarningNumRed;
                item.WarningNumYellow = r.WarningNumYellow;
                updates.Add(item);
            }
            // Only the two threshold columns are written, so other columns changed elsewhere since
            // the load are not overwritten.
            var _result = await _repository.AsUpdateable(updates)
                .UpdateColumns((it) => new { it.WarningNumRed, it.WarningNumYellow })
                .ExecuteCommandAsync(cancellationToken)
                .ConfigureAwait(false);
            // Success means at least one row was affected.
            return _result > 0;
        }

        /// <summary>
        /// 根据条件获取物资列表
        /// </summary>
        /// <param name="request">查询参数</param>
        /// <param name="cancellationToken">取消令牌</param>
        /// <returns>物资列表</returns>
        [DisplayName("根据条件获取物资列表")]
        [ApiDescriptionSettings(Name = "MaterialPage")]
        [HttpPost]
        public async Task<IPagedList<MaterialDetailResponse>> GetMaterialPageAsync(
            QueryMaterialListParamRequest request,
            CancellationToken cancellationToken = default) {
            // Only enabled materials with a general summary held by the requested project are
            // listed. The raw sort text is applied only when it is non-empty and made up entirely
            // of word characters, dots, square brackets, backticks, double quotes, whitespace and
            // commas. For example "Code desc, Name" is used, while "Name;x" contains a semicolon
            // and is ignored.
            var query = _repository.AsQueryable()
                .LeftJoin<RealTimeSummary>((m, r) => r.MaterialNameListId == m.Id)
                .Where((m, r) => m.State == (int)SwitchStatus.On)
                .Where((m, r) => r.Type == (int)WareMaterialType.General 
                    && r.TakerType == (int)TakerType.Project
                    && r.ProjectId == request.ProjectId)
                .OrderBy(!request.OrderFieldsSql.IsEmpty()
                    && Regex.IsMatch(request.OrderFieldsSql, @"^[\w\.\[\]`""\s,]+$"), request.OrderFieldsSql);
            if (request.MaterialTypeId > 0) {
                var _mTypeIds = new List<long>() { request.MaterialTypeId };
                var materialTypeService = _provider.GetService<IMaterialTypeService>();
                // Unlike GetSimplesAsync, this asks the type service for children at every level,
                // and the second argument 1 keeps only types whose state is usable; the chosen
                // type itself is always added above.
                var _subIds = await materialTypeService.GetAllLevelChildrenAsync([request.MaterialTypeId]
                    , 1 // 过滤stste = 0 ; 0：不可用 1：可用
                    , cancellationToken)
                    .ConfigureAwait(false);
                if (_subIds != null && _subIds.Count > 0) {
                    _mTypeIds.AddRange(_subIds);
                }
                query = query.Where((m, r) => _mTypeIds.Contains(m.MaterialTypeId));
            }
            // IsNoMaterialNameList is true when the joined summary id is 0. Paging is done through
            // the base PageRequest part of the request.
            return await query.Select((m, r) => new MaterialDetailResponse() {
                    MaterialId = m.Id,
                    Code = m.Code,
                    Name = m.Name,
                    Specification = m.Specification,
                    PhotoUrl = m.PhotoUrl,
                    MaterialTypeTitle = m.MaterialTypeTitle,
                    MaterialTypeId = m.MaterialTypeId,
                    UnitName = m.UnitName,
                    WarningNumYellow = m.WarningNumYellow,
                    WarningNumRed = m.WarningNumRed,
                    Remark = m.Remark,
                    StockNum = r.Num,
                    IsNoMaterialNameList = r.Id == 0,
                    IsRebar = m.IsRebar,
                    ParameterRebar = m.ParameterRebar,
                })
                .ToPagedListAsync((PageRequest)request)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// 根据物料主键获取物料的大类
        /// </summary>
        /// <param name="materialId">物料主键</param>
        /// <param name="cancellationToken">取消令牌</param>
        /// <returns>物料的大类</returns>
        [NonAction]
        public async Task<MaterialBigType> GetBigTypeAsync(long materialId, 
            CancellationToken cancellationToken = default) {
            // 根据类型，查找物料的大类
            if (await _provider.GetRequiredService<IRebarsService>().IsAsync(materialId,  cancellationToken).ConfigureAwait(false))
                return MaterialBigType.Rebar;
            // The order of checks sets the priority: the rebar service wins over the concrete
            // service, and both win over the type flags. This method asks those services rather
            // than reading the IsRebar and IsConcrete columns used by the query projections.
            if (await _provider.GetRequiredService<IConcretesService>().IsAsync(materialId,  cancellationToken).ConfigureAwait(false))
                return MaterialBigType.Concrete;
            // Reads the material's type row through the left join; a material with no type yields
            // null and ends as Common.
            var type = await _repository.AsQueryable()
                .LeftJoin<MaterialType>((m, t) => t.Id == m.MaterialTypeId)
                .Where((m, t) => m.Id == materialId)
                .Select((m, t) => t)
                .FirstAsync(cancellationToken).ConfigureAwait(false);
            // A flag only counts when its matching state is also on, and tool is checked before
            // labour, so a type with both enabled is reported as Tool.
            if (type != null) {
                if (type.IsTool == (int)SwitchStatus.On 
                    && type.ToolState == (int)SwitchStatus.On) {
                    return MaterialBigType.Tool;
                }
                if (type.IsLabour == (int)SwitchStatus.On 
                    && type.LabourState == (int)SwitchStatus.On) {
                    return MaterialBigType.Labour;
                }
            }
            return MaterialBigType.Common;
        }

        /// <summary>
        /// 依据编码查找详细信息）
        /// </summary>
        /// <param name="code">物资编码</param>
        /// <param name="cancellationToken">取消令牌</param>
        [DisplayName("依据编码查找详细信息）")]
        [ApiDescriptionSettings(Name = "findByCode")]
        [HttpGet]
        public async Task<SummaryDetailVoResponse> FindByCodeAsync(string code, 
            CancellationToken cancellationToken = default) {
            // The project and general conditions are part of the summary join, so a material with
            // no such summary still yields a row, with its stock fields taken from the missing
            // summary. The type is matched by code through TypeCode.
            var query = _repository.AsQueryable()
                .LeftJoin<RealTimeSummary>((m, r) => r.MaterialNameListId == m.Id
                    && r.TakerType == (int)TakerType.Project
                    && r.Type == (int)WareMaterialType.General)
                .LeftJoin<MaterialType>((m, r, t) => t.Code == m.TypeCode);
            // An empty code adds no filter, so the first material row found is returned.
            if (!code.IsEmpty()) {
                query = query.Where((m, r, t) => m.Code == code);
            }
            var item = await query
                .Select((m, r, t) => new SummaryDetailVoResponse {
                    Id = m.Id,
                    Code = m.Code,
                    Name = m.Name,
                    VisualStockNum = r.Num,
                    StockNum = r.Num,
                    UnitName = m.UnitName,
                    TotalPrice = null,
                    StockDate = null,
                    PhotoUrl = m.PhotoUrl,
                    State = m.State,
                    WarningNumYellow = m.WarningNumYellow,
                    WarningNumRed = m.WarningNumRed,
                    MaterialTypeTitle = m.MaterialTypeTitle,
                    MaterialTypeId = m.MaterialTypeId,
                    Remark = m.Remark,
                    JY = "1",
                    MaterialBigType = m.IsRebar == 1 ? MaterialBigType.Rebar :
                        m.IsConcrete == 1 ? MaterialBigType.Concrete :
                        t.IsTool == (int)SwitchStatus.On && t.ToolState == (int)SwitchStatus.On ? MaterialBigType.Tool :
                        t.IsLabour == (int)SwitchStatus.On && t.LabourState == (int)SwitchStatus.On ? MaterialBigType.Labour :
                        MaterialBigType.Common,
                    IsNoMaterialNameList = r.Id <= 0,
                })
                .FirstAsync(cancellationToken)
                .ConfigureAwait(false);
            // Lock records are only fetched once a row has been found, and the list is left unset
            // if the lookup returns null.
            if (item.HasVal()) {
                // 获取该材料实时库存的操作记录以供app端展示
                var _lockTime = await GetLockRealTimeItemsAsync(item.Id, cancellationToken);
                if (_lockTime != null) {
                    item.LockTimes = _lockTime.ToList();
                }
            }
            return item;
        }

        /// <summary>
        /// 更新物料清单状态）
        /// </summary>
        /// <param name="request">参数</param> 
        /// <param name="cancellationToken">取消令牌</param>
        [DisplayName("更新物料清单状态）")]
        [ApiDescriptionSettings(Name = "state")]
        [HttpPost]
        public async Task<bool> SetStateAsync([FromBody] KeyValuePair<long, bool> request, CancellationToken cancellationToken = default) {
            // The key must be a positive material id; the bool value says whether the material
            // should be switched on or off.
            if (!request.HasVal() || request.Key <= 0) {
                throw Oops.Oh(ErrorCode.D1000);
            }
            var model = await _repository.GetByIdAsync(request.Key, cancellationToken)
                .ConfigureAwait(false);
            if (!model.HasVal()) {
                throw Oops.Oh(ErrorCode.D2001);
            }
            var oldState = model.State;
            var state = request.Value ? (int)SwitchStatus.On : (int)SwitchStatus.Off;
            // When the stored state already equals the requested one, the method returns true
            // without writing, so repeating a request is harmless.
            if (oldState == state) {
                return true;
            }
            // Only the State column of this one row is updated; the result counts affected rows.
            var _role = await _repository.AsUpdateable()
                .SetColumns((it) => it.State == state)
                .Where((it) => it.Id == model.Id)
                .ExecuteCommandAsync(cancellationToken)
                .ConfigureAwait(false);
            return _role > 0;
        }

        /// <summary>
        /// 更新物料图片）
        /// </summary>
        /// <param name="request">参数</param> 
        /// <param name="cancellationToken">取消令牌</param>
        [DisplayName("更新物料图片）")]
        [ApiDescriptionSettings(Name = "photoUrl")]
        [HttpPost]
        public async Task<bool> SetPhotoUrlAsync(MaterialListUpdatePhotoRequest request, CancellationToken cancellationToken = default) {
            // The id must be positive and the new photo URL must be non-empty; otherwise D1000 is
            // thrown before any lookup.
            if (!request.HasVal() || request.Id <= 0 || request.PhotoUrl.IsEmpty()) {
                throw Oops.Oh(ErrorCode.D1000);
            }
            var model = await _repository.GetByIdAsync(request.Id, cancellationToken)
                .ConfigureAwait(false);
            if (!model.HasVal()) {
                throw Oops.Oh(ErrorCode.D2001);
            }
            // Only the PhotoUrl column is changed; the prior lookup makes a missing id raise D2001
            // rather than return false.
            var _result = await _repository.AsUpdateable()
                .SetColumns((it) => it.PhotoUrl == request.PhotoUrl)
                .Where((it) => it.Id == model.Id)
                .ExecuteCommandAsync(cancellationToken)
                .ConfigureAwait(false);
            return _result > 0;
        }

        /// <summary>
        /// 物料定义-根据物料类型获取关联的物料列表
        /// </summary>
        /// <param name="materialTypeId">类型主键</param>
        /// <param name="cancellationToken">取消令牌</param>
        /// <returns>物料列表</returns>
        [DisplayName("物料定义-根据物料类型获取关联的物料列表")]
        [ApiDescriptionSettings(Name = "MaterialItemsByTypeId")]
        [HttpGet]
        public async Task<IEnumerable<MaterialItemPhotoResponse>> GetItemsByMaterialTypeIdAsync(
            long materialTypeId, CancellationToken cancellationToken = default) {
            // Returns enabled materials of exactly this type. The summary join has no taker or
            // type filter, so a material with several summary rows appears once per row, each with
            // that row's quantity as its stock.
            return await _repository
                 .AsQueryable()
                 .LeftJoin<RealTimeSummary>((m, r) => r.MaterialNameListId == m.Id)
                .Where((m) => m.State == (int)SwitchStatus.On && m.MaterialTypeId == materialTypeId)
                .Select((m, r) => new MaterialItemPhotoResponse {
                    Id = m.Id,
                    Code = m.Code,
                    Name = m.Name,
                    UnitName = m.UnitName,
                    PhotoUrl = m.PhotoUrl,
                    WarningNumYellow = m.WarningNumYellow,
                    WarningNumRed = m.WarningNumRed,
                    StockNum = r.Num,
                }).ToListAsync(cancellationToken);
        }

        #region 材料盘点

        /// <summary>
        /// app-仓位盘点(分页获取仓位物料清单)
        /// </summary>
        /// <param name="request">位置查询Id</param>
        /// <param name="cancellationToken">取消令牌</param>
        [DisplayName("app-仓位盘点(分页获取仓位物料清单)")]
        [ApiDescriptionSettings(Name = "MaterialLocationPage")]
        [HttpPost]
        public async Task<IPagedList<MaterialLocationItemResponse>> GetMaterialLocationPageAsync(LocationIdRequest request,
            CancellationToken cancellationToken = default) {
            // Although written as a left join, the filter on the location id keeps only materials
            // that have a stock row at the requested location, and only enabled ones; the stock is
            // that location's quantity.
            var query = _repository.AsQueryable()
                .LeftJoin<RealTimeLocation>((m, r) => r.MaterialId == m.Id)
                .Where((m, r) => m.State == (int)SwitchStatus.On && r.LocationId == request.LocationId)
                .Select((m, r) => new MaterialLocationItemResponse() {
                    Code = m.Code,
                    Name = m.Name,
                    Specification = m.Specification,
                    PhotoUrl = m.PhotoUrl,
                    MaterialTypeTitle = m.MaterialTypeTitle,
                    MaterialTypeId = m.MaterialTypeId,
                    MaterialNameListId = r.MaterialId,
                    UnitName = m.UnitName,
                    WarningNumYellow = m.WarningNumYellow,
                    WarningNumRed = m.WarningNumRed,
                    Remark = m.Remark,
                    IsRebar = m.IsRebar,
                    StockNum = r.Num,
                    LocationId = r.LocationId
                });
            return await query.ToPagedListAsync(request).ConfigureAwait(false);
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 填充获取物资的位置信息
        /// </summary>
        /// <param name="item">物资实时数据</param>
        /// <param name="cancellationToken">取消令牌</param>
        private async Task FullLocationAsync(MaterialRealDetailResponse item,
            CancellationToken cancellationToken = default) {
            // Sends a one-element list pairing the material id with its location items and reads
            // the description back from the first element of the reply.
            var locationService = _provider.GetRequiredService<ILocationService>();
            var locations = await locationService.GetLocationDescAsync(
                new List<ValueText<long, List<LocationItem>>>() {
                    new ValueText<long, List<LocationItem>>() {
                        Value = item.Id,
                        Text = item.LocationItems
                    }
                },
                cancellationToken);
            // If the location service returns nothing, both location fields on the item are left
            // unchanged.
            if (!locations.HasVal())
                return;
            item.LocationShowItems = locations[0].Text;
            // Each location becomes "Name(Num)", except a location literally named "unknown",
            // which shows its id instead; the parts are joined with ";". Example: A1 holding 5 and
            // an unknown location with id 12 give "A1(5);unknown(12)".
            item.LocationShowTxt = string.Join(";", locations[0].Text.Select((s) =>
                $"{s.Name}({("unknown".Equals(s.Name) ? s.Id : s.Num)})"));
        }

        /// <summary>
        /// 获取物料实时数据的时间记录信息
        /// </summary>
        /// <param name="materialId">材料主键</param>
        /// <param name="cancellationToken">取消令牌</param>
        /// <returns>物料的时间记录信息</returns>
        private async Task<IEnumerable<LockRealTimeVoResponse>> GetLockRealTimeItemsAsync(
            long materialId, CancellationToken cancellationToken = default) {
            // Resolves the LockRealtime repository for this call; the local variable hides the
            // material repository field. Every record for the material is returned, with no paging
            // or ordering.
            var _repository = _provider.GetRequiredService<ISqlSugarRepository<LockRealtime>>();
            return await _repository.AsQueryable()
                .Where((l) => l.MaterialNameListId == materialId)
                .Select((l) => new LockRealTimeVoResponse() {
                    EventType = l.EventType,
                    Num = l.Num,
                    CreateTime = l.CreateTime,
                    CreateUserName = l.CreateUserName
                })
                .ToListAsync(cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// 获取正则表达式规则下的匹配值
        /// </summary>
        /// <param name="patterns">正则表达式集合</param>
        /// <param name="regexVal">正则表达式中的值</param>
        /// <returns>正则匹配字符串</returns>
        private string RegexVal(IEnumerable<ValueText<string>> patterns, string regexVal) {
            Match match = null;
            // Patterns are tried in the order given, and the first one that matches decides the
            // result; later patterns are not tried.
            foreach (var item in patterns) {
                match = Regex.Match(regexVal, item.Value);
                if (match.Success && match.Groups.Count > 0) {
                    // Returns the whole match, group 0, with every occurrence of the entry's Text
                    // removed when Text is non-empty. Example: pattern \d+mm with Text "mm" on
                    // "HRB400 12mm" gives "12". If no pattern matches, the result is an empty
                    // string.
                    return item.Text.IsEmpty() ? match.Groups[0].Value : match.Groups[0].Value.Replace(item.Text, "");
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 新增材料清单
        /// </summary>
        /// <param name="request">材料清单参数</param>
        /// <param name="cancellationToken">取消令牌</param>
        /// <returns>是否成功及新增主键</returns>
        private async Task<(bool, long)> AddAsync(SetMaterialNameListRequest request,
            CancellationToken cancellationToken = default) {
            if (request == null) {
                throw Oops.Oh(ErrorCode.D1000);
            }
            // A row counts as a duplicate when either the name or the code matches, so a new
            // material must differ from every existing one in both fields; the error message is
            // localized through the Record_Exist key.
            if (await _repository.IsAnyAsync((g) => g.Name == request.Name || g.Code == request.Code, cancellationToken)
                .ConfigureAwait(false)) {
                throw Oops.Oh(string.Format(L.Get("Record_Exist", "{0}记录存在"), "物料编码或名称"));
            }
            // Mapster copies the request onto a new entity by matching property names.
            var item = request.Adapt<MaterialNameList>();
            var result = false;
            if (item.HasVal()) {
                // New materials are always stored as enabled, whatever state the request carried.
                item.State = (int)SwitchStatus.On;
                // The identity returned by the insert is written back onto the entity, and a
                // positive value is taken as success.
                item.Id = await _repository.InsertReturnBigIdentityAsync(item, cancellationToken);
                result = item.Id > 0;
            }
            // On failure the id is reported as 0, so callers can rely on Item2 only when Item1 is
            // true.
            return (result, result ? item.Id : 0);
        }

        /// <summary>
        /// 更新材料清单
        /// </summary>
        /// <param name="request">材料清单参数</param>
        /// <param name="cancellationToken">取消令牌</param>
        /// <returns>是否成功</returns>
        private async Task<bool> UpdateAsync(SetMaterialNameListRequest request,
            CancellationToken cancellationToken = default) {
            if (request == null) {
                throw Oops.Oh(ErrorCode.D1000);
            }
            // The request is mapped onto a fresh entity, so fields the request does not carry stay
            // null or at their default values.
            var entity = request.Adapt<MaterialNameList>();
            var result = false;
            if (entity.HasVal()) {
                // The first argument to IgnoreColumns leaves null properties out of the update, so
                // an omitted field keeps its stored value; the row is matched by primary key, and
                // success means at least one row was affected.
                result = await _repository.AsUpdateable(entity)
                    .IgnoreColumns(true, false, false)
                    .ExecuteCommandAsync(cancellationToken) > 0;
            }
            return result;
        }

        #endregion
    }
}
