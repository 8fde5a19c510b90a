namespace RenneVik.Enums;

/// <summary>
/// 审核对象动作（旧流程节点）。
/// </summary>
public enum SubjectTypeAction
{
    ApplyIssued = 1, // value guessed
    InitiateReview = 2, // value guessed
}
