// Stand-in for Furion (outside code not served here): dynamic API controllers. Every public class implementing
// IDynamicApiController is an MVC controller; routes are api/{Module}/{controller}/{action}[/{primitive params}].
using System.Reflection;
using System.Text.RegularExpressions;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ActionConstraints;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;

namespace Furion.DynamicApiController;

/// <summary>Makes every public, non-abstract, non-generic class implementing IDynamicApiController a controller.</summary>
public sealed class DynamicApiControllerFeatureProvider : IApplicationFeatureProvider<ControllerFeature>
{
    public void PopulateFeature(IEnumerable<ApplicationPart> parts, ControllerFeature feature)
    {
        foreach (var type in parts.OfType<IApplicationPartTypeProvider>().SelectMany(p => p.Types))
            if (DynamicApiNaming.IsController(type) && !feature.Controllers.Contains(type)) feature.Controllers.Add(type);
    }
}

/// <summary>Sets route, HTTP verb and parameter sources of the dynamic API actions.</summary>
public sealed class DynamicApiConvention(IServiceCollection services) : IApplicationModelConvention
{
    public void Apply(ApplicationModel application)
    {
        foreach (var controller in application.Controllers.Where(c => typeof(IDynamicApiController).IsAssignableFrom(c.ControllerType)))
        {
            var settings = controller.ControllerType.GetCustomAttributes<ApiDescriptionSettingsAttribute>(true).FirstOrDefault();
            // The controller segment always comes from the class name here, and a Name set on the
            // class's ApiDescriptionSettings is ignored, unlike Furion, where that Name replaces
            // the class name in the route.
            controller.ControllerName = DynamicApiNaming.ControllerName(controller.ControllerType.Name);
            var prefix = "api/" + (string.IsNullOrEmpty(settings?.Module) ? "" : settings.Module + "/") + controller.ControllerName + "/";
            foreach (var action in controller.Actions.ToList())
            {
                var method = action.ActionMethod;
                if (method.IsGenericMethod || method.DeclaringType == typeof(object)) { controller.Actions.Remove(action); continue; }
                var segments = new List<string> { DynamicApiNaming.ActionName(method.Name, method.GetCustomAttribute<ApiDescriptionSettingsAttribute>()?.Name) };
                foreach (var p in action.Parameters) segments.AddRange(Bind(p));
                action.ActionName = segments[0];
                var verb = method.GetCustomAttributes().OfType<IActionHttpMethodProvider>().SelectMany(a => a.HttpMethods).FirstOrDefault()
                    ?? DynamicApiNaming.VerbFromName(method.Name);
                if (action.Selectors.Count == 0) action.Selectors.Add(new SelectorModel());
                foreach (var selector in action.Selectors)
                {
                    selector.AttributeRouteModel = new AttributeRouteModel { Template = prefix + string.Join("/", segments) };
                    if (selector.ActionConstraints.OfType<HttpMethodActionConstraint>().Any()) continue;
                    selector.ActionConstraints.Add(new HttpMethodActionConstraint([verb]));
                    selector.EndpointMetadata.Add(new HttpMethodMetadata([verb]));
                }
            }
        }
    }

    /// <summary>Sets the binding source of a parameter without [FromX]; returns its route segment, if any.</summary>
    private IEnumerable<string> Bind(ParameterModel p)
    {
        var type = p.ParameterType;
        if (type == typeof(CancellationToken) || p.Attributes.OfType<IBindingSourceMetadata>().Any() || p.BindingInfo?.BindingSource != null) yield break;
        var underlying = Nullable.GetUnderlyingType(type);
        if (DynamicApiNaming.IsPrimitive(type))
        {
            if (type.IsArray) { SetSource(p, BindingSource.Query); yield break; }
            yield return "{" + p.ParameterName.ToLowerInvariant() + (underlying != null ? "?}" : "}");
        }
        else if (type.IsInterface && services.Any(d => d.ServiceType == type || type.IsGenericType && d.ServiceType == type.GetGenericTypeDefinition()))
            SetSource(p, BindingSource.Services);
        else
        {
            SetSource(p, BindingSource.Body);
            p.BindingInfo.EmptyBodyBehavior = Microsoft.AspNetCore.Mvc.ModelBinding.EmptyBodyBehavior.Allow;
        }
    }

    private static void SetSource(ParameterModel p, BindingSource source) => (p.BindingInfo ??= new BindingInfo()).BindingSource = source;
}

/// <summary>The naming rules of the dynamic API routes.</summary>
public static class DynamicApiNaming
{
    private static readonly string[] ControllerSuffixes = ["AppServices", "AppService", "ApiController", "Controller", "Services", "Service"];
    private static readonly Dictionary<string, string> Verbs = new(StringComparer.OrdinalIgnoreCase)
    {
        ["post"] = "POST", ["add"] = "POST", ["create"] = "POST", ["insert"] = "POST", ["submit"] = "POST",
        ["get"] = "GET", ["find"] = "GET", ["fetch"] = "GET", ["query"] = "GET",
        ["put"] = "PUT", ["update"] = "PUT",
        ["delete"] = "DELETE", ["remove"] = "DELETE", ["clear"] = "DELETE",
        ["patch"] = "PATCH",
    };
    private static readonly Regex CamelSplit = new(@"(?=\p{Lu}\p{Ll})|(?<=\p{Ll})(?=\p{Lu})", RegexOptions.Compiled);

    public static bool IsController(Type type) =>
        type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && (type.IsPublic || type.IsNestedPublic)
        && typeof(IDynamicApiController).IsAssignableFrom(type);

    /// <summary>A value type, string, or array of those (bound from the route, arrays from the query).</summary>
    public static bool IsPrimitive(Type type) => type.IsArray ? IsPrimitive(type.GetElementType()) : type.IsValueType || type == typeof(string);

    /// <summary>Class name less the first matching suffix, kebab-case.</summary>
    public static string ControllerName(string className)
    {
        var suffix = ControllerSuffixes.FirstOrDefault(s => className.Length > s.Length && className.EndsWith(s, StringComparison.OrdinalIgnoreCase));
        return Kebab(suffix == null ? className : className[..^suffix.Length]);
    }

    /// <summary>The Name lowercased if given; else the method name less "Async" and a leading verb word, kebab-case.</summary>
    public static string ActionName(string methodName, string settingsName)
    {
        if (!string.IsNullOrEmpty(settingsName)) return settingsName.ToLowerInvariant();
        var name = methodName.EndsWith("Async", StringComparison.Ordinal) && methodName.Length > 5 ? methodName[..^5] : methodName;
        var words = Words(name);
        if (words.Count > 1 && Verbs.ContainsKey(words[0])) words.RemoveAt(0);
        return string.Join("-", words).ToLowerInvariant();
    }

    /// <summary>The HTTP verb of the method name's first word, else POST.</summary>
    public static string VerbFromName(string methodName) => Verbs.GetValueOrDefault(Words(methodName).FirstOrDefault() ?? "", "POST");

    private static string Kebab(string name) => string.Join("-", Words(name)).ToLowerInvariant();

    private static List<string> Words(string name) => CamelSplit.Split(name).Where(w => w.Length > 0).ToList();
}
