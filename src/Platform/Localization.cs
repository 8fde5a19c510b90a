/*
 * Returns the default text as a LocalizedString flagged as not found under the key.
 */
using Microsoft.Extensions.Localization;

namespace RenneVik.Localization;

/// <summary>本地化文本：未配置翻译时取默认文本</summary>
public static class L
{
    public static LocalizedString Get(string key, string defaultText) => new(key, defaultText, resourceNotFound: true);
}
