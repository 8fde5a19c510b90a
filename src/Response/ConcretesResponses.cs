namespace RenneVik.Warehouse.Response;

/// <summary>
/// 混凝土物资详情
/// </summary>
public class ConcretesResponse
{
    /// <summary>主键</summary>
    public long Id { get; set; }
    /// <summary>企业ID</summary>
    public long OwnerId { get; set; }
    /// <summary>项目ID</summary>
    public long ProjectId { get; set; }
    /// <summary>物料ID</summary>
    public long MaterialId { get; set; }
    /// <summary>标号</summary>
    public string? Label { get; set; }
    /// <summary>是否使用</summary>
    public bool IsUse { get; set; }
    /// <summary>是否启用</summary>
    public bool IsEnable { get; set; }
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
/// 混凝土物资列表项
/// </summary>
public class ConcretesItemResponse : ConcretesResponse
{
}

/// <summary>
/// 混凝土物资分页项（含物料信息）
/// </summary>
public class LabelResponse
{
    /// <summary>混凝土物资 id</summary>
    public long Id { get; set; }
    /// <summary>物料编码</summary>
    public string? Code { get; set; }
    /// <summary>物料名称</summary>
    public string? Name { get; set; }
    /// <summary>单位</summary>
    public string? UnitName { get; set; }
    /// <summary>物料分类名称</summary>
    public string? TypeName { get; set; }
    /// <summary>标号</summary>
    public string? Label { get; set; }
    /// <summary>是否启用</summary>
    public bool IsEnable { get; set; }
    /// <summary>是否使用</summary>
    public bool IsUse { get; set; }
    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }
}

/// <summary>
/// 混凝土物资下拉项
/// </summary>
public class ConcreteSelectItemsResponse
{
    /// <summary>混凝土物资 id</summary>
    public long Id { get; set; }
    /// <summary>物料 id</summary>
    public long MaterialId { get; set; }
    /// <summary>物料编码</summary>
    public string? Code { get; set; }
    /// <summary>物料名称</summary>
    public string? Name { get; set; }
    /// <summary>单位</summary>
    public string? UnitName { get; set; }
    /// <summary>标号</summary>
    public string? Label { get; set; }
}

/// <summary>
/// 客户端混凝土物资项（含配比换算后的用料）
/// </summary>
public class ConcretesItemClientResponse
{
    /// <summary>混凝土物资 id</summary>
    public long Id { get; set; }
    /// <summary>物料 id</summary>
    public long MaterialId { get; set; }
    /// <summary>物料编码</summary>
    public string? Code { get; set; }
    /// <summary>物料名称</summary>
    public string? Name { get; set; }
    /// <summary>单位</summary>
    public string? UnitName { get; set; }
    /// <summary>标号</summary>
    public string? Label { get; set; }
    /// <summary>图片url</summary>
    public string? PhotoUrl { get; set; }
    /// <summary>对应的配比项 id</summary>
    public long ObjId { get; set; }
    /// <summary>配比用料明细（无可用配比时为空）</summary>
    public List<ConcretesItemDetailClientResponse>? Details { get; set; }
}

/// <summary>
/// 客户端混凝土配比用料明细（由物料信息映射）
/// </summary>
public class ConcretesItemDetailClientResponse
{
    /// <summary>物料 id</summary>
    public long Id { get; set; }
    /// <summary>物料编码</summary>
    public string? Code { get; set; }
    /// <summary>物料名称</summary>
    public string? Name { get; set; }
    /// <summary>规格型号</summary>
    public string? MSize { get; set; }
    /// <summary>单位</summary>
    public string? UnitName { get; set; }
    /// <summary>物料分类 id</summary>
    public long MaterialTypeId { get; set; }
    /// <summary>图片url</summary>
    public string? PhotoUrl { get; set; }
    /// <summary>用量（折算方量 × 每方用量）</summary>
    public decimal Quantity { get; set; }
}
