namespace RenneVik.Warehouse.Response;

/// <summary>
/// 库位详情
/// </summary>
public class LocationResponse
{
    /// <summary>主键</summary>
    public long Id { get; set; }
    /// <summary>项目id</summary>
    public long ProjectId { get; set; }
    /// <summary>位置名称</summary>
    public string? Name { get; set; }
    /// <summary>父级别id</summary>
    public long ParentId { get; set; }
    /// <summary>状态：0禁用；1启用</summary>
    public int State { get; set; }
}

/// <summary>
/// 库位列表项
/// </summary>
public class LocationItemResponse : LocationResponse
{
}

/// <summary>
/// 仓库位置树节点（Id、ParentId、Children 来自 BaseTreeVoResponse）
/// </summary>
public class LocationTreeVoResponse : BaseTreeVoResponse<LocationTreeVoResponse>
{
    /// <summary>位置名称</summary>
    public string? Name { get; set; }
    /// <summary>状态：0禁用；1启用</summary>
    public int State { get; set; }
}

/// <summary>
/// app 仓位盘点：仓位树节点（Id、ParentId、Children 来自 BaseTreeVoResponse）
/// </summary>
public class LocationTreeStatVoResponse : BaseTreeVoResponse<LocationTreeStatVoResponse>
{
    /// <summary>位置名称</summary>
    public string? Name { get; set; }
    /// <summary>状态：0禁用；1启用</summary>
    public int State { get; set; }
}
