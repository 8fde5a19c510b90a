using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 出库记录状态（OutRecord.Type）：1暂存状态，2已成功出库。
/// </summary>
public enum OutRecordType
{
    [Description("暂存状态")] 临时出库 = 1,
    [Description("暂存状态")] ToBeExamined = 临时出库,
    [Description("已成功出库")] 出库 = 2,
    [Description("已成功出库")] OutStock = 出库,
    FirstAuditPassed = 3, // value guessed
    Return = 4, // value guessed
    Withdraw = 5, // value guessed
}
