/*
 * Data shapes returned for material list entries, per-type material lookups, rebar and concrete
 * matching, stock and real-time detail views, per-location stock lines and stock operation
 * records. Apart from the constructor that builds a MaterialItemPhotoResponse from outbound
 * records, every type is a set of auto-properties with no logic. LockRealTimeVoResponse is nested
 * as the element type of the LockTimes lists in both MaterialRealDetailResponse and
 * SummaryDetailVoResponse. MaterialRealDetailResponse also carries two LocationItem lists.
 * LocationItems starts as an empty list, while LocationShowItems and LockTimes stay null until
 * assigned. MaterialItemPhotoResponse inherits from ValueText<string>, which supplies the Value
 * and Text members used when outbound records are grouped by location.
 */
using RenneVik.Enums;
using RenneVik.Request;
using RenneVik.Warehouse.DataEntity;

namespace RenneVik.Warehouse.Response;

/// <summary>
/// 材料清单详情
/// </summary>
public class MaterialNameListResponse
{
    /// <summary>主键</summary>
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

    /// <summary>状态：0禁用；1启用</summary>
    public int State { get; set; }

    /// <summary>图片url</summary>
    public string? PhotoUrl { get; set; }

    /// <summary>黄色告警数量</summary>
    public decimal? WarningNumYellow { get; set; }

    /// <summary>红色告警数量</summary>
    public decimal? WarningNumRed { get; set; }
}

/// <summary>
/// 材料清单列表项
/// </summary>
public class MaterialNameListItemResponse : MaterialNameListResponse
{
}

/// <summary>
/// 物料（按物料类型）
/// </summary>
public class MaterialItemResponse
{
    /// <summary>物料id</summary>
    public long Id { get; set; }

    /// <summary>物料编码</summary>
    public string? Code { get; set; }

    /// <summary>物料名称</summary>
    public string? Name { get; set; }

    /// <summary>单位id</summary>
    public long UnitId { get; set; }

    /// <summary>单位</summary>
    public string? UnitName { get; set; }

    /// <summary>图片url</summary>
    public string? PhotoUrl { get; set; }

    /// <summary>参数</summary>
    public string? Parameters { get; set; }

    /// <summary>黄色告警数量</summary>
    public decimal? WarningNumYellow { get; set; }

    /// <summary>红色告警数量</summary>
    public decimal? WarningNumRed { get; set; }

    /// <summary>状态：0禁用；1启用</summary>
    public int State { get; set; }

    /// <summary>物料分类id</summary>
    public long MaterialTypeId { get; set; }

    /// <summary>物料分类名称</summary>
    public string? MaterialTypeName { get; set; }

    /// <summary>物料大类</summary>
    public MaterialBigType MaterialBigType { get; set; }
}

/// <summary>
/// 物料基本信息（钢筋/混凝土匹配）
/// </summary>
public class BaseMaterialResponse
{
    /// <summary>物料id</summary>
    public long Id { get; set; }

    /// <summary>物料编码</summary>
    public string? Code { get; set; }

    /// <summary>物料名称</summary>
    public string? Name { get; set; }

    /// <summary>单位</summary>
    public string? UnitName { get; set; }

    /// <summary>物料分类id</summary>
    public long MaterialTypeId { get; set; }

    /// <summary>物料分类名称</summary>
    public string? MaterialTypeName { get; set; }

    /// <summary>参数值（钢筋直径）</summary>
    public decimal? ParameterValue { get; set; }
}

/// <summary>
/// 指定物资信息
/// </summary>
public class SpecialMaterialResponse
{
    /// <summary>物料id</summary>
    public long Id { get; set; }

    /// <summary>物料编码</summary>
    public string? Code { get; set; }

    /// <summary>物料名称</summary>
    public string? Name { get; set; }

    /// <summary>物料分类id</summary>
    public long MaterialTypeId { get; set; }

    /// <summary>物料分类名称</summary>
    public string? MaterialTypeName { get; set; }

    /// <summary>图片url</summary>
    public string? PhotoUrl { get; set; }

    /// <summary>单位</summary>
    public IdName? Unit { get; set; }

    /// <summary>数量</summary>
    public decimal Num { get; set; }

    /// <summary>是否钢筋：0否；1是</summary>
    public int IsRebar { get; set; }
}

/// <summary>
/// 物资信息（含分类）
/// </summary>
public class MaterialItemTypeResponse
{
    /// <summary>物料id</summary>
    public long Id { get; set; }

    /// <summary>物料编码</summary>
    public string? Code { get; set; }

    /// <summary>物料名称</summary>
    public string? Name { get; set; }

