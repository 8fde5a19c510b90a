// Stand-in for Furion (outside code not served here): the static App (services, HttpContext, current user).
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Furion;

public static class App
{
    private static readonly AsyncLocal<IServiceProvider> AmbientScope = new();

    /// <summary>The root service provider, set at start (UseFurionStandIn).</summary>
    public static IServiceProvider RootServices { get; set; }

    /// <summary>The current request, or null outside a request.</summary>
    public static HttpContext HttpContext => RootServices?.GetService<IHttpContextAccessor>()?.HttpContext;

    /// <summary>The caller (see CurrentUser: request headers; anonymous outside a request).</summary>
    public static CurrentUser User => CurrentUser.Current;

    /// <summary>Makes <paramref name="scoped"/> the provider for GetRequiredService on this async flow until disposed
    /// (for work outside a request, e.g. message subscribers).</summary>
    public static IDisposable UseScope(IServiceProvider scoped)
    {
        var previous = AmbientScope.Value;
        AmbientScope.Value = scoped;
        return new Restore(() => AmbientScope.Value = previous);
    }

    /// <summary>Resolves from the ambient scope (UseScope) if one is set, else the request's services, else the root.</summary>
    public static T GetRequiredService<T>() => (T)GetRequiredService(typeof(T));

    public static object GetRequiredService(Type type)
    {
        var provider = AmbientScope.Value ?? HttpContext?.RequestServices ?? RootServices
            ?? throw new InvalidOperationException("App.RootServices is not set (call UseFurionStandIn).");
        return provider.GetRequiredService(type);
    }

    private sealed class Restore(Action restore) : IDisposable
    {
        private Action _restore = restore;
        public void Dispose() { _restore?.Invoke(); _restore = null; }
    }
}
