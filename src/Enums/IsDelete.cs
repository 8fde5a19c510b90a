/*
 * Soft-delete flag: the default value 0 (No) marks a live row.
 */
using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 是否删除：0否，1是。
/// </summary>
public enum IsDelete
{
    [Description("否")] No = 0,
    [Description("是")] Yes = 1,
}
