namespace RenneVik.Warehouse.Response;

/// <summary>
/// 钢筋物资详情
/// </summary>
public class RebarsResponse
{
    /// <summary>主键</summary>
    public long Id { get; set; }
    /// <summary>企业ID</summary>
    public long OwnerId { get; set; }
    /// <summary>项目ID</summary>
    public long ProjectId { get; set; }
    /// <summary>物料ID</summary>
    public long MaterialId { get; set; }
    /// <summary>规格</summary>
    public string? Specifications { get; set; }
    /// <summary>单根长度</summary>
    public decimal SingleLength { get; set; }
    /// <summary>每米重量</summary>
    public decimal RiceWeight { get; set; }
    /// <summary>是否启用</summary>
    public bool IsEnable { get; set; }
    /// <summary>是否使用</summary>
    public bool IsUse { get; set; }
    /// <summary>创建人</summary>
    public long CreateBy { get; set; }
    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }
    /// <summary>修改人</summary>
    public long ModifyBy { get; set; }
    /// <summary>修改时间</summary>
    public DateTime ModifyTime { get; set; }
}

/// <summary>
/// 钢筋物资列表项
/// </summary>
public class RebarsItemResponse : RebarsResponse
{
}

/// <summary>
/// 钢筋物资分页项（含物料信息）
/// </summary>
public class RebarsPageResponse
{
    /// <summary>钢筋物资 id</summary>
    public long Id { get; set; }
    /// <summary>物料编码</summary>
    public string? Code { get; set; }
    /// <summary>物料名称</summary>
    public string? Name { get; set; }
    /// <summary>单位</summary>
    public string? UnitName { get; set; }
    /// <summary>物料分类名称</summary>
    public string? TypeName { get; set; }
    /// <summary>是否启用</summary>
    public bool IsEnable { get; set; }
    /// <summary>是否使用</summary>
    public bool IsUse { get; set; }
    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }
    /// <summary>规格</summary>
    public string? Specifications { get; set; }
    /// <summary>单根长度</summary>
    public decimal SingleLength { get; set; }
    /// <summary>每米重量</summary>
    public decimal RiceWeight { get; set; }
}

/// <summary>
/// 物料关联的钢筋参数
/// </summary>
public class RebarPartDetailResponse
{
    /// <summary>物料ID</summary>
    public long MaterialId { get; set; }
    /// <summary>规格</summary>
    public string? Specifications { get; set; }
    /// <summary>单根长度</summary>
    public decimal SingleLength { get; set; }
    /// <summary>每米重量</summary>
    public decimal RiceWeight { get; set; }
}

/// <summary>
/// 钢筋所用物料分类树节点（由 MaterialType 映射）
/// </summary>
public class MaterialTypeTreeResponse
{
    /// <summary>主键 Id</summary>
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
    /// <summary>是否以旧换新：0否：1是</summary>
    public int? ToolTakeBackOld { get; set; }
    /// <summary>状态：0禁用；1启用</summary>
    public int State { get; set; }
    /// <summary>是否劳保用户：0否；1是</summary>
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
    /// <summary>子分类</summary>
    public List<MaterialTypeTreeResponse> Child { get; set; } = new();
}
