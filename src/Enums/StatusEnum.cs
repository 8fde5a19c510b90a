/*
 * Enable flag: the default 0 is Forbid, so an unset value reads as disabled.
 */
using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 启用状态：0禁用；1启用。
/// </summary>
public enum StatusEnum
{
    [Description("禁用")] Forbid = 0,
    [Description("启用")] Enable = 1,
}
