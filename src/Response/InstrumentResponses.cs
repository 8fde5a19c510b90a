namespace RenneVik.Warehouse.Response;

/// <summary>
/// 工器具物资详情
/// </summary>
public class InstrumentResponse
{
    /// <summary>主键</summary>
    public long Id { get; set; }
    /// <summary>企业ID</summary>
    public long OwnerId { get; set; }
    /// <summary>项目ID</summary>
    public long ProjectId { get; set; }
    /// <summary>物料ID</summary>
    public long MaterialId { get; set; }
    /// <summary>是否以旧换新</summary>
    public bool IsTakeBackOld { get; set; }
    /// <summary>领用周期，N个月</summary>
    public int TakeCycle { get; set; }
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
/// 工器具物资列表项
/// </summary>
public class InstrumentItemResponse : InstrumentResponse
{
}

/// <summary>
/// 工器具物资分页项（含物料信息）
/// </summary>
public class InstrumentPageResponse
{
    /// <summary>工器具物资 id</summary>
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
    /// <summary>是否以旧换新</summary>
    public bool IsTakeBackOld { get; set; }
    /// <summary>领用周期，N个月</summary>
    public int TakeCycle { get; set; }
}
