// Stands in for a CAP message-broker transport (no broker can be had here): the CAP options extension that plugs
// the in-process queue in as CAP's transport; storage stays CAP's own (e.g. UsePostgreSql).
using DotNetCore.CAP;
using DotNetCore.CAP.InProcess;
using DotNetCore.CAP.Internal;
using DotNetCore.CAP.Transport;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace DotNetCore.CAP.InProcess
{
    public sealed class InProcessQueueOptionsExtension : ICapOptionsExtension
    {
        public void AddServices(IServiceCollection services)
        {
            services.AddSingleton(new CapMessageQueueMakerService("InProcess"));
            services.TryAddSingleton<InProcessBroker>();
            services.AddSingleton<ITransport, InProcessTransport>();
            services.AddSingleton<IConsumerClientFactory, InProcessConsumerClientFactory>();
            services.AddHostedService<CapStartedWaiter>();
        }
    }

    /// <summary>CAP bootstraps in the background (creates its tables, then starts its dispatcher and consumers), and
    /// its IsStarted flag turns true before that work is done, so a message published right after host start fails
    /// (no tables yet) or sits in storage until the retry sweep. This makes host start (and so WebApplicationFactory)
    /// return only once every subscribed topic has a consumer bound here (which CAP does after its storage is ready),
    /// or after 30 s with a warning. With no subscribers at all it only waits for IsStarted.</summary>
    public sealed class CapStartedWaiter(IServiceProvider provider, InProcessBroker broker, ILogger<CapStartedWaiter> logger)
        : IHostedLifecycleService
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        public async Task StartedAsync(CancellationToken cancellationToken)
        {
            var bootstrapper = provider.GetService<IBootstrapper>();
            if (bootstrapper == null) return;
            var topics = provider.GetService<MethodMatcherCache>()?.GetAllTopics() ?? new List<string>();
            bool Ready() => bootstrapper.IsStarted && topics.All(broker.BoundTopics.Contains);
            var until = DateTime.UtcNow + Timeout;
            while (!Ready() && DateTime.UtcNow < until) await Task.Delay(10, cancellationToken);
            if (!Ready()) logger.LogWarning("CAP consumers were not all subscribed within {Timeout}.", Timeout);
        }

        public Task StartingAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        public Task StartAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        public Task StoppedAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        public Task StoppingAsync(CancellationToken cancellationToken) => Task.CompletedTask;
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class InProcessQueueCapOptionsExtensions
    {
        /// <summary>Use the in-process queue as CAP's transport: services.AddCap(x => { x.UsePostgreSql(cs); x.UseInProcessQueue(); }).</summary>
        public static CapOptions UseInProcessQueue(this CapOptions options)
        {
            options.RegisterExtension(new InProcessQueueOptionsExtension());
            return options;
        }
    }
}
