using Newtonsoft.Json;
using RenneVik.Enums;

namespace RenneVik.Warehouse.Response;

/// <summary>
/// 废旧物资流水详情
/// </summary>
public class DamageRecordResponse
{
    /// <summary>id，也即报废编码</summary>
    public long Id { get; set; }

    /// <summary>项目 id</summary>
    public long ProjectId { get; set; }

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

    /// <summary>操作人账号</summary>
    public string? CreateUserId { get; set; }

    /// <summary>操作人姓名</summary>
    public string? CreateUserName { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }
}

/// <summary>
/// 废旧物资流水列表项
/// </summary>
public class DamageRecordItemResponse : DamageRecordResponse
{
}

/// <summary>
/// 废旧流水分页项
/// </summary>
public class DamageRecordVoResponse
{
    /// <summary>废旧记录 id</summary>
    public long Id { get; set; }

    /// <summary>状态: 1待确认，2已确认，3已撤销</summary>
    public DamageRecordState State { get; set; }

    /// <summary>物资编码</summary>
    public string? MCode { get; set; }

    /// <summary>物资名称</summary>
    public string? MName { get; set; }

    /// <summary>规格型号</summary>
    public string? MSize { get; set; }

    /// <summary>单位</summary>
    public string? UnitName { get; set; }

    /// <summary>物资类型名称</summary>
    public string? MTypeName { get; set; }

    /// <summary>废旧前数量</summary>
    public decimal BeforeNum { get; set; }

    /// <summary>报废数量</summary>
    public decimal Num { get; set; }

    /// <summary>结余</summary>
    public decimal AfterNum { get; set; }

    /// <summary>存放地/仓库号 数量（JSON）</summary>
    public string? LocationDesc { get; set; }

    /// <summary>附件，多个之间用半角逗号分隔</summary>
    public string? Attachment { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }

    /// <summary>仓位明细（由 LocationDesc 解析）</summary>
    public List<LocationItem>? LocationItems => string.IsNullOrWhiteSpace(LocationDesc) ? null : JsonConvert.DeserializeObject<List<LocationItem>>(LocationDesc);

    /// <summary>仓位显示文本，如 "A区(5);B区(2)"</summary>
    public string? LocationShowTxt { get; set; }
}
