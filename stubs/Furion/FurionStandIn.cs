// Stand-in for Furion (outside code not served here): the host's entry points (services and app set-up).
using System.Reflection;
using System.Text.Json.Serialization;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.Extensions.DependencyInjection;

namespace Furion;

public static class FurionStandInExtensions
{
    private static readonly Type[] Markers = [typeof(ITransient), typeof(IScoped), typeof(ISingleton), typeof(IPrivateDependency), typeof(IDynamicApiController)];

    /// <summary>
    /// HttpContextAccessor, MVC controllers with the dynamic API rules, the friendly-exception filter and JSON options,
    /// and every ITransient/IScoped/ISingleton class of <paramref name="assemblies"/> under itself and its interfaces.
    /// </summary>
    public static IServiceCollection AddFurionStandIn(this IServiceCollection services, params Assembly[] assemblies)
    {
        services.AddHttpContextAccessor();
        var mvc = services.AddControllers(o =>
        {
            o.Conventions.Add(new DynamicApiConvention(services));
            o.Filters.Add(new FriendlyExceptionFilter());
        }).AddJsonOptions(o =>
        {
            o.JsonSerializerOptions.PropertyNamingPolicy = System.Text.Json.JsonNamingPolicy.CamelCase;
            o.JsonSerializerOptions.ReferenceHandler = ReferenceHandler.IgnoreCycles;
            o.JsonSerializerOptions.NumberHandling = JsonNumberHandling.AllowReadingFromString;
            o.JsonSerializerOptions.Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
            o.JsonSerializerOptions.IncludeFields = true; // value tuples such as (bool, int) answer {"item1":…,"item2":…}, not {}
        });
        mvc.ConfigureApplicationPartManager(m =>
        {
            foreach (var assembly in assemblies)
                if (!m.ApplicationParts.OfType<AssemblyPart>().Any(p => p.Assembly == assembly)) m.ApplicationParts.Add(new AssemblyPart(assembly));
            m.FeatureProviders.Add(new DynamicApiControllerFeatureProvider());
        });

        foreach (var type in assemblies.SelectMany(a => a.GetTypes()).Where(t => t.IsClass && !t.IsAbstract))
        {
            ServiceLifetime lifetime;
            if (typeof(ITransient).IsAssignableFrom(type)) lifetime = ServiceLifetime.Transient;
            else if (typeof(IScoped).IsAssignableFrom(type)) lifetime = ServiceLifetime.Scoped;
            else if (typeof(ISingleton).IsAssignableFrom(type)) lifetime = ServiceLifetime.Singleton;
            else continue;
            services.Add(new ServiceDescriptor(type, type, lifetime));
            foreach (var iface in type.GetInterfaces().Where(i => !Markers.Contains(i)))
            {
                // A singleton answers under its interfaces with the one instance registered for the class itself.
                if (!type.IsGenericTypeDefinition && lifetime == ServiceLifetime.Singleton) services.Add(new ServiceDescriptor(iface, sp => sp.GetRequiredService(type), lifetime));
                else if (!type.IsGenericTypeDefinition) services.Add(new ServiceDescriptor(iface, type, lifetime));
                else if (iface.IsGenericType && iface.GetGenericArguments().SequenceEqual(type.GetGenericArguments()))
                    services.Add(new ServiceDescriptor(iface.GetGenericTypeDefinition(), type, lifetime));
            }
        }
        return services;
    }

    /// <summary>Sets App.RootServices and maps the controllers.</summary>
    public static WebApplication UseFurionStandIn(this WebApplication app)
    {
        App.RootServices = app.Services;
        app.MapControllers();
        return app;
    }
}
