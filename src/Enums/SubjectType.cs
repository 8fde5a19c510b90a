namespace RenneVik.Enums;

/// <summary>
/// 流转/审核对象类型（WorkflowRecord.SubjectType；与 [Audit] 场景号一致：采购计划 1，采购订单 3，申领 5）。
/// </summary>
public enum SubjectType
{
    PurchaseBatch = 1,
    采购订单 = 3,
    Issuance = 5,
    Apply = Issuance,
    Out = Issuance, // auditors of the apply scene; chosen
    OutOrder = 6, // value guessed
    InOrder = 7, // value guessed
}
