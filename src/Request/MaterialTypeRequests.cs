using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增材料分类
/// </summary>
public class AddMaterialTypeRequest
{
    /// <summary>项目id</summary>
    public long ProjectId { get; set; }

    /// <summary>名称</summary>
    public string? Name { get; set; }

    /// <summary>分类编码</summary>
    public string? Code { get; set; }

    /// <summary>父级别id（0 表示顶级）</summary>
    public long ParentId { get; set; }
}

/// <summary>
/// 启用/禁用
/// </summary>
public class ChangeEnableRequest
{
    /// <summary>主键</summary>
    public long Id { get; set; }

    /// <summary>是否启用</summary>
    public bool IsEnable { get; set; }
}

/// <summary>
/// 材料分类分页查询
/// </summary>
public class PageMaterialTypeRequest : PageRequest
{
    /// <summary>类型：1劳保用品；2工器具；9其他；其余不限</summary>
    public int Type { get; set; }

    /// <summary>名称（模糊匹配）</summary>
    public string? Name { get; set; }
}

/// <summary>
/// 材料分类列表查询
/// </summary>
public class ListMaterialTypeRequest
{
}

/// <summary>
/// 材料分类主键
/// </summary>
public class KeyMaterialTypeRequest
{
    /// <summary>主键</summary>
    public long Id { get; set; }
}

/// <summary>
/// 设置材料分类
/// </summary>
public class SetMaterialTypeRequest
{
    /// <summary>主键（0 表示新增）</summary>
    public long Id { get; set; }

    /// <summary>项目id</summary>
    public long ProjectId { get; set; }

    /// <summary>名称</summary>
    public string? Name { get; set; }

    /// <summary>分类编码</summary>
    public string? Code { get; set; }

    /// <summary>分类级别</summary>
    public int? Level { get; set; }

    /// <summary>一级分类id</summary>
    public long Parent1Id { get; set; }

    /// <summary>父级别id</summary>
    public long ParentId { get; set; }

    /// <summary>是否工具器：0否；1是</summary>
    public int IsTool { get; set; }

    /// <summary>工器具是否以旧换新：0否：1是</summary>
    public int? ToolTakeBackOld { get; set; }

    /// <summary>状态：0禁用；1启用</summary>
    public int State { get; set; }

    /// <summary>是否劳保用品：0否；1是</summary>
    public int IsLabour { get; set; }

    /// <summary>劳保用品是否以旧换新：0否：1是</summary>
    public int? TakeBackOld { get; set; }

    /// <summary>工器具领用周期，N个月</summary>
    public int? ToolTakeCycle { get; set; }

    /// <summary>劳保用品领用周期类型，1月，2周</summary>
    public int TakeCycleType { get; set; }

    /// <summary>劳保用品领用周期，N个月(周)</summary>
    public int? TakeCycle { get; set; }

    /// <summary>工器具状态：0禁用；1启用</summary>
    public int? ToolState { get; set; }

    /// <summary>劳保用品状态：0禁用；1启用</summary>
    public int? LabourState { get; set; }
}

/// <summary>
/// 设置物料分类类型（劳保用品/工器具）
/// </summary>
public class SetSpecialMaterialTypeRequest
{
    /// <summary>物料分类id</summary>
    public long MaterialTypId { get; set; }

    /// <summary>true 设为劳保用品；false 设为工器具</summary>
    public bool IsLabour { get; set; }

    /// <summary>是否以旧换新：0否：1是</summary>
    public int? TakeBackOld { get; set; }

    /// <summary>领用周期，N个月(周)</summary>
    public int? TakeCycle { get; set; }

    /// <summary>劳保用品领用周期类型，1月，2周</summary>
    public int TakeCycleType { get; set; }
}
