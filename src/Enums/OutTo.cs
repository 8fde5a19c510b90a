using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 货物去向（OutRecord.OutTo）：1本项目出库，2调拨出库。
/// </summary>
public enum OutTo
{
    [Description("本项目出库")] Project = 1, // member names chosen; the code uses none
    [Description("调拨出库")] Allocate = 2,
}
