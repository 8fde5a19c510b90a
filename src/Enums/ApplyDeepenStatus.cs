namespace RenneVik.Enums;

/// <summary>
/// 采购需求状态阈值（与 PurchaseDeepen.Status 比较，故为 PurchaseRequisitionStatus 常量）。
/// </summary>
public static class ApplyDeepenStatus
{
    public const PurchaseRequisitionStatus Approval = PurchaseRequisitionStatus.Inflowed; // 2 审核中
}
