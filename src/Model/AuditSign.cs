namespace RenneVik.Warehouse;

/// <summary>
/// 审核签名
/// </summary>
public class AuditSign
{
    /// <summary>审核顺序</summary>
    public int Sequence { get; set; }

    /// <summary>审核签名</summary>
    public string? Sign { get; set; }
}
