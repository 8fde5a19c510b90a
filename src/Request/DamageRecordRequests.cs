using RenneVik.Enums;
using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增废旧物资
/// </summary>
public class DamageRecordAddRequest
{
    /// <summary>材料 id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>报废数量</summary>
    public decimal Num { get; set; }

    /// <summary>存放地/仓库号 数量（LocationItem 列表的 JSON）</summary>
    public string? LocationDesc { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }
}

/// <summary>
/// 废旧流水分页查询
/// </summary>
public class DamageRecordQueryRequest : PageRequest
{
    /// <summary>废旧月份（按年月匹配）</summary>
    public DateTime? CreateTime { get; set; }

    /// <summary>物资编码（模糊匹配）</summary>
    public string? MCode { get; set; }

    /// <summary>仓位 id（任一匹配）</summary>
    public List<long>? LocationIds { get; set; }
}

/// <summary>
/// 新增/编辑废旧物资流水
/// </summary>
public class SetDamageRecordRequest
{
    /// <summary>id，也即报废编码（0 表示新增）</summary>
    public long Id { get; set; }

    /// <summary>材料 id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>废旧前数量</summary>
    public decimal BeforeNum { get; set; }

    /// <summary>报废数量</summary>
    public decimal Num { get; set; }

    /// <summary>结余</summary>
    public decimal AfterNum { get; set; }

    /// <summary>存放地/仓库号 数量</summary>
    public string? LocationDesc { get; set; }

    /// <summary>状态: 1待确认，2已确认，3已撤销</summary>
    public DamageRecordState State { get; set; }

    /// <summary>附件，多个之间用半角逗号分隔</summary>
    public string? Attachment { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }
}

/// <summary>
/// 废旧物资流水主键
/// </summary>
public class KeyDamageRecordRequest
{
    /// <summary>废旧物资流水 id</summary>
    public long Id { get; set; }
}

/// <summary>
/// 废旧物资流水分页查询
/// </summary>
public class PageDamageRecordRequest : PageRequest
{
}

/// <summary>
/// 废旧物资流水列表查询
/// </summary>
public class ListDamageRecordRequest
{
}
