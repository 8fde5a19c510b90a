namespace RenneVik.Warehouse.Service;

public partial class AuditorsService
{
    /// <summary>
    /// 当前用户的角色是否为技术员（角色可为逗号分隔的多个；"technician" 不分大小写，或"技术员"）
    /// </summary>
    [NonAction]
    public static bool IsTechnician(string role) =>
        !string.IsNullOrWhiteSpace(role) && role.Split([',', ';'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Any(r => r.Equals("technician", StringComparison.OrdinalIgnoreCase) || r == "技术员");
}
