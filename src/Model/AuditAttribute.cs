namespace RenneVik.Warehouse;

/// <summary>
/// 审核主体登记：把审核主体服务（IAuditSubjectService）绑定到审核场景（可选审核顺序）
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public class AuditAttribute : Attribute
{
    /// <summary>登记审核场景</summary>
    /// <param name="sceneId">审核场景 id</param>
    /// <param name="sequence">审核顺序（0 表示不限）</param>
    public AuditAttribute(long sceneId, int sequence = 0)
    {
        SceneId = sceneId;
        Sequence = sequence;
    }

    /// <summary>审核场景 id</summary>
    public long SceneId { get; }

    /// <summary>审核顺序（0 表示不限）</summary>
    public int Sequence { get; }
}
