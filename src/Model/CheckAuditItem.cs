namespace RenneVik.Warehouse;

/// <summary>
/// 批量审核检查中一条记录的结果
/// </summary>
public class CheckAuditItem
{
    /// <summary>审核对象 id</summary>
    public long Id { get; set; }

    /// <summary>能否审核</summary>
    public bool Result { get; set; }

    /// <summary>当前待审步骤</summary>
    public int Sequence { get; set; }
}
