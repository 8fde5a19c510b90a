namespace RenneVik.Warehouse.Response;

/// <summary>
/// 材料分类详情
/// </summary>
public class MaterialTypeResponse
{
    /// <summary>主键</summary>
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
/// 材料分类列表项
/// </summary>
public class MaterialTypeItemResponse : MaterialTypeResponse
{
}

/// <summary>
/// 特殊物料分类（劳保用品/工器具）
/// </summary>
public class SpecialMaterialTypeResponse
{
    /// <summary>主键</summary>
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
/// 物料类型树节点
/// </summary>
public class MaterialTypeTreeVoResponse : BaseTreeVoResponse<MaterialTypeTreeVoResponse>
{
    /// <summary>名称</summary>
    public string? Name { get; set; }

    /// <summary>分类编码</summary>
    public string? Code { get; set; }

    /// <summary>分类级别</summary>
    public int? Level { get; set; }

    /// <summary>状态：0禁用；1启用</summary>
    public int State { get; set; }
}
