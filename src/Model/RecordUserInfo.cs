namespace RenneVik.Warehouse;

/// <summary>
/// 出库记录及其申领人信息（生成出库单时使用）
/// </summary>
public class RecordUserInfo
{
    /// <summary>出库记录 id</summary>
    public long Id { get; set; }

    /// <summary>申领记录 id</summary>
    public long ApplyId { get; set; }

    /// <summary>领用（申领）人 id</summary>
    public long TakeUserId { get; set; }

    /// <summary>项目 id</summary>
    public long ProjectId { get; set; }
}
