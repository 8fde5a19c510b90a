namespace RenneVik.Warehouse;

/// <summary>
/// 申领审核通过事件标记（标在审核同意的方法上）
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
public class ApplyAcceptEventAttribute : Attribute
{
}
