using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑采购批次表流程明细（Id 为 0 或不存在时新增）
/// </summary>
public class SetPurchaseBatchProcessRequest
{
    /// <summary>id</summary>
    public long Id { get; set; }

    /// <summary>项目id</summary>
    public long ProjectId { get; set; }

    /// <summary>purchase_batch记录id</summary>
    public long PurchaseBatchId { get; set; }

    /// <summary>结果</summary>
    public string? Result { get; set; }

    /// <summary>意见</summary>
    public string? Remark { get; set; }

    /// <summary>当前状态:1审核中；2:通过；3:拒绝；4:超时关闭；5:已出库；6:确认领取；7:关闭；8:采购中；9:已入库</summary>
    public int ApplyState { get; set; }
}

/// <summary>
/// 采购批次表流程明细主键
/// </summary>
public class KeyPurchaseBatchProcessRequest
{
    /// <summary>主键 id</summary>
    public long Id { get; set; }
}

/// <summary>
/// 采购批次表流程明细分页查询
/// </summary>
public class PagePurchaseBatchProcessRequest : PageRequest
{
}

/// <summary>
/// 采购批次表流程明细列表查询
/// </summary>
public class ListPurchaseBatchProcessRequest
{
}
