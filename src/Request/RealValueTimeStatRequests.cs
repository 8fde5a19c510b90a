using RenneVik.Enums;
using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑实时库存统计
/// </summary>
public class SetRealValueTimeStatRequest
{
    /// <summary>自增id（0 表示新增）</summary>
    public long Id { get; set; }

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
/// 实时库存统计主键
/// </summary>
public class KeyRealValueTimeStatRequest
{
    /// <summary>自增id</summary>
    public long Id { get; set; }
}

/// <summary>
/// 实时库存统计分页查询
/// </summary>
public class PageRealValueTimeStatRequest : PageRequest
{
}

/// <summary>
/// 实时库存统计列表查询
/// </summary>
public class ListRealValueTimeStatRequest
{
}

/// <summary>
/// 库存价值明细查询（Type：0开累，1当前，2入库，3出库，其他废旧）
/// </summary>
public class InventoryValueDetailRequest : PageRequest
{
    /// <summary>明细类型：0开累，1当前，2入库，3出库，其他废旧</summary>
    public int Type { get; set; }

    /// <summary>物料分类 id（0 表示不限）</summary>
    public long MaterialTypeId { get; set; }

    /// <summary>关键字（物料名称模糊匹配）</summary>
    public string? KeyWord { get; set; }

    /// <summary>统计月份（按月匹配，空表示不限）</summary>
    public DateTime? FilterMonth { get; set; }

    /// <summary>入库开始时间</summary>
    public DateTime? StartInDate { get; set; }

    /// <summary>入库结束时间</summary>
    public DateTime? EndInDate { get; set; }

    /// <summary>项目 id</summary>
    public long? ProjectId { get; set; }

    /// <summary>部门 id</summary>
    public long? DeptId { get; set; }

    /// <summary>组织 id</summary>
    public long? OrganizationId { get; set; }

    /// <summary>货物来源</summary>
    public List<GoodsSource>? InSources { get; set; }
}

/// <summary>
/// 物料实时统计（按库存事件更新实时库存价值统计）
/// </summary>
public class SetRealTimeMaterialStatRequest
{
    /// <summary>事件类型</summary>
    public SummaryDetailEventType EventType { get; set; }

    /// <summary>物料统计明细</summary>
    public SetRealTimeMaterialDetailRequest[] MaterialDetailItmes { get; set; } = [];

    /// <summary>材料id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>物料统计项</summary>
    public List<StatItem> Items { get; set; } = [];

    /// <summary>
    /// 物料统计项（入库、出库、废旧的数量/金额/价值/重量）
    /// </summary>
    public class StatItem
    {
        /// <summary>状态：1增加，其他为冲减</summary>
        public int Status { get; set; }

        /// <summary>材料id</summary>
        public long MaterialNameListId { get; set; }

        /// <summary>物料编码</summary>
        public string? MaterialCode { get; set; }

        /// <summary>物料名称</summary>
        public string? MaterialName { get; set; }

        /// <summary>字典数据 id</summary>
        public long DictDataId { get; set; }

        /// <summary>字典数据</summary>
        public string? DictData { get; set; }

        /// <summary>入库金额</summary>
        public decimal TotalAmountIn { get; set; }

        /// <summary>入库价值</summary>
        public decimal TotalValueIn { get; set; }

        /// <summary>入库数量</summary>
        public decimal TotalNumIn { get; set; }

        /// <summary>入库重量</summary>
        public decimal TotalWeightIn { get; set; }

        /// <summary>出库金额</summary>
        public decimal TotalAmountOut { get; set; }

        /// <summary>出库价值</summary>
        public decimal TotalValueOut { get; set; }

        /// <summary>出库数量</summary>
        public decimal TotalNumOut { get; set; }

        /// <summary>出库重量</summary>
        public decimal TotalWeightOut { get; set; }

        /// <summary>废旧金额</summary>
        public decimal TotalAmountSalvage { get; set; }

        /// <summary>废旧价值</summary>
        public decimal TotalValueSalvage { get; set; }

        /// <summary>废旧数量</summary>
        public decimal TotalNumSalvage { get; set; }

        /// <summary>废旧重量</summary>
        public decimal TotalWeightSalvage { get; set; }
    }
}
