namespace RenneVik.Warehouse;

/// <summary>
/// 入库单中的入库记录（简要）
/// </summary>
public class SimpleInRecord
{
    /// <summary>入库记录 id</summary>
    public long Id { get; set; }

    /// <summary>材料id</summary>
    public long MaterialId { get; set; }

    /// <summary>材料名称</summary>
    public string? MaterialName { get; set; }

    /// <summary>材料编码</summary>
    public string? MaterialCode { get; set; }

    /// <summary>材料类型id</summary>
    public long MaterialTypeId { get; set; }

    /// <summary>材料类型名称</summary>
    public string? MaterialTypeName { get; set; }

    /// <summary>入库数量</summary>
    public decimal Num { get; set; }

    /// <summary>单位</summary>
    public string? UnitName { get; set; }

    /// <summary>采购单价</summary>
    public decimal? SinglePrice { get; set; }

    /// <summary>规格型号</summary>
    public string? MSize { get; set; }

    /// <summary>存放地/仓库号 入库数量（JSON）</summary>
    public string? LocationDesc { get; set; }

    /// <summary>路单号</summary>
    public string? No { get; set; }

    /// <summary>车牌号</summary>
    public string? PlateNo { get; set; }

    /// <summary>材料照片</summary>
    public string? PhotoUrl { get; set; }
}
