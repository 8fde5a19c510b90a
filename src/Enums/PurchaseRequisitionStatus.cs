using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 采购需求状态（PurchaseDeepen.Status）：1计划中；2审核中；3深化中；4下单中；5已下单。
/// </summary>
public enum PurchaseRequisitionStatus
{
    [Description("计划中")] 计划中 = 1,
    [Description("计划中")] CancelOffLine = 计划中, // rejected plan returns its requisitions; chosen
    [Description("审核中")] Inflowed = 2,
    [Description("深化中")] ForecastOffLine = 3,
    [Description("已下单")] 已下单 = 5,
}
