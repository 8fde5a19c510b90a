namespace RenneVik.Enums;

/// <summary>
/// 审核场景（AuditScene.Id，[Audit] 的场景号）。
/// </summary>
public enum SceneType
{
    InOrder = 7, // value guessed: equals SubjectType.InOrder
}
