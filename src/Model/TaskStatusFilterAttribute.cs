namespace RenneVik.Warehouse;

/// <summary>
/// 任务状态过滤标记（标在依赖当前 CBP 任务状态的方法上）
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
public class TaskStatusFilterAttribute : Attribute
{
}
