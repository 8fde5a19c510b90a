namespace RenneVik.Warehouse.Response;

/// <summary>
/// 实时入库指针详情
/// </summary>
public class RealInRecordPointerResponse
{
    /// <summary>自增id</summary>
    public long Id { get; set; }

    /// <summary>项目id</summary>
    public long ProjectId { get; set; }

    /// <summary>材料id</summary>
    public long MaterialNameListId { get; set; }

    /// <summary>对应入库ID</summary>
    public long InRecordId { get; set; }

    /// <summary>结余库存量</summary>
    public decimal BalanceNum { get; set; }

    /// <summary>采购单价</summary>
    public decimal SinglePrice { get; set; }
}

/// <summary>
/// 实时入库指针列表项
/// </summary>
public class RealInRecordPointerItemResponse : RealInRecordPointerResponse
{
}