    /// <summary>单位</summary>
    public string? UnitName { get; set; }

    /// <summary>图片url</summary>
    public string? PhotoUrl { get; set; }

    /// <summary>物料分类id</summary>
    public long MaterialTypeId { get; set; }

    /// <summary>物料分类名称</summary>
    public string? MaterialTypeName { get; set; }

    /// <summary>参数</summary>
    public string? Parameters { get; set; }
}

/// <summary>
/// 物资实时详情（按编码）
/// </summary>
public class MaterialRealDetailResponse
{
    /// <summary>物料id</summary>
    public long Id { get; set; }

    /// <summary>物料编码</summary>
    public string? Code { get; set; }

    /// <summary>物料名称</summary>
    public string? Name { get; set; }

    /// <summary>单位</summary>
    public string? UnitName { get; set; }

    /// <summary>图片url</summary>
    public string? PhotoUrl { get; set; }

    /// <summary>参数</summary>
    public string? Parameters { get; set; }

    /// <summary>可见库存数量</summary>
    public decimal VisualStockNum { get; set; }

    /// <summary>库存数量</summary>
    public decimal StockNum { get; set; }

    /// <summary>状态：0禁用；1启用</summary>
    public int State { get; set; }

    /// <summary>黄色告警数量</summary>
    public decimal? WarningNumYellow { get; set; }

    /// <summary>红色告警数量</summary>
    public decimal? WarningNumRed { get; set; }

    /// <summary>物料分类标题</summary>
    public string? MaterialTypeTitle { get; set; }

    /// <summary>物料分类id</summary>
    public long MaterialTypeId { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }

    /// <summary>物料大类</summary>
    public MaterialBigType MaterialBigType { get; set; }

    /// <summary>存放位置</summary>
    public List<LocationItem> LocationItems { get; set; } = new();

    /// <summary>存放位置（含完整名称）</summary>
    public List<LocationItem>? LocationShowItems { get; set; }

    /// <summary>存放位置文本</summary>
    public string? LocationShowTxt { get; set; }

    /// <summary>实时库存操作记录</summary>
    public List<LockRealTimeVoResponse>? LockTimes { get; set; }
}

/// <summary>
/// 物资列表项（含项目库存）
/// </summary>
public class MaterialDetailResponse
{
    /// <summary>物料id</summary>
    public long MaterialId { get; set; }

    /// <summary>物料编码</summary>
    public string? Code { get; set; }

    /// <summary>物料名称</summary>
    public string? Name { get; set; }

    /// <summary>规格</summary>
    public string? Specification { get; set; }

    /// <summary>图片url</summary>
    public string? PhotoUrl { get; set; }

    /// <summary>物料分类标题</summary>
    public string? MaterialTypeTitle { get; set; }

    /// <summary>物料分类id</summary>
    public long MaterialTypeId { get; set; }

    /// <summary>单位</summary>
    public string? UnitName { get; set; }

    /// <summary>黄色告警数量</summary>
    public decimal? WarningNumYellow { get; set; }

    /// <summary>红色告警数量</summary>
    public decimal? WarningNumRed { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }

    /// <summary>库存数量</summary>
    public decimal StockNum { get; set; }

    /// <summary>是否无库存记录</summary>
    public bool IsNoMaterialNameList { get; set; }

    /// <summary>是否钢筋：0否；1是</summary>
    public int IsRebar { get; set; }

    /// <summary>钢筋参数（直径）</summary>
    public decimal? ParameterRebar { get; set; }
}

/// <summary>
/// 物资库存详情（按编码查找）
/// </summary>
public class SummaryDetailVoResponse
{
    /// <summary>物料id</summary>
    public long Id { get; set; }

    /// <summary>物料编码</summary>
    public string? Code { get; set; }

    /// <summary>物料名称</summary>
    public string? Name { get; set; }

    /// <summary>可见库存数量</summary>
    public decimal VisualStockNum { get; set; }

    /// <summary>库存数量</summary>
    public decimal StockNum { get; set; }

    /// <summary>单位</summary>
    public string? UnitName { get; set; }

    /// <summary>总价</summary>
    public decimal? TotalPrice { get; set; }

    /// <summary>入库日期</summary>
    public DateTime? StockDate { get; set; }

    /// <summary>图片url</summary>
    public string? PhotoUrl { get; set; }

    /// <summary>状态：0禁用；1启用</summary>
    public int State { get; set; }

    /// <summary>黄色告警数量</summary>
    public decimal? WarningNumYellow { get; set; }

    /// <summary>红色告警数量</summary>
    public decimal? WarningNumRed { get; set; }

