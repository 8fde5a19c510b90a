namespace RenneVik.Warehouse.Service;

/// <summary>
/// 申领记录服务类
/// </summary>
public partial class ApplyListService : IApplyListService, IAuditSubjectService
{
}
