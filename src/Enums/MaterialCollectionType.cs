/*
 * Collection kinds start at 0, so an unset value reads as Apply.
 */
using System.ComponentModel;

namespace RenneVik.Enums;

/// <summary>
/// 收藏类型（Collection.Type）：0申领；1采购。
/// </summary>
public enum MaterialCollectionType
{
    [Description("申领")] Apply = 0,
    [Description("采购")] Stockings = 1,
}