    /// <summary>物料分类标题</summary>
    public string? MaterialTypeTitle { get; set; }

    /// <summary>物料分类id</summary>
    public long MaterialTypeId { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }

    /// <summary>JY 标记</summary>
    public string? JY { get; set; }

    /// <summary>物料大类</summary>
    public MaterialBigType MaterialBigType { get; set; }

    /// <summary>是否无库存记录</summary>
    public bool IsNoMaterialNameList { get; set; }

    /// <summary>实时库存操作记录</summary>
    public List<LockRealTimeVoResponse>? LockTimes { get; set; }
}

/// <summary>
/// 物料（含图片与库存）；Value/Text 供领用记录按位置分组时使用
/// </summary>
public class MaterialItemPhotoResponse : ValueText<string>
{
    /// <summary>空实例</summary>
    public MaterialItemPhotoResponse()
    {
    }

    /// <summary>由一组出库记录创建：物料信息取自首条记录的物料（已加载时）</summary>
    public MaterialItemPhotoResponse(IEnumerable<OutRecord> records)
    {
        // Both null-conditional steps collapse to a null material in three cases: a null records
        // argument, an empty sequence, or a first record whose Material is null. FirstOrDefault
        // reads no further than the first element, so a group of, say, three records yields fields
        // taken from record one alone. Records two and three are never enumerated, even if they
        // point at different materials.
        var material = records?.FirstOrDefault()?.Material;
        // When there is no material, the constructor returns without throwing, so every property
        // keeps its default: null strings, null thresholds and zero numbers. The caller then gets
        // an item that looks blank rather than an error.
        if (material == null) return;
        // Only material-derived fields are filled here. Id, StockNum and the inherited Value and
        // Text are never assigned by this constructor, so they stay at 0 or their defaults unless
        // set afterwards.
        Code = material.Code;
        Name = material.Name;
        UnitName = material.UnitName;
        PhotoUrl = material.PhotoUrl;
        // The warning thresholds are nullable decimals and are copied as they are, so a material
        // with no yellow or red value set passes null through. No comparison with StockNum happens
        // here.
        WarningNumYellow = material.WarningNumYellow;
        WarningNumRed = material.WarningNumRed;
    }

    /// <summary>物料id（分组时为序号）</summary>
    public long Id { get; set; }

    /// <summary>物料编码</summary>
    public string? Code { get; set; }

    /// <summary>物料名称</summary>
    public string? Name { get; set; }

    /// <summary>单位</summary>
    public string? UnitName { get; set; }

    /// <summary>图片url</summary>
    public string? PhotoUrl { get; set; }

    /// <summary>黄色告警数量</summary>
    public decimal? WarningNumYellow { get; set; }

    /// <summary>红色告警数量</summary>
    public decimal? WarningNumRed { get; set; }

    /// <summary>库存数量</summary>
    public decimal StockNum { get; set; }
}

/// <summary>
/// 仓位物料清单项
/// </summary>
public class MaterialLocationItemResponse
{
    /// <summary>物料编码</summary>
    public string? Code { get; set; }

    /// <summary>物料名称</summary>
    public string? Name { get; set; }

    /// <summary>规格</summary>
    public string? Specification { get; set; }

    /// <summary>图片url</summary>
    public string? PhotoUrl { get; set; }

    /// <summary>物料分类标题</summary>
    public string? MaterialTypeTitle { get; set; }

    /// <summary>物料分类id</summary>
    public long MaterialTypeId { get; set; }

    /// <summary>物料id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>单位</summary>
    public string? UnitName { get; set; }

    /// <summary>黄色告警数量</summary>
    public decimal? WarningNumYellow { get; set; }

    /// <summary>红色告警数量</summary>
    public decimal? WarningNumRed { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }

    /// <summary>是否钢筋：0否；1是</summary>
    public int IsRebar { get; set; }

    /// <summary>仓位库存数量</summary>
    public decimal StockNum { get; set; }

    /// <summary>仓位id</summary>
    public long LocationId { get; set; }
}

/// <summary>
/// 实时库存操作记录
/// </summary>
public class LockRealTimeVoResponse
{
    /// <summary>事件类型</summary>
    public SummaryDetailEventType EventType { get; set; }

    /// <summary>数量</summary>
    public decimal Num { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }

    /// <summary>操作人</summary>
    public string? CreateUserName { get; set; }

    /// <summary>锁定的存放位置 id</summary>
    public long? LocationId { get; set; }

    /// <summary>锁定的存放位置及数量</summary>
    public LocationItem? LocationItemVo { get; set; }

    /// <summary>存放位置显示文本</summary>
    public string? LocationShowTxt { get; set; }
}
