using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑退货记录
/// </summary>
public class SetInRecordRefundRequest
{
    /// <summary>退货记录 id（0 表示新增）</summary>
    public long Id { get; set; }

    /// <summary>项目id</summary>
    public long ProjectId { get; set; }

    /// <summary>入库记录id</summary>
    public long InRecordId { get; set; }

    /// <summary>采购深化记录id</summary>
    public long? PurchaseDeepenId { get; set; }

    /// <summary>退货数量</summary>
    public decimal Num { get; set; }

    /// <summary>退货结余</summary>
    public decimal AfterNum { get; set; }

    /// <summary>存放地/仓库号 退货数量（JSON）</summary>
    public string? LocationDesc { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }
}

/// <summary>
/// 退货记录主键
/// </summary>
public class KeyInRecordRefundRequest
{
    /// <summary>退货记录 id</summary>
    public long Id { get; set; }
}

/// <summary>
/// 退货记录分页查询
/// </summary>
public class PageInRecordRefundRequest : PageRequest
{
}

/// <summary>
/// 退货记录列表查询
/// </summary>
public class ListInRecordRefundRequest
{
}

/// <summary>
/// 确认退货
/// </summary>
public class InRecordRefundAddRequest
{
    /// <summary>入库记录 id</summary>
    public long Id { get; set; }

    /// <summary>退货数量</summary>
    public decimal Num { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }

    /// <summary>存放地/仓库号 退货数量（JSON）</summary>
    public string? LocationDesc { get; set; }
}

/// <summary>
/// 退货流水分页查询
/// </summary>
public class InRecordRefundRequest : PageRequest
{
    /// <summary>物料 id（大于 0 时按物料查询，不大于 0 时按时间/部门/人员查询）</summary>
    public long InMatNameItemId { get; set; }

    /// <summary>创建人 id（0 表示不限）</summary>
    public long CreatedUserId { get; set; }

    /// <summary>创建部门 id（0 表示不限）</summary>
    public long CreatedDeptId { get; set; }

    /// <summary>开始时间（含）</summary>
    public DateTime? BeginTime { get; set; }

    /// <summary>结束时间（不含）</summary>
    public DateTime? EndTime { get; set; }

    /// <summary>是否仅本部门创建（创建部门等于所属部门）</summary>
    public bool? IsCrossDey { get; set; }
}

/// <summary>
/// 物料实时价值统计明细项
/// </summary>
public class SetRealTimeMaterialDetailRequest
{
    /// <summary>材料id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>总价值</summary>
    public decimal TotalValue { get; set; }

    /// <summary>是否盘盈（盘点时使用）</summary>
    public bool IsCheckWin { get; set; }

    /// <summary>最近一次消耗的材料 id</summary>
    public long? LastConsumptionMaterialId { get; set; }

    /// <summary>最近一次消耗的材料名称</summary>
    public string? LastConsumptionMaterialName { get; set; }
}
