using RenneVik.Enums;
using RenneVik.Request;

namespace RenneVik.Warehouse.Response;

/// <summary>
/// 实时库存统计详情
/// </summary>
public class RealValueTimeStatResponse
{
    /// <summary>自增id</summary>
    public long Id { get; set; }

    /// <summary>项目ID</summary>
    public long ProjectId { get; set; }

    /// <summary>材料id（为0则总数量）</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>总库存价值</summary>
    public decimal TotalValue { get; set; }

    /// <summary>现有库存价值</summary>
    public decimal CurrentTotalValue { get; set; }

    /// <summary>入库价值</summary>
    public decimal InventoryValue { get; set; }

    /// <summary>出库价值</summary>
    public decimal OutboundValue { get; set; }

    /// <summary>废旧价值</summary>
    public decimal ScrapValue { get; set; }

    /// <summary>统计月份</summary>
    public DateTime Month { get; set; }
}

/// <summary>
/// 实时库存统计列表项
/// </summary>
public class RealValueTimeStatItemResponse : RealValueTimeStatResponse
{
}

/// <summary>
/// 库存分析页面统计信息
/// </summary>
public class InventoryAnalysisResponse
{
    /// <summary>库存价值统计（开累/当前/入库/出库/废旧）</summary>
    public StockAnalysisStatResponse MainStat { get; set; }

    /// <summary>当月物料库存价值统计（Value 物料名称，Text 价值）</summary>
    public IEnumerable<ValueText<string, decimal>> MaterialValueStatItems { get; set; }

    /// <summary>当月常规类物料出库价值统计</summary>
    public IEnumerable<ValueText<string, decimal>> RoutineStatItems { get; set; }

    /// <summary>当月钢筋类物料出库价值统计</summary>
    public IEnumerable<ValueText<string, decimal>> RebarStatItems { get; set; }

    /// <summary>当月混凝土类物料出库价值统计</summary>
    public IEnumerable<ValueText<string, decimal>> ConcreteStatItems { get; set; }

    /// <summary>常用物资库存量统计</summary>
    public IEnumerable<MaterialInventoryStatItemResponse> InventoryStatItems { get; set; }
}

/// <summary>
/// 库存价值统计（开累库存价值/当前库存价值/入库价值量/出库价值量/废旧价值量）
/// </summary>
public class StockAnalysisStatResponse
{
    /// <summary>开累库存价值</summary>
    public decimal TotalValue { get; set; }

    /// <summary>当前库存价值</summary>
    public decimal CurrentTotalValue { get; set; }

    /// <summary>入库价值量</summary>
    public decimal InventoryValue { get; set; }

    /// <summary>出库价值量</summary>
    public decimal OutboundValue { get; set; }

    /// <summary>废旧价值量</summary>
    public decimal ScrapValue { get; set; }
}

/// <summary>
/// 常用物资库存量统计项（库存量及告警状态）
/// </summary>
public class MaterialInventoryStatItemResponse
{
    /// <summary>自增id</summary>
    public long Id { get; set; }

    /// <summary>材料id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>黄色告警数量</summary>
    public decimal? WarningNumYellow { get; set; }

    /// <summary>红色告警数量</summary>
    public decimal? WarningNumRed { get; set; }
}

/// <summary>
/// 库存价值明细（开累/当前/入库/出库/废旧）
/// </summary>
public class InventoryValueDetailResponse
{
    /// <summary>记录id</summary>
    public long Id { get; set; }

    /// <summary>物料名称</summary>
    public string? Name { get; set; }

    /// <summary>物料分类名称</summary>
    public string? MaterialType { get; set; }

    /// <summary>发生时间</summary>
    public DateTime Time { get; set; }

    /// <summary>数量</summary>
    public decimal Num { get; set; }

    /// <summary>单位</summary>
    public string? Unit { get; set; }

    /// <summary>价值</summary>
    public decimal TotalValue { get; set; }

    /// <summary>入场单号</summary>
    public string? No { get; set; }

    /// <summary>货物来源</summary>
    public GoodsSource? InSource { get; set; }

    /// <summary>货物来源文本</summary>
    public string? InSourceText => InSource?.GetDescription();

    /// <summary>供应商</summary>
    public string? Supplier { get; set; }

    /// <summary>材料编码</summary>
    public string? MCode { get; set; }

    /// <summary>材料名称</summary>
    public string? MName { get; set; }

    /// <summary>规格型号</summary>
    public string? MSize { get; set; }

    /// <summary>单位</summary>
    public string? UnitName { get; set; }

    /// <summary>结算价(原币)含税</summary>
    public decimal PriceTax { get; set; }

    /// <summary>结算价(原币)含税金额</summary>
    public decimal PriceTaxTotal { get; set; }

    /// <summary>单价不含税(原币)</summary>
    public decimal PriceNoTax { get; set; }

    /// <summary>不含税金额(原币)</summary>
    public decimal PriceNoTaxTotal { get; set; }

    /// <summary>入场日期</summary>
    public DateTime InDate { get; set; }

    /// <summary>材料类型</summary>
    public string? TypeName { get; set; }

    /// <summary>采购税率</summary>
    public decimal TaxRate { get; set; }
}
