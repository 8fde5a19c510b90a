namespace RenneVik.Warehouse.Response;

/// <summary>
/// 退货记录详情
/// </summary>
public class InRecordRefundResponse
{
    /// <summary>自增id</summary>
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

    /// <summary>操作人账号</summary>
    public string? CreateUserId { get; set; }

    /// <summary>操作人姓名</summary>
    public string? CreateUserName { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }
}

/// <summary>
/// 退货记录列表项
/// </summary>
public class InRecordRefundItemResponse : InRecordRefundResponse
{
}

/// <summary>
/// 退货流水
/// </summary>
public class InRecordRefundVoResponse : InRecordRefundResponse
{
    /// <summary>入库记录的存放地/仓库号 入库数量（JSON）</summary>
    public string? InLocationDesc { get; set; }

    /// <summary>退货库位及数量（由 LocationDesc 解析）</summary>
    public List<LocationItem>? LocationItems => string.IsNullOrWhiteSpace(LocationDesc) ? null : JsonConvert.DeserializeObject<List<LocationItem>>(LocationDesc);

    /// <summary>入库库位及数量（由 InLocationDesc 解析）</summary>
    public List<LocationItem>? InLocationItems => string.IsNullOrWhiteSpace(InLocationDesc) ? null : JsonConvert.DeserializeObject<List<LocationItem>>(InLocationDesc);

    /// <summary>退货库位显示文本</summary>
    public string? LocationShowTxt { get; set; }

    /// <summary>入库库位显示文本</summary>
    public string? InLocationShowTxt { get; set; }
}
