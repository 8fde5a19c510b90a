namespace RenneVik.Warehouse;

/// <summary>仓库模块常量</summary>
public static class WarehouseConst
{
    /// <summary>接口分组名</summary>
    public const string GroupName = "Warehouse";
}
