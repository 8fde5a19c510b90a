using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 入库批次状态。
/// </summary>
public enum BatchStatus
{
    [Description("已完结")] 已完结 = 1, // value guessed
}
