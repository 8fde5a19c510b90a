using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增盘点
/// </summary>
public class AddCheckRecordRequest
{
    /// <summary>实时库存 id</summary>
    public long RealTimeSummaryId { get; set; }

    /// <summary>盘点仓位 id</summary>
    public long LocationId { get; set; }

    /// <summary>盘点数量（该仓位实盘数量）</summary>
    public decimal Num { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }

    /// <summary>废旧数量（大于 0 时同时新增废旧记录）</summary>
    public decimal DamageNum { get; set; }

    /// <summary>废旧备注</summary>
    public string? DamageRemark { get; set; }
}

/// <summary>
/// 盘点流水分页查询
/// </summary>
public class CheckRecordQueryRequest : PageRequest
{
    /// <summary>盘点月份（按年月匹配）</summary>
    public DateTime? CreateTime { get; set; }

    /// <summary>物资编码（模糊匹配）</summary>
    public string? MCode { get; set; }
}

/// <summary>
/// 新增/编辑盘点记录
/// </summary>
public class SetCheckRecordRequest
{
    /// <summary>id，也即盘点编码（0 表示新增）</summary>
    public long Id { get; set; }

    /// <summary>材料 id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>盘点前库存数量</summary>
    public decimal BeforeNum { get; set; }

    /// <summary>盘点后库存数量</summary>
    public decimal AfterNum { get; set; }

    /// <summary>盘亏</summary>
    public decimal? Lost { get; set; }

    /// <summary>盘盈</summary>
    public decimal? Win { get; set; }

    /// <summary>存放地/仓库号 库存数量</summary>
    public string? LocationDesc { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }
}

/// <summary>
/// 盘点记录主键
/// </summary>
public class KeyCheckRecordRequest
{
    /// <summary>盘点记录 id</summary>
    public long Id { get; set; }
}

/// <summary>
/// 盘点记录分页查询
/// </summary>
public class PageCheckRecordRequest : PageRequest
{
}

/// <summary>
/// 盘点记录列表查询
/// </summary>
public class ListCheckRecordRequest
{
}
