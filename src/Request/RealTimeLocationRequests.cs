using RenneVik.Request;

namespace RenneVik.Warehouse.Request;

/// <summary>
/// 新增/编辑物资仓储存储
/// </summary>
public class SetRealTimeLocationRequest
{
    /// <summary>主键（0 表示新增）</summary>
    public long Id { get; set; }
    /// <summary>物料 id</summary>
    public long MaterialId { get; set; }
    /// <summary>库位 id</summary>
    public long LocationId { get; set; }
    /// <summary>数量</summary>
    public decimal Num { get; set; }
}

/// <summary>
/// 物资仓储存储主键
/// </summary>
public class KeyRealTimeLocationRequest
{
    /// <summary>主键</summary>
    public long Id { get; set; }
}

/// <summary>
/// 物资仓储存储分页查询
/// </summary>
public class PageRealTimeLocationRequest : PageRequest
{
}

/// <summary>
/// 物资仓储存储列表查询
/// </summary>
public class ListRealTimeLocationRequest
{
}

/// <summary>
/// 移动库存：从若干库位移到若干库位
/// </summary>
public class MoveInventoryDataRequest
{
    /// <summary>实时库存汇总 id（进入仓储服务时改为物料 id）</summary>
    public long Id { get; set; }
    /// <summary>移出库位 id</summary>
    public List<long>? FromLocationIds { get; set; }
    /// <summary>移入库位及数量</summary>
    public List<LocationItem>? ToLocations { get; set; }
}
