// Stand-in for Furion (outside code not served here): the marker types and namespaces the code names.
namespace Furion.DataEncryption { internal static class NamespacePlaceholder { } }
namespace Furion.DistributedIDGenerator { internal static class NamespacePlaceholder { } }
namespace Furion.UnifyResult { internal static class NamespacePlaceholder { } }
namespace Furion.TemplateEngine { internal static class NamespacePlaceholder { } }

namespace Furion.DependencyInjection
{
    /// <summary>Marker: register as transient by scanning.</summary>
    public interface ITransient { }
    /// <summary>Marker: register as scoped by scanning.</summary>
    public interface IScoped { }
    /// <summary>Marker: register as singleton by scanning.</summary>
    public interface ISingleton { }
    /// <summary>Marker only.</summary>
    public interface IPrivateDependency { }
}

namespace Furion.DynamicApiController
{
    /// <summary>Marker: the class is an HTTP controller (see DynamicApi.cs).</summary>
    public interface IDynamicApiController { }
}

namespace Furion.DatabaseAccessor
{
    /// <summary>Database-context marker, inert here.</summary>
    public interface IPrivateEntity { }
    /// <summary>Database-context marker, inert here.</summary>
    public interface IEntity<TDbContextLocator> : IPrivateEntity { }
    /// <summary>Database-context locator, inert here.</summary>
    public sealed class MasterDbContextLocator { }
}
