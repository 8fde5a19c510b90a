namespace RenneVik.Warehouse.Dto;

/// <summary>
/// 申领明细统计行（按物料汇总申领数量）
/// </summary>
public class ApplyListItemDto
{
    /// <summary>物料 id</summary>
    public long MaterialId { get; set; }

    /// <summary>数量合计</summary>
    public decimal TotalNumber { get; set; }
}
