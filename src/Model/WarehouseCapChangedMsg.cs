namespace RenneVik.Warehouse;

/// <summary>
/// 仓库变动消息（发布到 CapChannelConsts.WarehouseChanged，用于刷新入库价值报表）
/// </summary>
public class WarehouseCapChangedMsg
{
    /// <summary>变动的入库记录 id 集合</summary>
    public List<long> InRecordIds { get; set; } = [];
}
