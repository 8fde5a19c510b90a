namespace RenneVik.Warehouse.Response;

/// <summary>
/// 还库记录详情
/// </summary>
public class BorrowRecordBackResponse
{
    /// <summary>还库记录 id</summary>
    public long Id { get; set; }

    /// <summary>项目 id</summary>
    public long ProjectId { get; set; }

    /// <summary>借用记录 id</summary>
    public long BorrowRecordId { get; set; }

    /// <summary>还库数量</summary>
    public decimal Num { get; set; }

    /// <summary>结余</summary>
    public decimal AfterNum { get; set; }

    /// <summary>存放地/仓库号 还库数量</summary>
    public string? LocationDesc { get; set; }

    /// <summary>还库人 id</summary>
    public string? BackUserId { get; set; }

    /// <summary>还库人姓名</summary>
    public string? BackUserName { get; set; }

    /// <summary>备注</summary>
    public string? Remark { get; set; }

    /// <summary>创建月份，格式 yyyyMM</summary>
    public int Month { get; set; }

    /// <summary>是否损坏：1是，0否</summary>
    public int? IsDamage { get; set; }

    /// <summary>损坏数量</summary>
    public decimal DamageNum { get; set; }

    /// <summary>存放地/仓库号 损坏数量</summary>
    public string? DamageLocationDesc { get; set; }

    /// <summary>是否遗失：1是，0否</summary>
    public int? IsLoss { get; set; }

    /// <summary>遗失数量</summary>
    public decimal LostNum { get; set; }

    /// <summary>物料归还照片，多个之间用逗号隔开</summary>
    public string? Photo { get; set; }

    /// <summary>操作人账号</summary>
    public string? CreateUserId { get; set; }

    /// <summary>操作人姓名</summary>
    public string? CreateUserName { get; set; }

    /// <summary>归还时间</summary>
    public DateTime? BackTime { get; set; }

    /// <summary>创建时间</summary>
    public DateTime CreateTime { get; set; }
}

/// <summary>
/// 还库记录列表项
/// </summary>
public class BorrowRecordBackItemResponse : BorrowRecordBackResponse
{
}
