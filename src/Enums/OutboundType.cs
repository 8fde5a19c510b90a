namespace RenneVik.Enums;

/// <summary>
/// 出库类型（与 OutRecord.Type 比较）。
/// </summary>
public enum OutboundType
{
    ApplyOut = 2, // value guessed: matches OutRecordType.出库
}
