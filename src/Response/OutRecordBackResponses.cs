using Newtonsoft.Json;
using RenneVik.Enums;

namespace RenneVik.Warehouse.Response;

/// <summary>
/// 退库记录详情
/// </summary>
public class OutRecordBackResponse
{
    /// <summary>退库记录 id</summary>
    public long Id { get; set; }

    /// <summary>项目 id</summary>
    public long ProjectId { get; set; }

    /// <summary>出库记录 id</summary>
    public long OutRecordId { get; set; }

    /// <summary>退库数量</summary>
    public decimal Num { get; set; }

    /// <summary>结余</summary>
    public decimal AfterNum { get; set; }

    /// <summary>存放地/仓库号 退库数量</summary>
    public string? LocationDesc { get; set; }

    /// <summary>退库人 id</summary>
    public string? BackUserId { get; set; }

    /// <summary>退库人姓名</summary>
    public string? BackUserName { get; set; }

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
/// 退库记录列表项
/// </summary>
public class OutRecordBackItemResponse : OutRecordBackResponse
{
}

/// <summary>
/// 退库流水（含出库与物料信息）
/// </summary>
public class OutBackListVoResponse
{
    /// <summary>退库记录 id</summary>
    public long Id { get; set; }

    /// <summary>出库记录 id</summary>
    public long OutRecordId { get; set; }

    /// <summary>物料编码</summary>
    public string? MCode { get; set; }

    /// <summary>物料名称</summary>
    public string? MName { get; set; }

    /// <summary>规格型号</summary>
    public string? MSize { get; set; }

    /// <summary>计量单位</summary>
    public string? UnitName { get; set; }

    /// <summary>物料类型名称</summary>
    public string? MTypeName { get; set; }

    /// <summary>货物去向：1本项目出库，2调拨出库</summary>
    public OutTo? OutTo { get; set; }

    /// <summary>出库时间</summary>
    public DateTime? OutTime { get; set; }

    /// <summary>出库数量</summary>
    public decimal OutNum { get; set; }

    /// <summary>出库后结余</summary>
    public decimal OutAfterNum { get; set; }

    /// <summary>出库存放地/仓库号 数量（LocationItem 的 JSON 数组）</summary>
    public string? OutLocationDesc { get; set; }

    /// <summary>领用人姓名</summary>
    public string? TakeUserName { get; set; }

    /// <summary>使用部位</summary>
    public string? UseBy { get; set; }

    /// <summary>退库时间</summary>
    public DateTime CreateTime { get; set; }

    /// <summary>退库数量</summary>
    public decimal Num { get; set; }

    /// <summary>退库后结余</summary>
    public decimal AfterNum { get; set; }

    /// <summary>退库存放地/仓库号 数量（LocationItem 的 JSON 数组）</summary>
    public string? LocationDesc { get; set; }

    /// <summary>退库人姓名</summary>
    public string? BackUserName { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }

    /// <summary>退库仓位显示文本，如 "A区(5);B区(2)"</summary>
    public string? LocationShowTxt { get; set; }

    /// <summary>出库仓位显示文本</summary>
    public string? OutLocationShowTxt { get; set; }

    /// <summary>退库仓位明细（由 LocationDesc 解析）</summary>
    public List<LocationItem>? LocationItems => string.IsNullOrWhiteSpace(LocationDesc) ? null : JsonConvert.DeserializeObject<List<LocationItem>>(LocationDesc);

    /// <summary>出库仓位明细（由 OutLocationDesc 解析）</summary>
    public List<LocationItem>? OutLocationItems => string.IsNullOrWhiteSpace(OutLocationDesc) ? null : JsonConvert.DeserializeObject<List<LocationItem>>(OutLocationDesc);
}
