using System.Collections;

namespace System;

/// <summary>平台通用扩展方法</summary>
public static partial class ObjectExtensions
{
    /// <summary>是否有值：非 null、非空白字符串、非空集合、非默认值</summary>
    public static bool HasVal<T>(this T value) => value switch
    {
        null => false,
        string text => !string.IsNullOrWhiteSpace(text),
        IEnumerable items => items.GetEnumerator().MoveNext(),
        _ => !typeof(T).IsValueType || !EqualityComparer<T>.Default.Equals(value, default!),
    };

    /// <summary>HasVal 的反义</summary>
    public static bool IsEmpty<T>(this T value) => !value.HasVal();
}
