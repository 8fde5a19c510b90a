using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 材料清单分页查询
/// </summary>
public class PageMaterialNameListRequest : PageRequest
{
}

/// <summary>
/// 材料清单列表查询
/// </summary>
public class ListMaterialNameListRequest
{
}

/// <summary>
/// 材料清单主键
/// </summary>
public class KeyMaterialNameListRequest
{
    /// <summary>主键</summary>
    public long Id { get; set; }
}

/// <summary>
/// 设置材料清单
/// </summary>
public class SetMaterialNameListRequest
{
    /// <summary>主键（0 表示新增）</summary>
    public long Id { get; set; }

    /// <summary>项目id</summary>
    public long ProjectId { get; set; }

    /// <summary>物料编码</summary>
    public string? Code { get; set; }

    /// <summary>物料名称</summary>
    public string? Name { get; set; }

    /// <summary>规格型号</summary>
    public string? MSize { get; set; }

    /// <summary>单位</summary>
    public string? UnitName { get; set; }

    /// <summary>物料分类</summary>
    public long MaterialTypeId { get; set; }

    /// <summary>状态：0禁用；1启用（新增时总为启用）</summary>
    public int State { get; set; }

    /// <summary>图片url</summary>
    public string? PhotoUrl { get; set; }

    /// <summary>黄色告警数量</summary>
    public decimal? WarningNumYellow { get; set; }

    /// <summary>红色告警数量</summary>
    public decimal? WarningNumRed { get; set; }
}

/// <summary>
/// 简单材料列表查询
/// </summary>
public class SimpleMaterialRequest : PageRequest
{
    /// <summary>匹配状态：0/1 按状态过滤，其余不限</summary>
    public int? Status { get; set; }

    /// <summary>物料分类id（含其直接子分类）</summary>
    public long MaterialTypeId { get; set; }

    /// <summary>关键字（名称或编码）</summary>
    public string? Keyword { get; set; }
}

/// <summary>
/// 指定物料查询
/// </summary>
public class KeyMaterialRequest
{
    /// <summary>物料id集合</summary>
    public List<long> Ids { get; set; } = new();

    /// <summary>班组id</summary>
    public string? TeamId { get; set; }
}

/// <summary>
/// 非指定项目物资分页查询
/// </summary>
public class PageKeyMaterialRequest : PageRequest
{
    /// <summary>领用人id</summary>
    public string? UserId { get; set; }

    /// <summary>班组id</summary>
    public string? TeamId { get; set; }

    /// <summary>物料分类id（0 表示全部）</summary>
    public long MaterialTypeId { get; set; }

    /// <summary>是否显示数量为 0 的物资</summary>
    public bool ShowIgnore { get; set; }
}

/// <summary>
/// 物资告警阈值
/// </summary>
public class SetWarningNumItemRequest
{
    /// <summary>物料id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>黄色告警数量</summary>
    public decimal? WarningNumYellow { get; set; }

    /// <summary>红色告警数量</summary>
    public decimal? WarningNumRed { get; set; }
}

/// <summary>
/// 物资列表条件查询
/// </summary>
public class QueryMaterialListParamRequest : PageRequest
{
    /// <summary>项目id</summary>
    public long ProjectId { get; set; }

    /// <summary>物料分类id（含可用子分类）</summary>
    public long MaterialTypeId { get; set; }

    /// <summary>排序 SQL 片段</summary>
    public string? OrderFieldsSql { get; set; }
}

/// <summary>
/// 更新物料图片
/// </summary>
public class MaterialListUpdatePhotoRequest
{
    /// <summary>主键</summary>
    public long Id { get; set; }

    /// <summary>图片url</summary>
    public string? PhotoUrl { get; set; }
}

/// <summary>
/// 仓位物料分页查询
/// </summary>
public class LocationIdRequest : PageRequest
{
    /// <summary>仓位id</summary>
    public long LocationId { get; set; }
}

/// <summary>
/// 物资使用量统计消息
/// </summary>
public class BaseSyncMaterialRequest
{
    /// <summary>物料id</summary>
    public long MaterialId { get; set; }

    /// <summary>项目id</summary>
    public long ProjectId { get; set; }

    /// <summary>BMM id（使用部位）</summary>
    public long BMMId { get; set; }

    /// <summary>数量</summary>
    public decimal Quantity { get; set; }

    /// <summary>统计日期</summary>
    public DateTime StatDate { get; set; }
}

/// <summary>
/// 物资信息（含使用量统计）
/// </summary>
public class SyncMaterialRequest : BaseSyncMaterialRequest
{
    /// <summary>物料主键</summary>
    public long Id { get; set; }

    /// <summary>物料编码</summary>
    public string? Code { get; set; }

    /// <summary>物料名称</summary>
    public string? Name { get; set; }

    /// <summary>规格型号</summary>
    public string? MSize { get; set; }

    /// <summary>单位</summary>
    public string? UnitName { get; set; }

    /// <summary>物料分类</summary>
    public long MaterialTypeId { get; set; }

    /// <summary>状态：0禁用；1启用</summary>
    public int State { get; set; }

    /// <summary>图片url</summary>
    public string? PhotoUrl { get; set; }
}
