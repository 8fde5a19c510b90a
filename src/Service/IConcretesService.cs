using RenneVik.DataAccess.SqlSugar;
using RenneVik.Service;
using RenneVik.Warehouse.DataEntity;

namespace RenneVik.Warehouse.Service;
/// <summary>
/// 混凝土服务接口
/// </summary>
public interface IConcretesService : IDynamicApiController, IService
{
    /// <summary>
    /// 批量添加混凝土物料信息
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<bool> BatchCreateAsync([FromBody] IEnumerable<Request.LabelRequest> request, CancellationToken cancellationToken = default);

    /// <summary>
    /// 设置启用/禁用操作
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [HttpPost]
    [DisplayName("设置启用/禁用操作")]
    [ApiDescriptionSettings(Name = "SetEnable")]
    public Task<bool> SetEnableAsync([FromBody] KeyValuePair<long, bool> request, CancellationToken cancellationToken = default);

    /// <summary>
    /// 分页获取混泥土物资列表
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [HttpPost]
    [DisplayName("分页获取混泥土物资列表")]
    [ApiDescriptionSettings(Name = "GetPageList")]
    Task<IPagedList<Response.LabelResponse>> GetPageAsync([FromBody] Request.MaterialNameParamRequest request, CancellationToken cancellationToken = default);
    /// <summary>
    /// 获取标号列表
    /// </summary>
    /// <param name="cancellationToken"></param>
    [HttpGet]
    [DisplayName("获取标号列表")]
    [ApiDescriptionSettings(Name = "label")]
    public Task<IEnumerable<string>> GetLabelAsync(CancellationToken cancellationToken = default);
    /// <summary>
    /// 修改指定混凝土的使用状态
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("修改指定混凝土的使用状态")]
    [ApiDescriptionSettings(Name = "SetUseState")]
    Task<bool> SetUseStateAsync([FromBody] KeyValuePair<long, bool> request, CancellationToken cancellationToken);

    /// <summary>
    /// 获取混凝土物资列表
    /// </summary>
    /// <param name="cancellationToken"></param>
    [DisplayName("获取混凝土物资列表")]
    [ApiDescriptionSettings(Name = "AllList")]
    Task<IEnumerable<Response.ConcreteSelectItemsResponse>> GetAllListAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// 根据混凝土配比获取并计算对应的信息
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("根据混凝土配比获取并计算对应的信息")]
    [ApiDescriptionSettings(Name = "GetConcreteItems")]
    Task<IEnumerable<Response.ConcretesItemClientResponse>> GetConcreteItemsAsync(Request.ConcreteLabelRequest request, CancellationToken cancellationToken = default);

    /// <summary>
    /// 根据搅拌站车间信息配比获取可申领量
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [DisplayName("根据搅拌站车间信息配比获取可申领量")]
    [ApiDescriptionSettings(Name = "GetShopFloorApplyVolume")]
    Task<IEnumerable<ValueText<int, decimal>>> GetShopFloorApplyVolumeAsync(Request.ShopFloorRatioRequest request, CancellationToken cancellationToken = default);
    /// <summary>
    /// 获取指定范围启用的混凝土信息
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [NonAction]
    [DisplayName("获取指定范围启用的混凝土信息")]
    Task<IEnumerable<long>> GetEnableMaterialAsync(List<long> request, CancellationToken cancellationToken = default);
    /// <summary>
    /// 获取指定范围启用的混凝土信息
    /// </summary>
    /// <param name="request"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    [NonAction]
    [DisplayName("获取指定范围启用的混凝土信息")]
    Task<bool> GetEnableMaterialAsync(long request, CancellationToken cancellationToken = default);

    /// <summary>
    /// 验证是否可以删除否物料是否被混凝土使用
    /// </summary>
    Task<bool> IsAsync(long materialId, CancellationToken cancellationToken = default);
}
