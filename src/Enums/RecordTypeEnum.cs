namespace RenneVik.Enums;

/// <summary>
/// 入库记录类型别名（与 InRecord.Type 比较，故为 InRecordType 常量）。
/// </summary>
public static class RecordTypeEnum
{
    public const InRecordType WaitIn = InRecordType.采购; // 2 挂单清点
}
