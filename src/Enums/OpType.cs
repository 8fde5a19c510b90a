using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 出入库操作类型（InRecord/OutRecord.OpType）：1正常出入库，2直入直出。
/// </summary>
public enum OpType
{
    [Description("正常出入库")] Manual = 1,
    [Description("直入直出")] Direct = 2, // not used by the code; name chosen
}
