namespace RenneVik.Warehouse;

/// <summary>
/// 审核人（存入扩展数据）
/// </summary>
public class AuditorDto : SimpleAudit
{
}
