using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑实时入库指针
/// </summary>
public class SetRealInRecordPointerRequest
{
    /// <summary>自增id（0 表示新增）</summary>
    public long Id { get; set; }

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
/// 实时入库指针主键
/// </summary>
public class KeyRealInRecordPointerRequest
{
    /// <summary>自增id</summary>
    public long Id { get; set; }
}

/// <summary>
/// 实时入库指针分页查询
/// </summary>
public class PageRealInRecordPointerRequest : PageRequest
{
}

/// <summary>
/// 实时入库指针列表查询
/// </summary>
public class ListRealInRecordPointerRequest
{
}
