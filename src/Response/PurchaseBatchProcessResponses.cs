namespace RenneVik.Warehouse.Response;

/// <summary>
/// 采购批次表流程明细详情
/// </summary>
public class PurchaseBatchProcessResponse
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

    /// <summary>操作人账号</summary>
    public string? CreateUserId { get; set; }

    /// <summary>操作人姓名</summary>
    public string? CreateUserName { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }
}

/// <summary>
/// 采购批次表流程明细列表项
/// </summary>
public class PurchaseBatchProcessItemResponse : PurchaseBatchProcessResponse
{
}
