namespace RenneVik.Enums;

/// <summary>
/// 开关状态：0否/禁用；1是/启用。
/// </summary>
public enum SwitchStatus
{
    Off = 0,
    On = 1,
}
