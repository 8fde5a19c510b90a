/*
 * Record types with three stored values; Normal, 返库 and 采购入库 all alias 3, so they compare equal to
 * 入库.
 */
using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 入库记录状态（InRecord.Type）：1暂存状态，2挂单清点，3已成功入库。
/// </summary>
public enum InRecordType
{
    [Description("暂存状态")] 暂存 = 1,
    [Description("挂单清点")] 采购 = 2,
    [Description("已成功入库")] 入库 = 3,
    [Description("已成功入库")] Normal = 入库,
    [Description("已成功入库")] 返库 = 入库,
    [Description("已成功入库")] 采购入库 = 入库,
}
