/*
 * Enum helpers that read a member's Description, build a TypeName_Member localization key, and
 * parse name or number text back to a value.
 */
using System.Reflection;

namespace System;

/// <summary>枚举扩展：描述、语言键、由字符串还原</summary>
public static class EnumExtensions
{
    /// <summary>枚举成员的 [Description]，没有时为成员名</summary>
    public static string GetDescription(this Enum value)
    {
        // An undefined value, such as an unnamed number, has no matching field, so its ToString
        // text is returned.
        var member = value.GetType().GetField(value.ToString());
        return member?.GetCustomAttribute<ComponentModel.DescriptionAttribute>()?.Description ?? value.ToString();
    }

    /// <summary>本地化键：枚举类型名_成员名</summary>
    public static string GetLanguageKey(this Enum value) => $"{value.GetType().Name}_{value}";

    /// <summary>把名称或数值文本还原为 enumType 的成员</summary>
    public static Enum ToEnum(this string value, Type enumType) => (Enum)Enum.Parse(enumType, value, true);
}
