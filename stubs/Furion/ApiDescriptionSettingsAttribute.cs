// Stand-in for Furion (outside code not served here): Furion declares this attribute in Microsoft.AspNetCore.Mvc.
namespace Microsoft.AspNetCore.Mvc;

/// <summary>API group(s), route module (class) and action name (method) for dynamic API controllers.</summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method)]
public sealed class ApiDescriptionSettingsAttribute : Attribute
{
    public ApiDescriptionSettingsAttribute(params string[] groups) => Groups = groups ?? [];

    /// <summary>API groups (documentation only; no effect on routes).</summary>
    public string[] Groups { get; set; }
    /// <summary>Action route segment; used lowercased, verbatim.</summary>
    public string Name { get; set; }
    /// <summary>Route segment after "api/" on classes.</summary>
    public string Module { get; set; }
}
